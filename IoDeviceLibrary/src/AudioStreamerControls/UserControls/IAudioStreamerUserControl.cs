/*
 * Extends the device user control contract with a settable audio streamer device property.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;
using CommonControls.UserControls;

namespace AudioStreamerControls.UserControls
{
    [ComVisible(false)]
    public interface IAudioStreamerUserControl : IDeviceUserControl
    {
        IAudioStreamerDevice AudioStreamer { get; set; }
    }
}
