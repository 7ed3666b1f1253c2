/*
 * Reply to the command that saves an entered value as a soft limit. It adds a signed 16-bit raw
 * angle at bytes 4 and 5 to what MoxaSoftLimitResponse supplies, and combines the two into a
 * SoftLimitType that applies a zero offset given by the caller.
 */
using System.Diagnostics;
using CommonLibrary;


namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SaveEnteredValueAsSoftLimitResponse : MoxaSoftLimitResponse
    {
        #region Constants and Readonly Fields

        private const string className = "SaveEnteredValueAsSoftLimitResponse";

        private const byte COMMAND = (byte)Commands.SAVE_ENTERED_VALUE_AS_SOFT_LIMIT;

        private const int indexOfAngle = 4;
        
        #endregion


        #region Properties

        #region De/Serialized Properties

        /// <summary>
        /// Masked big-endian read: bytes 00 64 give 100 and FF 9C give -100. Writing stores the
        /// high byte first and the low eight bits second.
        /// </summary>
        public int AngleRaw { get { return (short)((Data[indexOfAngle] << 8) & 0xFF00 | Data[indexOfAngle + 1] & 0xFF); } set { Data[indexOfAngle] = (byte)(value >> 8); Data[indexOfAngle + 1] = (byte)(value & 0xFF); UpdateDebugMessage(); } }

        #endregion
        #endregion


        #region Constructors

        public SaveEnteredValueAsSoftLimitResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::SaveEnteredValueAsSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public SaveEnteredValueAsSoftLimitResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_SOFT_LIMIT)
        {
            const string method = "::SaveEnteredValueAsSoftLimitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion


        #region Methods

        public SoftLimitType GetSoftLimit( CoordinatesRawType zeroOffsetAngle )
        {
            SoftLimitType softLimit = new SoftLimitType();
            // Axis and direction come from the MoxaSoftLimitResponse base, and the angle is read
            // fresh from Data.
            softLimit.UpdateProperties(AxisAndDirection, AngleRaw, zeroOffsetAngle);
            return softLimit;
        }

        #endregion
    }
}
