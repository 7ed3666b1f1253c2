using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using PanTiltLibrary.Protocol.AMC.Responses;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    /// <summary>
    /// Class AmcCommand.
    /// </summary>
    internal class AmcCommand : DeviceCommand
    {
        private const string className = nameof(AmcCommand);

        /// <summary>
        /// Frame layout: control byte, index, offset, count of 16-bit data words, then the data
        /// field.
        /// </summary>
        public const int INDEX_OF_CONTROL = 0;
        public const int INDEX_OF_INDEX = 1;
        public const int INDEX_OF_OFFSET = 2;
        public const int INDEX_OF_DATA_WORDS = 3;
        public const int INDEX_OF_DATA_FIELD = 4;

        /// <summary>
        /// A header alone is four bytes; reads send only this header.
        /// </summary>
        public const int MESSAGE_LENGTH_MINIMUM = 4;

        public const byte CMD_READ = 0x01;
        public const byte CMD_WRITE = 0x02;

        /// <summary>
        /// The top 2 bits of the control byte.  Reserved for future use.
        /// </summary>
        protected byte Reserved
        {
            // The control byte packs reserved bits 7-6, sequence number bits 5-2 and command bits
            // 1-0.
            get { return (byte)((Data[INDEX_OF_CONTROL] & 0xC0) >> 6); }
            set { Data[INDEX_OF_CONTROL] = (byte)((value << 6) & 0xC0); }
        }

        /// <summary>
        /// The sequence number used to track responses from the device.
        /// </summary>
        protected byte SequenceNumber
        {
            get { return (byte)((Data[INDEX_OF_CONTROL] & 0x3C) >> 2); }
            // Each setter overwrites the whole control byte rather than merging bits, so the
            // header must be set in the order reserved, sequence, command, leaving only the last
            // field. With SetCommandHeader as written, only the command bits survive.
            set { Data[INDEX_OF_CONTROL] = (byte)((value << 2) & 0x3C); }
        }

        /// <summary>
        /// An integer representing the command to execute.
        /// </summary>
        /// <value>The command.</value>
        /// <example>CMD_READ or CMD_WRITE</example>
        protected byte Command
        {
            get { return (byte)(Data[INDEX_OF_CONTROL] & 0x03); }
            set { Data[INDEX_OF_CONTROL] = (byte)(value & 0x03); }
        }

        /// <summary>
        /// Gets or sets the index value of the command.
        /// </summary>
        /// <value>The index.</value>
        /// <example>AmcIndexes</example>
        public byte Index
        {
            get { return (Data[INDEX_OF_INDEX]); }
            protected set { Data[INDEX_OF_INDEX] = value; }
        }

        /// <summary>
        /// An index into Index to determine the byte(s) value to read or write.
        /// </summary>
        public byte Offset
        {
            get { return Data[INDEX_OF_OFFSET]; }
            protected set { Data[INDEX_OF_OFFSET] = value; }
        }

        /// <summary>
        /// Returns the length of the command in bytes.
        /// </summary>
        public byte DataWords
        {
            get { return Data[INDEX_OF_DATA_WORDS]; }
            protected set { Data[INDEX_OF_DATA_WORDS] = value; }
        }

        /// <summary>
        /// Create a command from a hex string of 2 or more bytes in size.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <example>AmcCommand command = AmcCommand(“1001”);</example>
        public AmcCommand(string text) : base(text, false)
        {
            string methodName = "::AmcCommand";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // Two hex characters are the shortest text accepted, one byte.
            if (text.Length < 2)
            {
                throw new ArgumentException("Invalid length: " + text);
            }
        }

        /// <summary>
        /// For messages that return sizeable chunks of data like reading firmware version, this method
        /// is used to process the response buffer.  For most messages, this implementation can be
        /// ignored.
        /// </summary>
        /// <param name="dataBuffer">Data buffer containing coming message bytes.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="dataLength"></param>
        /// <returns>Returns the number of bytes consumed for the response or an exception.</returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // note that dataBuffer[index] is the index byte sent by the device.  It is a response
            // to the command sent by the PC

            const int ONE_WORD = 2;
            // endIndex is inclusive: the last valid byte in the buffer.
            int endIndex = startIndex + dataLength - 1;

            // check for incomplete data read if there are not enough bytes
            // to check -- 4 bytes has no data and no checksum, so look
            // for more bytes

            // positional indexes are based on position from the start index and not zero based
            if ((startIndex + INDEX_OF_DATA_WORDS) > endIndex)
            {
                return 0;
            }

            // calculate the response length
            // 4 bytes plus number of data words times 2

            int responseMessageLength = dataBuffer[startIndex + 3] * ONE_WORD + 4;

            // positional indexes are based on position from the start index and not zero based
            int indexOfLastResponseByte = startIndex + responseMessageLength - 1;

            // if there are not enough bytes for the whole response, look
            // for more bytes

            if (indexOfLastResponseByte > endIndex)
            {
                return 0;
            }

            try
            {
                Response = new AmcResponse(dataBuffer, startIndex, responseMessageLength);
                // The command stops waiting only once a complete frame has been turned into a
                // response.
                WaitingForResponse = false;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName +
                                                                                              ": Failed to find end of response byte. Failed to create response.");
                throw ex;
            }

            // The caller advances its buffer by this count, so it must equal the bytes used by the
            // frame.
            return responseMessageLength;
        }

        /// <summary>
        /// Determines whether buffered array element is the end of the message by
        /// comparing the byte against the message's ResponseTerminator.
        /// </summary>
        /// <param name="responseByte">Byte to check against responseTerminator.</param>
        /// <returns><c>true</c> if the byte is the end of the message, <c>false</c> otherwise.</returns>
        public override bool IsEndOfResponseIndex(byte responseByte)
        {
            string methodName = "::IsEndOfResponseIndex";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            throw new NotImplementedException(className + methodName);
        }

        /// <summary>
        /// Create a command from its parts.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="index">The index.</param>
        /// <param name="offset">The address.</param>
        /// <param name="length">The length.</param>
        protected AmcCommand(byte command, byte index, byte offset, int length)
        {
            string methodName = "::AmcCommand";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // Read commands carry no data field, so their frame is only the header; writes add
            // length bytes.
            if (command < CMD_WRITE)
            {
                DataLength = 4;
            }
            else
            {
                DataLength = 4 + length;
            }

            Data = new byte[DataLength];

            // Data must be allocated before the header is written because every header property
            // writes into it.
            SetCommandHeader(command, index, offset, length);

            // set the message for read command types only because the data is already saved in 
            // the array (used for debugging purposes)

            if (Command < CMD_WRITE)
            {
                // Write commands build their message string in the derived class after the data
                // field is filled, so it reflects the final bytes.
                CreateMessageString();
            }
        }

        /// <summary>
        /// Creates the message string from the Data[] array.
        /// </summary>
        protected void CreateMessageString()
        {
            string methodName = "::CreateMessageString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            Message = String.Empty;

            for (int i = 0; i < DataLength; i++)
            {
                // Each byte becomes two uppercase hex digits, so 0x0A appends "0A".
                Message = Message + Data[i].ToString("X02");
            }
        }

        /// <summary>
        /// Sets the control byte value.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="index">The index.</param>
        /// <param name="offset">The address.</param>
        /// <param name="length">The length.</param>
        protected void SetCommandHeader(byte command, byte index, byte offset, int length)
        {
            string methodName = "::SetCommandHeader";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            Reserved = 0;
            SequenceNumber = 0;
            Command = command;
            Index = index;
            Offset = offset;
            // The length is given in bytes but sent as a count of 16-bit words; an odd length
            // rounds down, so 5 bytes send 2 words.
            DataWords = (byte)(length / 2);
        }


        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            base.InitializeProperties();

            IsString = false;
        }
    }
}
