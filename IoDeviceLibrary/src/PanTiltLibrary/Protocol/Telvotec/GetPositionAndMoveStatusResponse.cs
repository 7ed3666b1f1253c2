/*
 * Decodes a position reply: one move-status byte, followed by signed 16-bit pan and tilt raw
 * angles. The pair is also offered as raw, float and integer coordinates. Every property reads or
 * writes Data directly, so the coordinate views always reflect the current bytes. The float and
 * integer forms come from MoxaResponse conversion helpers applied to RawPan and RawTilt.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetPositionAndMoveStatusResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "GetPositionAndMoveStatusResponse";

        private const byte COMMAND = (byte)Commands.GET_POSITION;

        /// <summary>
        /// Layout after the header: byte 3 is the move status, bytes 4 and 5 are pan, bytes 6 and 7
        /// are tilt.
        /// </summary>
        private const int indexOfMoveStatus = 3;
        private const int indexOfPan = indexOfMoveStatus + 1;
        private const int indexOfTilt = indexOfMoveStatus + 3;

        #endregion


        #region Properties

        #region De/Serialized Properties

        /// <summary>
        /// Any byte other than the move-on constant reads as false. Writing false stores the
        /// move-off constant, not zero.
        /// </summary>
        public bool MoveStatus { get { return Data[indexOfMoveStatus] == (byte)MoxaConstants.BYTE.MOVE_STATUS_MOVE_ON; } set { if (value) Data[indexOfMoveStatus] = (byte)MoxaConstants.BYTE.MOVE_STATUS_MOVE_ON; else Data[indexOfMoveStatus] = (byte)MoxaConstants.BYTE.MOVE_STATUS_MOVE_OFF; UpdateDebugMessage(); } }
        /// <summary>
        /// Pan and tilt are big-endian two's-complement, so bytes FF FE give (short)0xFFFE = -2.
        /// The setter keeps only the low 16 bits of the value it is given.
        /// </summary>
        public int RawPan { get { return (short)((Data[indexOfPan] << 8) | Data[indexOfPan + 1]); } set { Data[indexOfPan] = (byte)(value >> 8); Data[indexOfPan + 1] = (byte)value; UpdateDebugMessage(); } }
        public int RawTilt { get { return (short)((Data[indexOfTilt] << 8) | Data[indexOfTilt + 1]); } set { Data[indexOfTilt] = (byte)(value >> 8); Data[indexOfTilt + 1] = (byte)value; UpdateDebugMessage(); } }

        #endregion
        #region Serialized Properties

        public CoordinatesRawType CoordinatesRaw { get { return new CoordinatesRawType(RawPan, RawTilt); } }
        /// <summary>
        /// Each conversion reads the bytes again, so this reflects any setter calls made before it.
        /// </summary>
        public CoordinatesFloatType CoordinatesFloat { get { return new CoordinatesFloatType(MoxaResponse.ConvertRawAngleToFloat(RawPan), MoxaResponse.ConvertRawAngleToFloat(RawTilt)); } }
        public CoordinatesIntType CoordinatesInt { get { return new CoordinatesIntType(MoxaResponse.ConvertRawAngleToInt(RawPan), MoxaResponse.ConvertRawAngleToInt(RawTilt)); } }

        #endregion
        #endregion


        #region Constructors

        public GetPositionAndMoveStatusResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::GetPositionAndMoveStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            // Parses and logs the move status and raw coordinates at Information level as soon as
            // a received response is wrapped.
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.ENUMERATED_EVENT, className + method + ": MoveStatus=" + MoveStatus.ToString() + ", CoordinatesRaw=" + CoordinatesRaw.ToString());
        }
        public GetPositionAndMoveStatusResponse()
            : base(COMMAND, 5)
        {
            const string method = "::GetPositionAndMoveStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);

            UpdateDebugMessage();
        }        
        
        #endregion
    }
}
