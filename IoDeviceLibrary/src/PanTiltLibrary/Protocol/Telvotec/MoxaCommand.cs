/*
 * Builds and parses the byte frames of the pan-tilt serial protocol. A frame is a start byte, a
 * length byte equal to the frame size minus two, a command code, optional command data and an end
 * byte. The builder constructors allocate Data and fill that frame. Parsing goes through
 * UpdateProperties, which checks the start byte, the length and the end byte. CreateResponse scans
 * a receive buffer for the next complete frame, wraps it in a MoxaResponse and clears
 * WaitingForResponse. The end-byte position is cached in indexOfEndOfMessage and must be set
 * before EndOfMessage is used.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.Telvotec
{
   [System.Runtime.InteropServices.ComVisible(false)]

    public class MoxaCommand : DeviceCommand
    {
        #region Constants and Readonly Fields

        private const string className = "MoxaCommand";
        /// <summary>
        /// Offset of the command data within the frame, taken from the shared protocol constants.
        /// </summary>
        protected const int indexOfData = MoxaConstants.INDEX_OF_CMD_DATA;

        #endregion


        #region Fields

        /// <summary>
        /// Position of the end byte, always DataLength - 1 once set. The builder constructors and
        /// UpdateProperties set it before EndOfMessage is read or written.
        /// </summary>
        private int indexOfEndOfMessage;

        #endregion


        #region Properties

        /// <summary>
        /// Always reports NONE, so no access level is required for these commands.
        /// </summary>
        public ACCESS_LEVEL RequiredAccessLevel { get { return ACCESS_LEVEL.NONE; } }

        #region De/Serialized Properties

        protected byte StartOfMessage
        {
            get { return Data[0]; }
            set { Data[0] = value; }
        }
        protected byte MessageLength
        {
            get { return Data[1]; }
            set { Data[1] = value; }
        }
        public byte CommandCode
        {
            get { return Data[2]; }
            protected set { Data[2] = value; }
        }
        /// <summary>
        /// MessageLength counts the command, data and end bytes, so subtracting two leaves the data
        /// bytes. A 9-byte frame has MessageLength 7 and 5 data bytes.
        /// </summary>
        protected int CommandDataLength { get { return this.MessageLength - 2; } }
        protected byte EndOfMessage
        {
            get { return Data[this.indexOfEndOfMessage]; }
            set { Data[this.indexOfEndOfMessage] = value; }
        }

        #endregion
        #endregion


        #region Constructors

        protected MoxaCommand( byte command )
        {
            const string method = "::MoxaCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);

            // A frame with no data is four bytes (start, length, command, end), so MessageLength
            // becomes 2.
            DataLength = 2/*startOfMessage, messageLength*/ + 1/*command*/ + 0/*commandData*/ + 1/*endOfMessage*/;
            // The end index has to be known before EndOfMessage is assigned below.
            this.indexOfEndOfMessage = DataLength - 1;
            Data = new byte[DataLength];

            StartOfMessage = (byte)MoxaConstants.BYTE.START_OF_MESSAGE;
            MessageLength = (byte)(DataLength - 2);
            CommandCode = command;
            EndOfMessage = (byte)MoxaConstants.BYTE.END_OF_MESSAGE;
            
            // Builds the hex Message text from the finished frame.
            CreateMessageString();
        }
        protected MoxaCommand( byte command, int dataLength )
        {
            const string method = "::MoxaCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);

            // Example: dataLength 5 gives a 9-byte frame, with the end byte at index 8 and
            // MessageLength 7. The data bytes stay zero until a subclass fills them, and the hex
            // Message is not built in this constructor.
            DataLength = 2/*startOfMessage, messageLength*/ + 1/*command*/ + dataLength + 1/*endOfMessage*/;
            this.indexOfEndOfMessage = DataLength - 1;
            Data = new byte[DataLength];

            StartOfMessage = (byte)MoxaConstants.BYTE.START_OF_MESSAGE;
            MessageLength = (byte)(DataLength - 2);
            CommandCode = command;
            EndOfMessage = (byte)MoxaConstants.BYTE.END_OF_MESSAGE;
        }
        public MoxaCommand( string text )
            : base( text, false )
        {
            const string method = "::MoxaCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);

            // Text shorter than two characters is rejected, but only after the base constructor
            // has already processed it.
            if( text.Length < 2 )
                throw new System.ArgumentException("Invalid length: " + text);
        }
        public MoxaCommand( byte[] dataBuffer, int startIndex, int dataLength )
            : base( dataBuffer, startIndex, dataLength )
        {
            const string method = "::MoxaCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public MoxaCommand( IDeviceMessage message )
            : base( message )
        {
            const string method = "::MoxaCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            // Rebuilds the hex Message text from Data once the base constructor has run.
            CreateMessageString();
        }
        public MoxaCommand(byte commandCode, byte[] data)
        {
            const string method = "::MoxaCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            int dataLength = 0;
            // A null data array is treated as empty, which gives a four-byte frame.
            if(data != null) dataLength = data.Length;

            DataLength = 2/*startOfMessage, messageLength*/ + 1/*command*/ + dataLength + 1/*endOfMessage*/;
            this.indexOfEndOfMessage = DataLength - 1;
            Data = new byte[DataLength];

            StartOfMessage = (byte)MoxaConstants.BYTE.START_OF_MESSAGE;
            // The length byte is an 8-bit cast, so it stays exact only while data has at most 253
            // bytes.
            MessageLength = (byte)(DataLength - 2);
            CommandCode = commandCode;

            for (int i = 0; i < dataLength; i++)
            {
                // Data is copied after the three header bytes and ahead of the end byte.
                Data[i + 3] = data[i];
            }

            EndOfMessage = (byte)MoxaConstants.BYTE.END_OF_MESSAGE;
        }
        
        #endregion
        #region Command Methods

        public override int CreateResponse( byte[] dataBuffer, int startIndex, int dataLength )
        {
            const string method = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            // Last valid index for this scan. A return of 0 means no bytes were consumed because
            // no complete frame is available yet.
            int maxIndex = startIndex + dataLength - 1;
            int indexOfMessageLength = startIndex + 1;
            
            // make sure that the message length int is in the buffer
            if (indexOfMessageLength > maxIndex)
                return 0;
            
            // check to see if dataBuffer contains at least one more message
            int sizeOfNextMessage = dataBuffer[indexOfMessageLength] + 2;
            // Example: startIndex 10 with length byte 7 gives a 9-byte frame ending at index 18.
            // If the buffer ends before index 18, nothing is consumed.
            int indexOfNextMessageEndByte = startIndex + sizeOfNextMessage - 1; 
            if (indexOfNextMessageEndByte > maxIndex) // if the next message is not all in the buffer, don't read it
                return 0;

            // create the response if possible, or return 0 if not
            if( IsEndOfResponse(dataBuffer[indexOfNextMessageEndByte]) )
            {
                // On success the frame size is returned so the caller can move past it. A frame
                // whose last byte is not the end marker throws instead of being skipped.
                this.Response = new MoxaResponse(dataBuffer, startIndex, sizeOfNextMessage);
                this.WaitingForResponse = false;
                return sizeOfNextMessage;
            } 
            else
                throw new System.Exception(className + method + ": Failed to find end of response byte. Failed to create response.");                
        }
        /// <summary>
        /// True only when the byte equals the END_OF_MESSAGE constant.
        /// </summary>
        public static bool IsEndOfResponse( byte responseByte )
        {
            const string method = "::IsEndOfResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            bool isEnd = false;

            if (responseByte == (byte)MoxaConstants.BYTE.END_OF_MESSAGE)
                isEnd = true;

            return isEnd;
        }

        #endregion


        #region Protected Methods

        protected void CreateMessageString()
        {
            const string method = "::CreateMessageString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            // Message becomes two upper-case hex digits per byte, so bytes 0x0A 0x05 give 0A05. It
            // walks DataLength bytes, so DataLength must not exceed the size of Data.
            Message = string.Empty;
            for (int i = 0; i < DataLength; i++)
                Message += Data[i].ToString("X02");
        }

        #endregion


        #region Overrides

        #region Initialization

        protected override void InitializeProperties()
        {
            const string method = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            base.InitializeProperties();

            // Marks the message as binary after the base defaults are applied.
            IsString = false;
        }
        protected override void UpdateProperties( byte[] dataBuffer, int startIndex, int dataLength )
        {
            const string method = "::UpdateProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            // The requested span must lie inside dataBuffer and hold at least one byte. The length
            // byte at startIndex + 1 is read next.
            if (dataBuffer.Length - startIndex < dataLength)
                throw new System.ArgumentException(className + method + ": invalid dataLength");
            if (dataLength < 1)
                throw new System.ArgumentException(className + method + ": dataLength too short: " + dataLength.ToString());

            // Extra trailing bytes are cut to the frame size given by the length byte, and a
            // shorter span throws. For example, length byte 7 with dataLength 12 trims to 9, while
            // dataLength 8 throws.
            int messageLength = dataBuffer[startIndex + 1] + 2;
            if (dataLength > messageLength)
                dataLength = messageLength;
            else if (dataLength != messageLength)
                throw new System.ArgumentException();
            base.UpdateProperties(dataBuffer, startIndex, dataLength);

            if (StartOfMessage != (byte)MoxaConstants.BYTE.START_OF_MESSAGE)
                throw new System.ArgumentException(className + method + ": StartOfMessage != MoxaConstants.START_OF_MESSAGE");

            // handle robust data encoding (in case MessageLength and actual message 
            // length are not the same)            
            messageLength = dataBuffer[startIndex + 1] + 2; // NOTE: MessageLength is calulated here instead of using the property MessageLength because otherwise the update would be out of sequence
            // After the base update, DataLength must equal the frame size from the length byte, or
            // a FormatException is raised.
            if( messageLength != DataLength )
                throw new System.FormatException(className + method + ": invalid DataLength: " + DataLength.ToString());

            // The cached end index is refreshed from the new DataLength before EndOfMessage reads
            // it. Without this step, the check would read the end position of the previous frame.
            this.indexOfEndOfMessage = DataLength - 1;
            if (EndOfMessage != (byte)MoxaConstants.BYTE.END_OF_MESSAGE)
                throw new System.ArgumentException(className + method + ": EndOfMessage != MoxaConstants.END_OF_MESSAGE");
        }

        #endregion
        #endregion
    }
}
