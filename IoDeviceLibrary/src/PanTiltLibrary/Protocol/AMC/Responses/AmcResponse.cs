using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Base class for all AMC response frames.
    /// </summary>
    [ComVisible(false)]
    public class AmcResponse : DeviceMessage
    {
        #region Class data

        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "AmcResponse";

        /// <summary>
        /// Static header length.
        /// </summary>
        private const int HEADER_LENGTH = 8;

        #region index of, relative to data portion of the serial port frame

        /// <summary>
        /// Index of control field.
        /// </summary>
        protected const int INDEX_OF_CONTROL = 0;

        /// <summary>
        /// Index of index register.
        /// </summary>
        protected const int INDEX_OF_INDEX = 1;

        /// <summary>
        /// Index of offset register.
        /// </summary>
        protected const int INDEX_OF_OFFSET = 2;

        /// <summary>
        /// Index of data word count.
        /// </summary>
        protected const int INDEX_OF_DATA_WORDS = 3;

        /// <summary>
        /// Index of data field.
        /// </summary>
        protected const int INDEX_OF_DATA_FIELD = 4;

        #endregion index of, relative to data portion of the serial port frame

        #region message length

        /// <summary>
        /// Message minimum length -- a simple response; no data words.
        /// </summary>
        public const int MESSAGE_LENGTH_MINIMUM = 4;

        #endregion message length

        #region Status indices

        /// <summary>
        /// A command was completed normally.
        /// </summary>
        public const byte STS_COMMAND_COMPLETE = 0x1;

        /// <summary>
        /// DSP is processing command from OS.
        /// </summary>
        public const byte STS_COMMAND_INCOMPLETE = 0x2;

        /// <summary>
        /// Command was not issued or NCO frame error(parity error, LRC error).
        /// </summary>
        public const byte STS_INVALID_COMMAND = 0x4;

        /// <summary>
        /// Privilege level cannot execute the issued command.
        /// </summary>
        public const byte STS_NO_ACCESS = 0x6;

        /// <summary>
        /// There was a frame error.
        /// </summary>
        public const byte STS_FRAME_ERROR = 0x8;

        #endregion Status indices

        #endregion Class data

        #region Class properties

        /// <summary>
        /// Reserved bits.
        /// </summary>
        /// 
        /// <remarks>
        /// Not used.  Use zero for now.
        /// </remarks>
        protected byte Reserved
        {
            // The getter masks with 0x02 but the setter keeps the two bits under 0xC0, so a value
            // written with the setter does not always read back the same.
            get { return (byte)((Data[0] >> 6) & 0x02); }
            // Each setter on Data[0] replaces the whole byte, so setting Reserved, SequenceNumber
            // or Command clears the other two fields.
            set { Data[0] = (byte)((value << 6) & 0xC0); }
        }
        /// <summary>
        /// Sequence number.
        /// </summary>
        /// 
        /// <remarks>
        /// A 4-bit rolling number sent with the request.
        /// This number gets sent back in the response to validate a response to a query.
        /// This is so you do not get confused with old response data.
        /// </remarks>
        protected byte SequenceNumber
        {
            // Bits 2 to 5 of byte 0. Byte 0x2D reads back sequence 0x0B.
            get { return (byte)((Data[0] >> 2) & 0x0F); }
            set { Data[0] = (byte)((value << 2) & 0x3C); }
        }
        /// <summary>
        /// Command.
        /// </summary>
        protected byte Command
        {
            get { return (byte)(Data[0] & 0x03); }
            // Keeps only the low two bits, so Command is always between 0 and 3.
            set { Data[0] = (byte)(value & 0x03); }
        }
        /// <summary>
        /// Status.
        /// </summary>
        public byte Status1
        {
            get { return this.Data[1]; }
            protected set { this.Data[1] = value; }
        }
        /// <summary>
        /// Status.
        /// </summary>
        public byte Status2
        {
            get { return this.Data[2]; }
            protected set { this.Data[2] = value; }
        }
        /// <summary>
        /// Number of data words.
        /// </summary>
        public byte DataWords
        {
            // Read from byte 3 of the data portion. ProcessResponse requires it to equal the
            // number of two-byte words after the four-byte header.
            get { return this.Data[INDEX_OF_DATA_WORDS]; }
            protected set { this.Data[INDEX_OF_DATA_WORDS] = value; }
        }

        /// <summary>
        /// Is the message valid?
        /// </summary>
        public bool IsInvalid { get; private set; }

        #endregion Class properties

        #region Construction, initialization, and disposal

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="message">
        /// Data buffer.
        /// </param>
        /// 
        /// <exception cref="ArgumentException">
        /// Buffer was null, or buffer length is less than minimum length.
        /// </exception>
        public AmcResponse(IDeviceMessage message)
            : base(message)
        {
            // The base class fills Data and DataLength, and may call InitializeProperties, before
            // any line of this body runs.
            var methodName = "::AmcResponse(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            if (Data == null)
            {
                // The exception's parameter name holds this text, so it shows up as the parameter
                // rather than as the message.
                throw new ArgumentNullException("Null data buffer.");
            }

            if (DataLength < MESSAGE_LENGTH_MINIMUM)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than minimum: " + DataLength.ToString());
            }

            // Cleared here because CreateMessage appends to Message instead of assigning it.
            Message = string.Empty;

            // Order matters: the hex dump is built before ProcessResponse, so it is still logged
            // if parsing throws.
            CreateMessage();
            ProcessResponse();
        }

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="data">
        /// Data buffer including SERIAL_PORT_ADDRESS at index 0, COMMAND_DATA_LENGTH at index 1,
        /// and COMMAND_DATA_RESPONSE_LENGTH at index 2, all relative to data buffer;  Message immediately follows.
        /// </param>
        /// <param name="startIndex">
        /// Index of first byte of message.
        /// </param>
        /// <param name="length">
        /// Data buffer length.
        /// </param>
        /// 
        /// <exception cref="ArgumentException">
        /// Buffer was null, or buffer length is less than minimum length.
        /// </exception>
        public AmcResponse(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            var methodName = "::AmcResponse(byte[], int, int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            if (Data == null)
            {
                throw new ArgumentNullException("Null data buffer.");
            }

            // Shorter buffers would make the status and word-count getters read past the header.
            if (DataLength < MESSAGE_LENGTH_MINIMUM)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than minimum: " + DataLength.ToString());
            }

            Message = string.Empty;

            CreateMessage();
            ProcessResponse();
        }

        /// <summary>
        /// A safety catch for derived implementations.
        /// </summary>
        protected AmcResponse()
            : base()
        {
            var methodName = "::AmcResponse()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        #endregion Construction, initialization, and disposal

        #region Service methods

        /// <summary>
        /// Formats the data into a message.
        /// </summary>
        /// 
        /// <remarks>
        /// For debugging purposes.
        /// </remarks>
        protected virtual void CreateMessage()
        {
            var methodName = "::CreateMessage";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            // Two uppercase hex digits per byte with no separators. Bytes 01 0A give "010A".
            for (int i = 0; i < DataLength; i++)
            {
                Message += Data[i].ToString("X02");
            }
        }

        /// <summary>
        /// Initializes class' properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            // Runs before the derived classes' own setup, so their defaults sit on top of a clean
            // base state.
            base.InitializeProperties();

            IsInvalid = false;
            IsString = false;
        }

        /// <summary>
        /// Process the response.
        /// </summary>
        virtual protected void ProcessResponse()
        {
            var methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            if (DataLength < MESSAGE_LENGTH_MINIMUM)
            {
                throw new ArgumentOutOfRangeException("Invalid response data length: " + DataLength.ToString());
            }

            // Integer division means an odd trailing byte is ignored. A length of 9 expects 2 data
            // words, the same as 8.
            if (DataWords != ((DataLength - MESSAGE_LENGTH_MINIMUM) / 2))
            {
                throw new ArgumentOutOfRangeException("Invalid response data words field: 0x" + DataWords.ToString("X02"));
            }

            IsInvalid = false;

            // Any status other than 0x01 marks the response invalid. The reason goes only to the
            // trace log, and parsing still continues.
            if (Status1 != STS_COMMAND_COMPLETE)
            {
                IsInvalid = true;

                string specifics = ": status1 error: ";
                switch (Status1)
                {
                    case STS_COMMAND_INCOMPLETE: specifics += "incomplete"; break;
                    case STS_FRAME_ERROR: specifics += "frame error"; break;
                    case STS_INVALID_COMMAND: specifics += "invalid command"; break;
                    case STS_NO_ACCESS: specifics += "no access"; break;
                    default: specifics += "unknown"; break;
                }

                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning, className + methodName + specifics);
            }

            // Commands 0 and 1 carry no data. A non-zero word count only raises a warning.
            if (Command < 2)
            {
                if (DataWords > 0)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLevel.Warning,
                        className + methodName + ": this message contains no data and DataWords > 0");
                }
            }
        }

        #endregion Service methods
    }
}
