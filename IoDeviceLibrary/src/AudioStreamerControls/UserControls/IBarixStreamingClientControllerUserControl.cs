/*
 * Control contract exposing a settable IBarixControllerStreamingClient as AudioController,
 * extending no base interface.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;

namespace AudioStreamerControls.UserControls
{
    [ComVisible(false)]
    public interface IBarixStreamingClientControllerUserControl
    {
        IBarixControllerStreamingClient AudioController { get; set; }
    }
}
