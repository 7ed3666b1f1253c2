using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// A laser reached over a serial port.
    /// </summary>
    [ComVisible(false)]
    public interface ILaserSerialDevice : ILaserDevice, ISerialControlDevice
    {
    }
}
