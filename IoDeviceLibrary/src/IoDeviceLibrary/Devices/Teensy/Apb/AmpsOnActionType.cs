using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    /// <summary>
    /// Enumerates the types of actions that the speaker can take if one or more of the amps
    /// are off-line
    /// </summary>
    [ComVisible(false)]
    public enum AmpsOnActionType
    {
        /// <summary>
        /// MUTE action
        /// </summary>
        AMP_MUTE = 0,

        /// <summary>
        /// POWER ON amplifier action
        /// </summary>
        AMP_POWER_ON = 1
    }
}
