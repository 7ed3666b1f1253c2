namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{

    public static partial class Enums
    {
        /// <summary>
        /// APB physical position
        /// </summary>
        public enum ApbPositionParameterType
        {
            /// <summary>
            /// APB is on the right side of the cabinet
            /// </summary>
            APBPOS_RIGHT,
            
            /// <summary>
            /// APB is on the left side of the cabinet
            /// </summary>
            APBPOS_LEFT,
            /// <summary>
            /// Unknown postion
            /// </summary>
            APBPOS_UNKNOWN
        }
    }
}
