using System.ComponentModel;
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;
using CommonControls.Forms;

namespace AudioStreamerControls.Forms
{
	/// <summary>
	/// A device dialog whose device is an audio streamer.
	/// </summary>
	[ComVisible(false)]
	public class AudioStreamerDeviceDialog : DeviceDialog
	{
		/// <summary>
		/// The streamer the dialog shows (the dialog's Device).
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
