using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A property of a device in a device list changed; DeviceIndex is the device's index in the
    /// list (-1 when the change is not of one device).
    /// </summary>
    [ComVisible(false)]
    public class DevicePropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public int DeviceIndex { get; private set; }

        public DevicePropertyChangedEventArgs(int deviceIndex, string propertyName)
            : base(propertyName)
        {
            DeviceIndex = deviceIndex;
        }
    }
}
