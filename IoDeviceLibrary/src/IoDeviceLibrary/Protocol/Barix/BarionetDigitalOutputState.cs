using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Barix
{
    /// <summary>
    /// BarioNet digital output state
    /// </summary>
    [ComVisible(false)]
    public enum BarionetDigitalOutputState
    {
        /// <summary>
        /// Low
        /// </summary>
        low=0,

        /// <summary>
        /// High
        /// </summary>
        high=1
    }
}
