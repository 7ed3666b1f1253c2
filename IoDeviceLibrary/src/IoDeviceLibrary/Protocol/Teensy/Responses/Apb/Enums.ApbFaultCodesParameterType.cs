namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{
    public static partial class Enums
    {
        /// <summary>
        /// Alarm setting
        /// </summary>
        public enum ApbFaultCodesParameterType
        {
            /// <summary>
            /// All LED driver outputs and 8D-8E are not shorted and display current falls within 20% of the
            /// predefined window for each speaker
            /// </summary> 
            NO_FAULT = 0x00,

            /// <summary>
            /// OUTPUT A is open, display current is lower than the predefined window for this speaker
            /// </summary>  
            OUTPUT_A_OPEN = 0x01,

            /// <summary>
            /// OUTPUT A is short-circuited, display current is higher than the predefined window for
            /// this speaker
            /// </summary>
            OUTPUT_A_SHORT = 0x02,

            /// <summary>
            /// OUTPUT B is open, display current is lower than the predefined window for this speaker
            /// </summary>
            OUTPUT_B_OPEN = 0x04,

            /// <summary>
            /// OUTPUT A and B are open, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_AND_B_OPEN = 0x05,

            /// <summary>
            /// Output B is short, output A is open, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_SHORT_B_OPEN = 0x06,

            /// <summary>
            /// OUTPUT B is short circuited, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_B_SHORT = 0x08,

            /// <summary>
            /// Output A is open, output B is short circuited, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_OPEN_B_SHORT = 0x09,

            /// <summary>
            /// A and B outputs are short circuited, display current is higher than the predefined window for this speaker
            /// </summary>
            OUTPUT_A_AND_B_SHORT = 0x0A
        }

    }
}
