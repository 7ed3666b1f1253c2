using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// A mass notification unit that also carries a discrete I/O board.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecMassNotificationIoDevice : IMassNotificationDevice, IoDeviceLibrary.Devices.IBarionetIoDevice
    {
        ReadOnlyCollection<bool> DigitalOutputs { get; }
        int DigitalInputCount { get; }
    }
}
