/*
 * Control contract exposing a settable IBarixControllerCustomTelvotecFirmware as AudioController,
 * extending no base interface.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;

namespace AudioStreamerControls.UserControls
{
    [ComVisible(false)]
    public interface IBarixCustomTelvotecFirmwareControllerUserControl
    {
        IBarixControllerCustomTelvotecFirmware AudioController { get; set; }
    }
}
