using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{

    [ComVisible(false)]
    public static partial class Enums
    {
        /// <summary>
        /// Amp fault codes responses
        /// </summary>
        public enum ApbAmpFaultCodesParamterType
        {
            /// <summary>
            /// OK - No error
            /// </summary>
            NORMAL,
            /// <summary>
            /// OVERTEMP-WARN - warning condition of an over-temperature
            /// </summary>
            OVERTEMP_WARNING,
            /// <summary>
            /// OVERLOAD - Output too much of the specified frequency
			/// </summary>
            OVERLOAD,
            /// <summary>
            /// OVERTEMP-ERR - error condition 
            /// </summary>
            OVERTEMP_ERROR
        }

    }
}
