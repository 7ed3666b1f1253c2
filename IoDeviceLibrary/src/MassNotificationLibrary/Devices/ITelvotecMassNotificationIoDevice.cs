using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// A mass notification unit that also carries a discrete I/O board: the unit is its own I/O
    /// device.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecMassNotificationIoDevice : IMassNotificationDevice, IoDeviceLibrary.Devices.IBarionetIoDevice
    {
    }
}
