using System.Runtime.InteropServices;
using IoDeviceLibrary.Devices.Teensy.BoardComponents;

namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    /// <summary>
    /// Device with a Teensy USB Hub
    /// </summary>
    [ComVisible(false)]
    public interface ITeensyUsbHub
    {
        /// <summary>
        ///     USB hub control for the device
        /// </summary>
        /// <value>The USB hub.</value>
        UsbHub UsbHub { get; }
    }
}
