using System.ComponentModel;
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;
using CommonControls.ToolStrips;

namespace AudioStreamerControls.ToolStrips
{
	/// <summary>
	/// A device tool strip whose device is an audio streamer.
	/// </summary>
	[ComVisible(false)]
	public class AudioStreamerDeviceToolStrip : DeviceToolStrip
	{
		/// <summary>
		/// The streamer the strip drives (the strip's Device).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IAudioStreamerDevice AudioStreamer
		{
			get { return Device as IAudioStreamerDevice; }
			set { Device = value; }
		}
	}
}
