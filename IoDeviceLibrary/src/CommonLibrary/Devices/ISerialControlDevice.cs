using System.Runtime.InteropServices;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A device driven by commands over a serial control port.
    /// </summary>
    [ComVisible(false)]
    public interface ISerialControlDevice : ISerialDevice, IControlDevice
    {
    }
}
