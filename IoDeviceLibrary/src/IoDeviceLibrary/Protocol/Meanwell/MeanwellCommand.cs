/*
 * Builds serial commands for a power device as byte arrays ending in a carriage return, and
 * recognizes the end of a reply. A command comes either from a string, which createCommand copies
 * byte by byte and terminates, or from a byte buffer that must already end in a carriage return.
 * IndexOfCarriageReturn locates the terminator inside Data and backs the CarriageReturn property.
 * CreateResponse defers to the base class and wraps any reply in a MeanwellResponse; VCommand and
 * WCommand replace it with their own reply scanning.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    class MeanwellCommand : DeviceCommand
    {
        #region DeviceCommand Implementation

        #region Properties

        /// <summary>
        /// Command reads and writes the first byte of Data as a char, so Data must already hold at
        /// least one byte.
        /// </summary>
        public char Command
        {
            get
            {
                return (char)Data[0];
            }
            set
            {
                Data[0] = (byte)value;
            }
        }

        #endregion // Properties

        #endregion //DeviceCommand Implementation

        #region Constructors

        /// <summary>
        /// Builds a command from text; a carriage return inside data is copied as an ordinary byte
        /// and the terminating one is still appended.
        /// </summary>
        public MeanwellCommand(string data)
        {
            const string
            METHOD = "::MeanwellCommand";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            createCommand(data);
        }
        /// <summary>
        /// Same as the single-argument constructor except that IsUserCommand is set first.
        /// </summary>
        public MeanwellCommand(string text, bool isCustom)
        {
            const string
            METHOD = "::MeanwellCommand";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            IsUserCommand = true;

            createCommand(text);
        }
        #endregion // Constructors

        /// <summary>
        /// Wraps raw bytes that must already end with the terminator, as WCommand's binary payloads
        /// do.
        /// </summary>
        public MeanwellCommand(byte[] dataBuffer,
            int startIndex,
            int dataLength
            ) :
            base(dataBuffer, startIndex, dataLength)
        {
            const string
            METHOD = "::MeanwellCommand(byte[], int, int)";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            // A command built from bytes is immediately marked as awaiting its reply.
            WaitingForResponse = true;

            // The terminator must sit TerminationLength.Length bytes before the end; e.g. with
            // DataLength 10 and a termination length of 1 this index is 9.
            IndexOfCarriageReturn = DataLength - (int)TerminationLength.Length;

            // Rejects a buffer not ending in a carriage return with ArgumentException.
            if (CarriageReturn != CARRIAGE_RETURN)
            {
                throw new ArgumentException(
                    "No Carriage Return"
                    );
            }
        }

        #region Override Methods

        /// <summary>
        /// Delegates scanning to the base class and, when it reports a positive index, rewraps the
        /// base Response as a MeanwellResponse; 0 means no complete reply yet and leaves Response
        /// untouched.
        /// </summary>
        public
        override
        int
        CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string
            METHOD = "::CreateResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            int
            index = 0;

            try
            {
                index = base.CreateResponse(dataBuffer, startIndex, dataLength);
                if (index > 0)
                    Response = new MeanwellResponse(Response);
            }
            catch (Exception ex)
            {
                // On any failure the command is put back into the waiting state so a later call
                // can scan again, and the exception is rethrown.
                WaitingForResponse = true;
                throw ex;
            }

            return index;
        }

        /// <summary>
        /// A reply ends at the first carriage return byte; line feeds do not end it.
        /// </summary>
        public
        override
        bool
        IsEndOfResponseIndex(
        byte responseByte
        )
        {
            const string
            METHOD = "::IsEndOfResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            if (responseByte == CARRIAGE_RETURN)
                return true;

            return false;
        }

        #endregion // Override Methods

        #region Constructors

        /// <summary>
        /// Parameterless form for subclasses; it builds no Data, so Command and CarriageReturn
        /// cannot be used until Data is set.
        /// </summary>
        protected MeanwellCommand() :
            base()
        {
            const string
            METHOD = "::MeanwellCommand";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Calls the base first, then marks the command as text so Message shows printable
        /// characters instead of hex.
        /// </summary>
        protected override
        void
        InitializeProperties()
        {
            const string
            METHOD = "::InitializeProperties";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            base.InitializeProperties();

            IsString = true;
        }

        /// <summary>
        /// Fills Data with one byte per character of data followed by the carriage return, building
        /// Message alongside.
        /// </summary>
        void createCommand(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("Invalid data");
            }
            // Empty text is rejected, so every command has at least the first byte that Command
            // reads.
            if (data.Length < 1)
            {
                throw new ArgumentOutOfRangeException(
                    "Invalid data length: " + data.Length.ToString()
                    );
            }

            // The terminator lands at index data.Length, directly after the text; for "V" Data[1]
            // becomes the carriage return.
            DataLength = data.Length + (int)TerminationLength.Length;
            IndexOfCarriageReturn = DataLength - (int)TerminationLength.Length;

            Data = new byte[DataLength];

            for (int i = 0; i < data.Length; i++)
            {
                Data[i] = (byte)data[i];

                // Message shows a carriage return as a backslash and r, other bytes below 0x20 as
                // two hex digits (0x07 gives "07"), and all remaining bytes as their characters.
                if (Data[i] == CARRIAGE_RETURN)
                {
                    Message += "\\r";
                }
                else if (Data[i] < FIRST_ASCII)
                {
                    Message += Data[i].ToString("X02");
                }
                else
                {
                    Message += ((char)Data[i]).ToString();
                }
            }

            //
            // Add the termination sequence:
            //
            CarriageReturn = CARRIAGE_RETURN;
            // The appended terminator is rendered the same way, so Message ends with a backslash
            // and r.
            Message += "\\r";
        }

        #endregion // Methods

        #region Fields

        /// <summary>
        /// Position of the carriage return within Data; it must be set before CarriageReturn is
        /// read or written.
        /// </summary>
        protected int
        IndexOfCarriageReturn;

        protected static string
        TERMINATION_SEQUENCE = MeanwellConstants.TERMINATION_SEQUENCE;

        #endregion // Fields

        #region Constants

        protected const char
        CARRIAGE_RETURN = '\r';
        protected const char
        LINE_FEED = '\n';

        const string
        className = "MeanwellCommand";

        /// <summary>
        /// CarriageReturn reads or writes the byte at IndexOfCarriageReturn, so that index must be
        /// set and within Data first.
        /// </summary>
        protected char CarriageReturn
        {
            get
            {
                return (char)Data[IndexOfCarriageReturn];
            }
            set
            {
                Data[IndexOfCarriageReturn] = (byte)value;
            }
        }

        protected const int
        MINIMUM_DATA_LENGTH = 2;
        /// <summary>
        /// Bytes below FIRST_ASCII are treated as control bytes and shown in hex in Message.
        /// </summary>
        protected const byte
        FIRST_ASCII = 0x20;

        #endregion // Constants
    }
}
