/*
 * Viasat terminal states: GPS fix quality, login state, network registration mode and state, and
 * temperature condition.
 */
using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Viasat
{
    [ComVisible(false)]
    public enum GpsFixQualityType : byte
    {
        None = 0,
        TwoDimension = 1,
        ThreeDimension = 2
    }

    [ComVisible(false)]
    public enum LoginStateType
    {
        Acquired = 0,
        Searching = 1,
        Registering = 2,
        Re_Registering = 3,
        Online = 4,
        Offline = 5
    }

    [ComVisible(false)]
    public enum NetworkRegistrationModeType
    {
        Off = 0,
        Registration_only = 1,
        Registration_and_location_information = 2
    }

    /// <summary>
    /// This enum starts at 1, so default(NetworkRegistrationStateType), which is 0, matches no
    /// member.
    /// </summary>
    [ComVisible(false)]
    public enum NetworkRegistrationStateType
    {
        Online = 1,
        Searching = 2,
        Offline = 3
    }

    [ComVisible(false)]
    public enum TerminalTemperatureStateType
    {
        /// <summary>
        /// Zero is the normal condition, so a default value reads as normal.
        /// </summary>
        NormalTemperatureCondition = 0,
        OvertempCondition = 1
    }
}
