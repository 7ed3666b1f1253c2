using System.Diagnostics;

namespace RouterLibrary
{
	/// <summary>
	/// Trace event ids of the MikroTik protocol classes; each id carries the level of its event.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class TracingEvents
	{
		public const int FUNCTION_ENTRY_EXIT = (int)TraceEventType.Verbose;
		public const int PROTOCOL_EVENT = (int)TraceEventType.Information;
		public const int PROTOCOL_ERROR = (int)TraceEventType.Warning;
	}

	/// <summary>
	/// Trace event ids of the MikroTik print field parsers.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum TraceEvents
	{
		Verbose1 = TraceEventType.Verbose,
		WarningError = TraceEventType.Warning,
		Error1 = TraceEventType.Error,
	}

	/// <summary>
	/// Trace filters of the MikroTik command and response classes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum TraceEventFilter
	{
		Protocol = TraceEventType.Verbose,
		Device = TraceEventType.Information,
		Warning = TraceEventType.Warning,
		Error = TraceEventType.Error,
	}
}
