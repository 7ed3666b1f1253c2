using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Mpb
{
    /// <summary>
    /// Enumerations used by the media player board; each nested enum starts at 1, so 0 is never a
    /// defined value.
    /// </summary>
    [ComVisible(false)]
    public static class Enums
    {
        /// <summary>
        /// Defines the input gain for the various mixers
        /// </summary>
        public enum MpbInputGainMixerType
        {
            /// <summary>
            /// GAIN the Mixer 3 USB input - CHANNEL 3
            /// </summary>
            GAIN_MIXER3_USB = 0x01,

            /// <summary>
            /// Gain the USB input
            /// </summary>
            GAIN_USB = 0x02,

            /// <summary>
            /// Set the GAIN for the Mixer 2 USB
            /// </summary>
            GAIN_MIXER2_USB,

            /// <summary>
            /// Gain for the Mixer 3 SDCARD (CHANNEL 0)
            /// </summary>
            GAIN_MIXER3_CHANNEL0 = 0x04,

            /// <summary>
            /// Gain the Master
            /// </summary>
            GAIN_MASTER,
        } ;
        /// <summary>
        /// Defines the inpute mode type
        /// </summary>
        public enum MpbInputModeType
        {
            /// <summary>
            /// Set the input mode to MUTE
            /// </summary>
            INPUTMODE_MUTE = 0x01,

            /// <summary>
            /// SETS the input mode to USB
            /// </summary>
            INPUTMODE_USB
        } ;

        /// <summary>
        /// Peripherals switchable on the media player board. Numbering starts at 0x01 and each
        /// following member adds one, so PERIPHERAL_K300 is 10.
        /// </summary>
        public enum MpbPeripheralType
        {
            /// <summary>
            /// The values here are one higher than the matching PeripheralParameterType members,
            /// which start at 0.
            /// </summary>
            PERIPHERAL_APB1 = 0x01,
            PERIPHERAL_APB2,
            PERIPHERAL_MAXA,
            PERIPHERAL_DAZZ,
            PERIPHERAL_CAM,
            PERIPHERAL_EXTPWER,
            PERIPHERAL_FAN,
            PERIPHERAL_HEAT,
            PERIPHERAL_FIND,
            PERIPHERAL_K300	
        };

    }
}
