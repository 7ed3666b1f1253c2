/*
 * Control contract holding a settable audio controller device, with no base interface.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;

namespace AudioStreamerControls.UserControls
{
    [ComVisible(false)]
    public interface IAudioControllerUserControl
    {
        IAudioControllerDevice AudioController { get; set; }
    }
}
