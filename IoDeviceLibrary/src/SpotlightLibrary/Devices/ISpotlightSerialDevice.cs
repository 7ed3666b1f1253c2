using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// A spotlight reached over a serial port.
    /// </summary>
    [ComVisible(false)]
    public interface ISpotlightSerialDevice : ISpotlightDevice, ISerialControlDevice
    {
    }
}
