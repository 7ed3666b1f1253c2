using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// SerialPortServerTypes enumeration
    /// </summary>
    [ComVisible(false)]
    public enum SerialPortServerTypes
    {
        /// <summary>
        /// lantronix
        /// </summary>
        Lantronix = 0
    }
}
