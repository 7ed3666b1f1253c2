using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility
{
    /// <summary>
    /// Teensy Flash Utility enumerated types
    /// </summary>
    [ComVisible(false)]
    public static class Enums
    {
        /// <summary>
        /// Firmware board type
        /// </summary>
        public enum TeensyFirmwareBoardType
        {
            /// <summary>
            /// APBX4 Speaker
            /// </summary>
            FW_BOARD_APB = 1,
            /// <summary>
            /// Power Management and Battery board
            /// </summary>
            FW_BOARD_PMB = 2,
            /// <summary>
            /// Media Player Board
            /// </summary>
            FW_BOARD_MPB,
            /// <summary>
            /// Media Player Board
            /// </summary>
            FW_BOARD_MPB2,
            /// <summary>
            /// PMB Firmware board - Version 4
            /// </summary>
            FW_BOARD_PMB4
        };
    }
}
