/*
 * Decodes a reply holding a setpoint number followed by that setpoint's signed 16-bit pan and tilt
 * raw angles. The setters write straight into Data. The coordinate views combine RawPan and
 * RawTilt each time they are read, turning them into raw, float or integer coordinates through
 * MoxaResponse helpers.
 */
using System;
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadSetpointCoordinatesResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "ReadSetpointCoordinatesResponse";

        private const byte COMMAND = (byte)Commands.READ_SETPOINT_COORDINATES;

        /// <summary>
        /// Byte 3 is the setpoint number, bytes 4 and 5 are pan, bytes 6 and 7 are tilt.
        /// </summary>
        private const int indexOfSetpointNumber = 3;
        private const int indexOfPan = 4;
        private const int indexOfTilt = 6;

        #endregion


        #region Properties

        #region De/Serialized Properties

        /// <summary>
        /// The setter rejects values above 255 because the number occupies a single byte.
        /// </summary>
        public int SetpointNumber { get { return Data[indexOfSetpointNumber]; } set { if (value > 255) throw new System.ArgumentOutOfRangeException(); Data[indexOfSetpointNumber] = (byte)value; UpdateDebugMessage(); } }
        /// <summary>
        /// The setpoint is converted through ConstrainedIntegerType to a short and then to one
        /// byte, so only its low eight bits are stored.
        /// </summary>
        public SetpointType Setpoint { get { return new SetpointType(SetpointNumber); } set { if (value == null) throw new ArgumentNullException(); Data[indexOfSetpointNumber] = (byte)(short)((CommonLibrary.BaseTypes.ConstrainedIntegerType)value); UpdateDebugMessage(); } }
        /// <summary>
        /// Big-endian and signed: bytes 01 2C give 300, and FF 38 give -200. Writing keeps only the
        /// low 16 bits.
        /// </summary>
        public int RawPan { get { return (short)((Data[indexOfPan] << 8) | Data[indexOfPan + 1]); } set { Data[indexOfPan] = (byte)(value >> 8); Data[indexOfPan + 1] = (byte)value; UpdateDebugMessage(); } }
        public int RawTilt { get { return (short)((Data[indexOfTilt] << 8) | Data[indexOfTilt + 1]); } set { Data[indexOfTilt] = (byte)(value >> 8); Data[indexOfTilt + 1] = (byte)value; UpdateDebugMessage(); } }
        
        #endregion
        #region Serialized Properties

        public CoordinatesRawType CoordinatesRaw { get { return new CoordinatesRawType(RawPan, RawTilt); } }
        /// <summary>
        /// Float and integer coordinates are converted from the raw values each time they are read.
        /// </summary>
        public CoordinatesFloatType CoordinatesFloat { get { return new CoordinatesFloatType(MoxaResponse.ConvertRawAngleToFloat(RawPan), MoxaResponse.ConvertRawAngleToFloat(RawTilt)); } }
        public CoordinatesIntType CoordinatesInt { get { return new CoordinatesIntType(MoxaResponse.ConvertRawAngleToInt(RawPan), MoxaResponse.ConvertRawAngleToInt(RawTilt)); } }

        #endregion
        #endregion


        #region Constructors

        public ReadSetpointCoordinatesResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::ReadSetpointCoordinatesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public ReadSetpointCoordinatesResponse()
            : base(COMMAND, 5)
        {
            const string method = "::ReadSetpointCoordinatesResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }

        #endregion
    }
}
