using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Maps back to W7
    /// </summary>
    [ComVisible(false)]
    public enum UtilityVoltageAndFrequencyType : byte
    {
        /// <summary>(W7 -> 50,0)
        /// AC utility voltage range 100V ~ 200V
        /// AC utility frequency range 50 +/- 3%
        /// </summary>
        AC_100_200_50Hz = 0,

        /// <summary>(W7 -> 51,0)
        /// AC utility voltage range 110V ~ 220V
        /// AC utility frequency range 50 +/- 3%
        /// </summary>
        AC_110_220_50Hz = 1,

        /// <summary>(W7 -> 52,0)
        /// AC utility voltage range 115V ~ 230V
        /// AC utility frequency range 50 +/- 3%
        /// </summary>
        AC_115_230_50Hz = 2,

        /// <summary>(W7 -> 53,0)
        /// AC utility voltage range 120V ~ 240V
        /// AC utility frequency range 50 +/- 3%
        /// </summary>
        AC_120_240_50Hz = 3,

        /// <summary>(W7 -> 50,1)
        /// AC utility voltage range 100V ~ 200V
        /// AC utility frequency range 60 +/- 3%
        /// </summary>
        AC_100_200_60Hz = 4,

        /// <summary>(W7 -> 51,1)
        /// AC utility voltage range 110V ~ 220V
        /// AC utility frequency range 60 +/- 3%
        /// </summary>
        AC_110_220_60Hz = 5,

        /// <summary>(W7 -> 52,1)
        /// AC utility voltage range 115V ~ 230V
        /// AC utility frequency range 60 +/- 3%
        /// </summary>
        AC_115_230_60Hz = 6,

        /// <summary>(W7 -> 53,1)
        /// AC utility voltage range 120V ~ 240V
        /// AC utility frequency range 60 +/- 3%
        /// </summary>
        AC_120_240_60Hz = 7
    }
}
