/*
 * Models one frame of a pan-tilt response protocol on top of DeviceMessage. Byte 0 holds ACK
 * (0x06) or NAK (0x15), byte 1 holds the frame length minus two, and byte 2 holds the command
 * code. Bytes from 3 carry the payload, or the error code when the frame is a NAK, and the last
 * byte is the end marker. The byte-array constructor checks a received frame, and the other
 * constructors build frames with ACK set. Subclasses wrap an instance whose command byte matches
 * and read their payload at fixed offsets. The static helpers round raw angles, given in
 * hundredths of a degree, to tenths of a degree or to whole degrees.
 */
using System;

using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class MoxaResponse : DeviceMessage
    {
        private const string className = "MoxaResponse";

        protected const byte ACKNOWLEDGE = 0x06;
        protected const byte NOT_ACKNOWLEDGE = 0x15;

        private const int INDEX_OF_ACK = 0;
        /// <summary>
        /// StartOfMessage and Acknowledge use the same byte, so whichever is written last decides
        /// byte 0.
        /// </summary>
        protected byte StartOfMessage
        {
            get
            {
                return Data[INDEX_OF_ACK];
            }
            set
            {
                Data[INDEX_OF_ACK] = value;
            }
        }

        private const int INDEX_OF_ERROR_CODE = 3;
        /// <summary>
        /// The payload and the NAK error code share index 3, so the meaning of that byte depends on
        /// the ACK byte.
        /// </summary>
        protected const int COMMAND_DATA_INDEX = INDEX_OF_ERROR_CODE;

        /// <summary>
        /// The parsing and building constructors set this to DataLength - 1, before EndOfMessage is
        /// read or written.
        /// </summary>
        private int indexOfEndOfMessage;

        public byte CommandCode
        {
            get
            {
                return Data[2];
            }
            protected set
            {
                Data[2] = value;
            }
        }
        /// <summary>
        /// The length field counts the bytes from the command code through the end marker; for
        /// example, an 8-byte frame carries 6.
        /// </summary>
        protected byte MessageLength
        {
            get
            {
                return Data[1];
            }
            set
            {
                Data[1] = value;
            }
        }
        public byte Acknowledge
        {
            get
            {
                return Data[INDEX_OF_ACK];
            }
            protected set
            {
                Data[INDEX_OF_ACK] = value;
            }
        }
        protected byte EndOfMessage
        {
            get
            {
                return Data[indexOfEndOfMessage];
            }
            set
            {
                Data[indexOfEndOfMessage] = value;
            }
        }

        /// <summary>
        /// Any byte other than 0x06 reads as false. The setter writes 0x06 for true and 0x15 for
        /// false.
        /// </summary>
        public bool IsAcknowledge
        {
            get
            {
                return (this.Acknowledge == ACKNOWLEDGE) ? true : false;
            }
            protected set
            {
                if (value)
                {
                    Acknowledge = ACKNOWLEDGE;
                }
                else
                {
                    Acknowledge = NOT_ACKNOWLEDGE;
                }
            }
        }

        public byte ErrorByte
        {
            get
            {
                return Data[INDEX_OF_ERROR_CODE];
            }
            protected set
            {
                Data[INDEX_OF_ERROR_CODE] = value;
            }
        }

        public enum ErrorCodeType : byte { CORRUPTED_DATA_PACKET = 0x70, INVALID_COMMAND = 0x71, INVALID_COMMAND_DATA = 0x72, INVALID_POSITION = 0x73, UNIT_BUSY = 0x74, SOFT_LIMIT = 0x75, LIMIT_SWITCH = 0x76, HARDWARE_ERROR = 0x77, OTHER = 0x78, ACCESS_DENIED = 0x79, UNKNOWN = 0x7A };

        /// <summary>
        /// An ACK frame returns an empty string; otherwise the byte at index 3 is mapped to text.
        /// For example, 0x74 gives "NAK, Unit busy". Any byte without its own case, ACCESS_DENIED
        /// and UNKNOWN among them, gives the default text.
        /// </summary>
        public string ErrorCode
        {
            get
            {
                string errorCode;

                if (IsAcknowledge)
                {
                    return string.Empty;
                }

                ErrorCodeType eCode = ErrorCodeType.OTHER;
                try
                {
                    eCode = (ErrorCodeType)this.ErrorByte;
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::ErrorCode.get: " + e.Message);
                    return "NAK, not supported";
                }

                switch (eCode)
                {
                    case ErrorCodeType.CORRUPTED_DATA_PACKET:
                        errorCode = "NAK, Corrupted data packet";
                        break;
                    case ErrorCodeType.INVALID_COMMAND:
                        errorCode = "NAK, Invalid command";
                        break;
                    case ErrorCodeType.INVALID_COMMAND_DATA:
                        errorCode = "NAK, Invalid command data";
                        break;
                    case ErrorCodeType.INVALID_POSITION:
                        errorCode = "NAK, Invalid position";
                        break;
                    case ErrorCodeType.UNIT_BUSY:
                        errorCode = "NAK, Unit busy";
                        break;
                    case ErrorCodeType.SOFT_LIMIT:
                        errorCode = "NAK, Soft limit";
                        break;
                    case ErrorCodeType.LIMIT_SWITCH:
                        errorCode = "NAK, Limit switch";
                        break;
                    case ErrorCodeType.HARDWARE_ERROR:
                        errorCode = "NAK, Hardware error";
                        break;
                    case ErrorCodeType.OTHER:
                        errorCode = "NAK, Other";
                        break;
                    default:
                        errorCode = "NAK, Unkown";
                        break;
                }

                return errorCode;
            }
        }


        /// <summary>
        /// Checks run in a fixed order: at least 4 bytes, then the ACK or NAK byte, then the length
        /// field, then the end marker. The first check that fails throws
        /// ArgumentOutOfRangeException. For example, a 6-byte frame needs 4 in byte 1.
        /// </summary>
        public MoxaResponse(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::MoxaResponse(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // This is set before the checks, because the end-marker check at the end reads through
            // it.
            this.indexOfEndOfMessage = this.DataLength - 1;

            // The size check comes before any field read, so a frame that is too short fails here
            // rather than with an index error.
            if (this.DataLength < 4)
            {
                throw new ArgumentOutOfRangeException("Invalid response data length: " + this.DataLength.ToString());
            }

            if ((this.Acknowledge != ACKNOWLEDGE) &&
                (this.Acknowledge != NOT_ACKNOWLEDGE))
            {
                throw new ArgumentOutOfRangeException("Invalid response Acknowledge field: 0x" + this.Acknowledge.ToString("X02"));
            }

            if (this.MessageLength != (this.DataLength - 2))
            {
                throw new ArgumentOutOfRangeException("Invalid response message length field: 0x" + this.MessageLength.ToString("X02"));
            }

            if (this.EndOfMessage != MoxaConstants.END_OF_MESSAGE)
            {
                throw new ArgumentOutOfRangeException("Invalid response message end of message field: 0x" + this.EndOfMessage.ToString("X02"));
            }
        }

        /// <summary>
        /// Only the command byte is compared here. The ACK, length and end-marker checks of the
        /// parsing constructor are not repeated.
        /// </summary>
        public MoxaResponse(MoxaResponse response, byte command)
        {
            string methodName = "::MoxaResponse(MoxaResponse response)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            this.DataLength = response.DataLength;
            this.Data = response.Data;

            if (this.CommandCode != command)
            {
                throw new ArgumentOutOfRangeException("Invalid response command field: 0x" + this.CommandCode.ToString("X02"));
            }
        }

        /// <summary>
        /// The frame takes 4 + dataLength bytes, with the payload zeroed; for example, dataLength 1
        /// gives 5 bytes and a length field of 3.
        /// </summary>
        public MoxaResponse(byte command, int dataLength)
        {
            string methodName = "::MoxaResponse(byte, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            IsString = false;

            // Determine the size of the response
            this.DataLength = 4 + dataLength;
            this.indexOfEndOfMessage = this.DataLength - 1;
            this.Data = new byte[this.DataLength];

            this.StartOfMessage = MoxaConstants.START_OF_MESSAGE;
            // The cast keeps only the low 8 bits, so a dataLength above 253 wraps the length
            // field; 254 gives 0.
            byte dataLen = (byte)(this.DataLength - 2);
            this.MessageLength = dataLen;
            this.CommandCode = command;
            this.EndOfMessage = MoxaConstants.END_OF_MESSAGE;

            // This overwrites byte 0, which StartOfMessage just wrote, so the finished frame
            // begins with ACKNOWLEDGE.
            IsAcknowledge = true;
        }

        /// <summary>
        /// Uses the same layout as the constructor above, but copies data into the payload starting
        /// at index 3. Null or empty data gives a 4-byte frame whose index 3 holds the end marker.
        /// </summary>
        public MoxaResponse(byte commandCode, byte[] data)
        {
            string methodName = "::MoxaResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            int dataLength = 0;
            if (data != null)
            {
                dataLength = data.Length;
            }

            // Determine the size of the response
            this.DataLength = 4 + dataLength;
            this.indexOfEndOfMessage = this.DataLength - 1;
            this.Data = new byte[this.DataLength];

            this.StartOfMessage = MoxaConstants.START_OF_MESSAGE;
            this.MessageLength = (byte)(this.DataLength - 2);
            this.CommandCode = commandCode;
            for (int i = 0; i < dataLength; i++)
            {
                Data[INDEX_OF_ERROR_CODE + i] = data[i];
            }
            this.EndOfMessage = MoxaConstants.END_OF_MESSAGE;

            IsAcknowledge = true;
        }

        public static float ConvertRawAngleToFloat(int rawAngle)
        {
            string methodName = "::ConvertRawAngleToFloat";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            int x;

            // Integer division truncates toward zero, so adding 5 (or subtracting 5 when negative)
            // rounds halves away from zero. For example, 1235 gives 12.4, -1235 gives -12.4, and
            // 1234 gives 12.3.
            if (rawAngle >= 0)
            {
                int tmp_x = rawAngle + 5;
                x = tmp_x / 10;    // In 0.1 degrees and rounding
            }
            else
            {
                int tmp_x = rawAngle - 5;
                x = tmp_x / 10;    // In 0.1 degrees and rounding
            }

            return x / 10f;
        }

        public static int ConvertRawAngleToInt(int rawAngle)
        {
            string methodName = "::ConvertRawAngleToInt";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            int x;

            if (rawAngle >= 0)
            {
                // Rounds to the nearest whole degree, with halves going away from zero. For
                // example, 1250 gives 13, 1249 gives 12, and -1250 gives -13.
                x = (rawAngle + 50) / 100;    // In degrees and rounding
            }
            else
            {
                x = (rawAngle - 50) / 100;    // In degrees and rounding
            }

            return x;
        }

        /// <summary>
        /// The base reset runs first, so false is the final value of IsString.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            base.InitializeProperties();

            IsString = false;
        }
    }
}
