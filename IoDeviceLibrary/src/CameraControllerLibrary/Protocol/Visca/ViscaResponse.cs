/*
 * Decodes a reply packet received from a VISCA camera. Each constructor first throws on a
 * structurally broken packet, then builds Message as a hex dump of the bytes. It then reads the
 * header byte and byte 1 to set IsValid and at most one of IsAck, IsCompletion or IsError, with
 * ErrorString for errors. Finally it calls the virtual ProcessResponse so subclasses can decode
 * further. A packet that passes the throw checks but has wrong addresses or an unknown reply type
 * is not rejected; it only leaves IsValid false.
 */
namespace CameraControllerLibrary.Protocol.Visca
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// VISCA response message class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ViscaResponse : DeviceMessage
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaResponse";

        #region constants

        /// <summary>
        /// static VISCA response ID
        /// </summary>
        private const byte VISCA_RESPONSE_MASTER_ID = 0x90;

        /// <summary>
        /// VISCA_REPLY_ACKNOWLEDGE
        /// </summary>
        private const int VISCA_REPLY_ACKNOWLEDGE = 4;

        /// <summary>
        /// VISCA_REPLY_COMPLETE_OK
        /// </summary>
        private const int VISCA_REPLY_COMPLETE_OK = 5;

        /// <summary>
        /// VISCA_REPLY_BAD_MESSAGE
        /// </summary>
        private const int VISCA_REPLY_BAD_MESSAGE = 6;

        /// <summary>
        /// INDEX_OF_RESPONSE_TYPE
        /// </summary>
        private const int INDEX_OF_RESPONSE_TYPE = 1;

        /// <summary>
        /// INDEX_OF_ERROR_CODE
        /// </summary>
        private const int INDEX_OF_ERROR_CODE = 2;

        #endregion constants

        #region properties

        /// <summary>
        /// response type
        /// </summary>
        protected int ResponseType { get { return Data[INDEX_OF_RESPONSE_TYPE] >> 4; } set { Data[INDEX_OF_RESPONSE_TYPE] = (byte)(value << 4); } }

        /// <summary>
        /// error code
        /// </summary>
        protected byte ErrorCode { get { if (!IsError) return 0; return Data[INDEX_OF_ERROR_CODE]; } private set { Data[INDEX_OF_ERROR_CODE] = value; } }

        /// <summary>
        /// Message length
        /// </summary>
        protected int MessageLength { get { return DataLength - 2; } set { DataLength = value - 2; } }

        /// <summary>
        /// Header
        /// </summary>
        protected byte Header { get { return Data[0]; } set { Data[0] = value; } }

        /// <summary>
        /// VISCA sender address
        /// </summary>
        protected int SenderAddress { get { return (Header & 0x70) >> 4; } set { Header = (byte)(((value << 4) & 0x70) & (Header & 0x8F)); } }

        /// <summary>
        /// VISCA receiver address
        /// </summary>
        protected int ReceiverAddress { get { return Header & 0x07; } set { Header = (byte)((value & 0x07) & (Header & 0xF8)); } }

        /// <summary>
        /// VISCA socket number
        /// </summary>
        protected int SocketNumber { get { return Data[INDEX_OF_RESPONSE_TYPE] & 0x0F; } set { Data[INDEX_OF_RESPONSE_TYPE] = (byte)(value & 0x0F); } }

        /// <summary>
        /// Terminator
        /// </summary>
        protected byte Terminator { get { return Data[DataLength - 1]; } set { Data[DataLength - 1] = value; } }

        /// <summary>
        /// Indicates a valid response
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Indicates a protorcol ACK
        /// </summary>
        public bool IsAck { get; private set; }

        /// <summary>
        /// Indicates a protorcol completion
        /// </summary>
        public bool IsCompletion { get; private set; }

        /// <summary>
        /// Error indication
        /// </summary>
        public bool IsError { get; private set; }

        /// <summary>
        /// Error string
        /// </summary>
        public string ErrorString { get; private set; }

        #endregion properties

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Encapsulated IMessage object</param>
        public ViscaResponse(IDeviceMessage message) : base (message)
        {
            string methodName = "::ViscaResponse(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // Throws before any header or terminator accessor reads the buffer, so the later steps
            // can index bytes 0, 1 and DataLength - 1 without a length check.
            AssertValidPacket(Data, DataLength);
            // Message is cleared because CreateMessage appends with +=.
            Message = string.Empty;
            CreateMessage();
            // Runs after CreateMessage because its trace lines include Message.
            processPacket();
            // An invalid packet is only traced, never thrown, so callers have to test IsValid
            // themselves.
            if (!IsValid)
            {
                string errMsg = ": Invalid message received.";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName + errMsg);
            }
            // Runs whether or not the packet is valid, so an override also sees rejected packets.
            // It is a virtual call from the constructor, so a subclass constructor body has not
            // run yet at this point.
            ProcessResponse();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">data buffer</param>
        /// <param name="startIndex">start index in data buffer</param>
        /// <param name="length">length of message</param>
        public ViscaResponse(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::ViscaResponse(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // Same validation and decoding sequence as the IDeviceMessage constructor, applied to
            // the slice the base copied from data.
            AssertValidPacket(Data, DataLength);
            Message = string.Empty;
            CreateMessage();
            processPacket();
            if (!IsValid)
            {
                string errMsg = ": Invalid message received.";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName + errMsg);
            }
            ProcessResponse();
        }
        #endregion constructors

        #region private methods

        /// <summary>
        /// Process response
        /// </summary>
        protected virtual void ProcessResponse()
        {
            // The base version only traces. Subclasses override it to read reply payloads once the
            // flags are set.
            string methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
        }

        /// <summary>
        /// Process packet
        /// </summary>
        private void processPacket()
        {
            string methodName = "::processPacket";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            string text = ": ";

            // Checks that the master-ID bits are present in byte 0 before the address fields are
            // decoded from that same byte.
            if ((Header & ViscaConstants.THE_MASTER_ID) != ViscaConstants.THE_MASTER_ID)
            {
                text += "Unknown VISCA header.";
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, className + methodName + text);
                IsValid = false;
            }
            else if (SenderAddress != 1)
            {
                text += "Unknown VISCA sender address.";
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, className + methodName + text);
                IsValid = false;
            }
            else if (ReceiverAddress != 0)
            {
                text += "Unknown VISCA receiver address.";
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, className + methodName + text);
                IsValid = false;
            }
            else
            {
                IsValid = true;
                // The socket number is the low nibble of byte 1, for example 0x41 gives socket 1.
                text += "Sender socket number = " + SocketNumber;
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_RECEIVE, className + methodName + text);

                // Message delivered
                switch (ResponseType)
                {
                    case VISCA_REPLY_ACKNOWLEDGE:
                        IsAck = true;
                        text = ": Received ack response - ";
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_RECEIVE, className + methodName + text + Message);
                        break;
                    case VISCA_REPLY_COMPLETE_OK:
                        IsCompletion = true;
                        text = ": Received completion response - ";
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_RECEIVE, className + methodName + text + Message);
                        break;
                    case VISCA_REPLY_BAD_MESSAGE:
                        // IsError must be set before the switch below because ErrorCode returns 0
                        // while IsError is false. Reversing these lines would send every error
                        // into the default case, or to whichever constant equals 0.
                        IsError = true;
                        text = ": Received error response - ";
                        switch (ErrorCode)
                        {
                            case ViscaConstants.ERROR_MESSAGE_LENGTH:
                                ErrorString = "Message length error (>14 bytes)";
                                text += ErrorString + " - ";
                                break;
                            case ViscaConstants.ERROR_MESSAGE_SYNTAX:
                                ErrorString = "Syntax Error";
                                text += ErrorString + " - ";
                                break;
                            case ViscaConstants.ERROR_BUFFERS_FULL:
                                ErrorString = "Command buffer full";
                                text += ErrorString + " - ";
                                break;
                            case ViscaConstants.ERROR_MSG_CANCELED:
                                ErrorString = "Command cancelled";
                                text += ErrorString + " - ";
                                break;
                            case ViscaConstants.ERROR_SOCKETS_NONE:
                                ErrorString = "No socket (to be cancelled)";
                                text += ErrorString + " - ";
                                break;
                            case ViscaConstants.ERROR_EXECUTE_FAIL:
                                ErrorString = "Command not executable";
                                text += ErrorString + " - ";
                                break;
                            default:
                                // X4 pads the byte to four hex digits, for example code 0x41 is
                                // shown as 0x0041.
                                ErrorString = "Unknown error code (0x" + ErrorCode.ToString("X4") + ")";
                                text += ErrorString + " - ";
                                break;
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_RECEIVE, className + methodName + text + Message);
                        break;
                    default:
                        // A well-addressed packet with any other reply type ends up invalid, with
                        // IsAck, IsCompletion and IsError all left false.
                        IsValid = false;
                        text = ": Unknown response type - ";
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_RECEIVE, className + methodName + text + Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Translate Sony VISCA mode values to mode string text
        /// </summary>
        /// <param name="mode">mode value to translate</param>
        /// <returns>string translation for mode</returns>
        protected virtual string ModeToString(int mode)
        {
            string methodName = "::ModeToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            string modeDesignatorString;
            object modeDesignatorObject;
            string modeString;

            try
            {
                // Enum.Parse accepts a numeric string and returns that value even when ModeType
                // has no member for it. In that case ToString gives back the digits instead of a
                // name.
                modeDesignatorString = mode.ToString();
                modeDesignatorObject = Enum.Parse(typeof(ViscaConstants.ModeType), modeDesignatorString);
                modeString = modeDesignatorObject.ToString();
                int modeValue;
                // Digits that parse as an integer mean no named member matched. For example, an
                // unmatched 127 becomes "0x7F" in place of "127".
                bool status = Int32.TryParse(modeString, out modeValue);
                if (status)
                {
                    // convert back to hex value
                    modeString = "0x" + mode.ToString("X2");
                }
            }
            catch(Exception)
            {
                // Reached only when Enum.Parse throws, for instance when the number does not fit
                // ModeType's underlying type. It gives the same hex form and also logs a warning.
                modeString = "0x" + mode.ToString("X2");
                string errMsg = ": Unknown mode value - " + modeString;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, className + methodName + errMsg);
            }
            
            return modeString;
        }

        /// <summary>
        /// Translate Sony VISCA mode values to mode boolean
        /// </summary>
        /// <param name="mode">mode value to translate</param>
        /// <returns>boolean translation for mode</returns>
        protected virtual bool ModeToBoolean(int mode)
        {
            string methodName = "::ModeToBoolean";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

            // Only ModeType.On maps to true. Off and every unrecognised value both give false, so
            // a caller cannot tell them apart.
            switch (mode)
            {
                case (int)ViscaConstants.ModeType.On:
                    return true;
                   
                case (int)ViscaConstants.ModeType.Off:
                    return false;

                default:
                    return false; 
            }
        }

        /// <summary>
        /// Create data message
        /// </summary>
        /// <param name="packetBuffer">packet data buffer</param>
        /// <param name="packetLength">packet length</param>
        protected void AssertValidPacket(byte[] packetBuffer, int packetLength)
        {
            string methodName = "::AssertValidPacket";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

            // The checks run in this order so that each later test can safely index the buffer:
            // null first, then the minimum length, then the last byte.
            if (packetBuffer == null)
            {
                throw new ArgumentNullException("Null data buffer.");
            }

            // Throws when packetLength is below PACKET_MIN_LENGTH. packetLength must also not
            // exceed the buffer length, or the terminator read below throws
            // IndexOutOfRangeException.
            if (packetLength < ViscaConstants.PACKET_MIN_LENGTH)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than three: " + packetLength);
            }

            // The terminator is looked for at packetLength - 1, not at the end of the array, so
            // trailing bytes past the packet are ignored.
            if (packetBuffer[packetLength - 1] != ViscaConstants.PACKET_TERMINATOR)
            {
                throw new FormatException("Packet with last byte is not terminator: 0x" + String.Format("{0:X}", packetBuffer[packetLength - 1]));
            }

            if ((packetBuffer[0] & ViscaConstants.THE_MASTER_ID) != ViscaConstants.THE_MASTER_ID)
            {
                // Only bit 7 of the header byte is reported in the exception text, not the full
                // byte.
                throw new FormatException("Packet header incorrect: 0x" + String.Format("{0:X}", packetBuffer[0] & 0x80));
            }
        }

        /// <summary>
        /// Create hexadecimal message from data buffer
        /// </summary>
        protected virtual void CreateMessage()
        {
            string methodName = "::CreateMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // Only the first DataLength bytes are dumped, as two uppercase hex digits each with no
            // separator. For example, bytes 90 41 FF become "9041FF".
            for (int index = 0; index < DataLength; index++)
            {
                Message += Data[index].ToString("X02");
            }
        }

        /// <summary>
        /// Initialize properties
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // Base initialization runs first, so the IsString assignment after it is the value
            // that stays: replies are binary.
            base.InitializeProperties();
            IsString = false;
        }
        #endregion private methods
    }
}
