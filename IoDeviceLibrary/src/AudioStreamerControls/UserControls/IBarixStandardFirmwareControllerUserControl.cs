/*
 * Control contract exposing a settable IBarixControllerStandardFirmware as AudioController,
 * extending no base interface.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;

namespace AudioStreamerControls.UserControls
{
    [ComVisible(false)]
    public interface IBarixStandardFirmwareControllerUserControl
    {
        IBarixControllerStandardFirmware AudioController { get; set; }
    }
}
