/*
 * Reply to the command that saves coordinates to a setpoint. It adds signed 16-bit pan and tilt
 * raw angles to what MoxaSetpointResponse provides, and exposes them as raw, float and integer
 * coordinates that are recomputed from Data on every read.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SaveCoordinatesToSetpointResponse : MoxaSetpointResponse
    {
        #region Constants and Readonly Fields

        private const string className = "SaveCoordinatesToSetpointResponse";

        private const byte COMMAND = (byte)Commands.SAVE_COOORDINATES_TO_SETPOINT;

        /// <summary>
        /// Pan is at bytes 4 and 5 and tilt at bytes 6 and 7. Byte 3 is not touched by this class.
        /// </summary>
        private const int indexOfPan = 4;
        private const int indexOfTilt = 6;

        #endregion


        #region Properties

        #region De/Serialized Properties

        /// <summary>
        /// Big-endian signed read, so bytes 80 00 give -32768. The setter stores only the low 16
        /// bits.
        /// </summary>
        public int RawPan { get { return (short)((Data[indexOfPan] << 8) | Data[indexOfPan + 1]); } set { Data[indexOfPan] = (byte)(value >> 8); Data[indexOfPan + 1] = (byte)value; UpdateDebugMessage(); } }
        public int RawTilt { get { return (short)((Data[indexOfTilt] << 8) | Data[indexOfTilt + 1]); } set { Data[indexOfTilt] = (byte)(value >> 8); Data[indexOfTilt + 1] = (byte)value; UpdateDebugMessage(); } }

        #endregion
        #region Serialized Properties

        public CoordinatesRawType CoordinatesRaw { get { return new CoordinatesRawType(RawPan, RawTilt); } }
        /// <summary>
        /// Conversions run on each read, so they follow any earlier setter calls.
        /// </summary>
        public CoordinatesFloatType CoordinatesFloat { get { return new CoordinatesFloatType(MoxaResponse.ConvertRawAngleToFloat(RawPan), MoxaResponse.ConvertRawAngleToFloat(RawTilt)); } }
        public CoordinatesIntType CoordinatesInt { get { return new CoordinatesIntType(MoxaResponse.ConvertRawAngleToInt(RawPan), MoxaResponse.ConvertRawAngleToInt(RawTilt)); } }
        
        #endregion
        #endregion


        #region Constructors

        public SaveCoordinatesToSetpointResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::SaveCoordinatesToSetpointResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public SaveCoordinatesToSetpointResponse()
            : base(COMMAND, 5)
        {
            const string method = "::SaveCoordinatesToSetpointResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }        
        
        #endregion
    }
}
