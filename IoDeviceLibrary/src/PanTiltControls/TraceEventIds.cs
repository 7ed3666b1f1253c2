using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PanTiltControls
{
	/// <summary>
	/// Windows message numbers the jog control watches for its keys.
	/// </summary>
	[ComVisible( false )]
	public static class Constants
	{
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_KEYUP = 0x0101;
		public const int WM_CHAR = 0x0102;
		public const int WM_SYSKEYDOWN = 0x0104;
		public const int WM_SYSKEYUP = 0x0105;
		public const int WM_SYSCHAR = 0x0106;
		public const int WM_IME_CHAR = 0x0286;
	}

	/// <summary>
	/// Trace event ids of the pan-tilt controls.
	/// </summary>
	[ComVisible( false )]
	public static class TRACE
	{
		public const int TRACE_UI_VERBOSE = (int)TraceEventType.Verbose;
	}

	[ComVisible( false )]
	public static class PanTiltEvent
	{
		public const int PRINT = (int)TraceEventType.Verbose;
	}
}
