/*
 * Adds bootloader and firmware version strings to the common control-interface device contract for
 * servo drives.
 */
using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace PanTiltLibrary.Devices.ServoDrives
{
    [ComVisible(false)]
    public interface IServoDriveDevice : IControlInterfaceDevice
    {
        string BootloaderVersion { get; }

        string FirmwareVersion { get; }

    }
}
