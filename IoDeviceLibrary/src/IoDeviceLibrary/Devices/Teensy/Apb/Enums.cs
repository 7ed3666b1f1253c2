using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    /// <summary>
    /// Display Enumerations
    /// </summary>
    [ComVisible(false)]
    public static class Enums
    {
        /// <summary>
        /// Defines the various Apb Fault Codes that are possible when playing tone
        /// </summary>
        public enum ApbFaultCodesType
        {
            /// <summary>
            /// All LED driver outputs and 8D-8E are not shorted and display current falls within 20% of the
            /// predefined window for each speaker
            /// </summary> 
            NO_FAULT = 0x00,

            /// <summary>
            /// OUTPUT A is open, display current is lower than the predefined window for this speaker
            /// </summary>  
            OUTPUT_A_OPEN =        0x01,

            /// <summary>
            /// OUTPUT A is short-circuited, display current is higher than the predefined window for
            /// this speaker
            /// </summary>
            OUTPUT_A_SHORT =             0x02,

            /// <summary>
            /// OUTPUT B is open, display current is lower than the predefined window for this speaker
            /// </summary>
            OUTPUT_B_OPEN =        0x04,

            /// <summary>
            /// OUTPUT A and B are open, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_AND_B_OPEN =  0x05,

            /// <summary>
            /// Output B is short, output A is open, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_SHORT_B_OPEN =      0x06,

            /// <summary>
            /// OUTPUT B is short circuited, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_B_SHORT =             0x08,

            /// <summary>
            /// Output A is open, output B is short circuited, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_OPEN_B_SHORT =      0x09,

            /// <summary>
            /// A and B outputs are short circuited, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_AND_B_SHORT =       0x0A
        } ;
	
        /// <summary>
        /// Defines the input gain for the various mixers
        /// </summary>
        public enum ApbInputGainMixerType
        {
            /// <summary>
            /// GAIN the Mixer 3 USB input - CHANNEL 3
            /// </summary>
            GAIN_MIXER3_USB,

            /// <summary>
            /// GAIN the Mixer 3 SD input - CHANNEL 2
            /// </summary>
            GAIN_MIXER3_SD,

            /// <summary>
            /// Gain the USB input
            /// </summary>
            GAIN_USB,

            /// <summary>
            /// Gain for the Mixer 1 ANALOG input
            /// </summary>
            GAIN_MIXER1_ANALOG,

            /// <summary>
            /// Gain for the Mixer 1 SINE input
            /// </summary>
            GAIN_MIXER1_SINE,

            /// <summary>
            /// Gain for the Mixer 1 TONE input
            /// </summary>
            GAIN_MIXER1_TONE,

            /// <summary>
            /// Set the GAIN for the Mixer 2 USB
            /// </summary>
            GAIN_MIXER2_USB,

            /// <summary>
            /// Gain for the Mixer 3 SDCARD (CHANNEL 0)
            /// </summary>
            GAIN_MIXER3_CHANNEL0,

            /// <summary>
            /// Gain for the ANALOG IN
            /// </summary>
            GAIN_ANAIN,

            /// <summary>
            /// Gain for the Mixer 1 WAV (CHANNEL 4)
            /// </summary>
            GAIN_MIXER4_WAV,

            /// <summary>
            /// Gain for the Mixer 1 MP3 (CHANNEL 5)
            /// </summary>
            GAIN_MIXER4_MP3,

            /// <summary>
            /// Gain the Master
            /// </summary>
            GAIN_MASTER,

            /// <summary>
            /// Gain for the Mixer 5 - CHANNEL 0
            /// </summary>
            GAIN_MIXER5_STREAMING,

            /// <summary>
            /// Gain for the Mixer 3 - CHANNEL 1 - mic buffer (Intercom)
            /// </summary>
            GAIN_MIXER3_STREAMING
        } ;

        /// <summary>
        /// Defines the inpute mode type
        /// </summary>
        public enum ApbInputModeType
        {
            /// <summary>
            /// Set the input mode to MUTE
            /// </summary>
            INPUTMODE_MUTE,
			
            /// <summary>
            /// Set the mode to Full SCale Unbalanced
            /// </summary>
            INPUTMODE_FS_UNBAL,
	        
            /// <summary>
            /// SETs the input mode to SINE
            /// </summary>
            INPUTMODE_SINE,
	        
            /// <summary>
            /// SETS the input mode to USB
            /// </summary>
            INPUTMODE_USB,
	        
            /// <summary>
            /// SETS the input mode to Full Scale USB
            /// </summary>
            INPUTMODE_FS_USB,
	        
            /// <summary>
            /// SET the input mode to SDCARD
            /// </summary>
            INPUTMODE_SD,
			
            /// <summary>
            /// SSETS the input mode to FSUNB
            /// </summary>
            INPUTMODE_FS_SD,
	        
            /// <summary>
            /// SET the input mode to BALANCED
            /// </summary>
            INPUTMODE_FS_BAL,
	        
            /// <summary>
            /// SET the audio mode to STREAMING
            /// </summary>
            INPUTMODE_STREAMING
        } ;

        /// <summary>
        /// Defines the beam width
        /// </summary>
        public enum ApbBeamWidthType
        {
            /// <summary>
            /// Wide beam width
            /// </summary>
            BEAMWIDTH_WIDE,
			
            /// <summary>
            /// Narrow beam width
            /// </summary>
            BEAMWIDTH_NARROW
        } ;

        /// <summary>
        /// Defines the APB physical position (Right or left)
        /// </summary>
        public enum ApbPositionType
        {
            /// <summary>
            /// RIGHT speaker position
            /// </summary>
            APBPOS_RIGHT,
			
            /// <summary>
            /// LEFT speaker position
            /// </summary>
            APBPOS_LEFT,

            /// <summary>
            /// Unknown positions
            /// </summary>
            APBPOS_UNKNOWN
        } ;

        /// <summary>
        /// Defines the alarm types that are the APB is capable of generating
        /// </summary>
        public enum ApbAmpFaultCodesType
        {
            /// <summary>
            /// Puts the amp into a clean state - no warnings or errors
            /// </summary>
            CLEAN,
			
            /// <summary>
            /// Puts the amplifier into a temperature warning state.  This is a warning only
            /// and not an error.  The amplifier will still output audio
            /// </summary>
            OVERTEMP_WARNING,
			
            /// <summary>
            /// Puts the amplifier into a state where the load is too low to be considered normal. 
            /// The amplifier will not output audio in this state.
            /// </summary>
            OVERLOAD,
			
            /// <summary>
            /// PUL the amplifier into an over-temperature error state.  The amplifier will not accept input
            /// commands.  Only amplifier status commands are allowed in this state
            /// </summary>
            OVERTEMP_ERROR
        } ;

        /// <summary>
        /// Teensy logging levels
        /// </summary>
        public enum TeensyLogLevelType
        {
            /// <summary>
            /// Alert
            /// </summary>
            TEENSY_LOG_ALERT,

            /// <summary>
            /// Critical
            /// </summary>
            TEENSY_LOG_CRITICAL,

            /// <summary>
            /// Erro
            /// </summary>
            TEENSY_LOG_ERROR,

            /// <summary>
            /// Warning
            /// </summary>
            TEENSY_LOG_WARN,

            /// <summary>
            /// Notification
            /// </summary>
            TEENSY_LOG_NOTIF,

            /// <summary>
            /// Informational
            /// </summary>
            TEENSY_LOG_INFO,

            /// <summary>
            /// Debug
            /// </summary>
            TEENSY_LOG_DEBUG,

            /// <summary>
            /// Debug level 1
            /// </summary>
            TEENSY_LOG_DEBUG_1
        };
    }
}
