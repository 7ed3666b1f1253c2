using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Lantornix device type
    /// </summary>
    [ComVisible(false)]
    public enum LantronixVersionType
    {
        /// <summary>
        /// UDS200 version
        /// </summary>
        UDS200 = 0,

        /// <summary>
        /// UDS2100 version
        /// </summary>
        UDS2100,

        /// <summary>
        ///     Can't tell us which version
        /// </summary>
        unknown
    }

}
