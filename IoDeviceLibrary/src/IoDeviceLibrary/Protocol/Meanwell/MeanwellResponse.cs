/*
 * Turns a received device message into a text reply by copying its bytes into a new array and
 * building a readable Message beside them. The constructor must set Data and then
 * IndexOfCarriageReturn before the CarriageReturn property can check the terminator.
 * UpdateProperties can later rebuild Data and Message from a buffer slice, and it renders control
 * bytes differently from the constructor. QResponse derives from this class and parses fields only
 * after this constructor has accepted the reply.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    /// <summary>
    /// Base for replies. It copies the raw bytes and requires a carriage return at DataLength -
    /// TerminationLength.Length.
    /// </summary>
    class MeanwellResponse : DeviceMessage
    {
        #region Constructors

        /// <summary>
        /// The copy reads response.Data up to response.DataLength, so that array must hold at least
        /// DataLength bytes. For example, the bytes '(', '1', 0x0A and a carriage return add
        /// "(10A\r" to Message, with a literal backslash and r. With a termination length of 1, the
        /// last of those four bytes passes the terminator check.
        /// </summary>
        public MeanwellResponse(IDeviceMessage response)
        {
            const string
            METHOD = "::MeanwellResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            if (response.Data == null)
            {
                throw new ArgumentNullException("Invalid data");
            }
            // At least MINIMUM_DATA_LENGTH bytes are needed so that the terminator index is valid.
            if (response.DataLength < MINIMUM_DATA_LENGTH)
            {
                throw new ArgumentOutOfRangeException(
                    "Invalid data length: " + response.DataLength.ToString()
                    );
            }

            DataLength = response.DataLength;
            // This must be set before CarriageReturn is checked at the end of the constructor.
            IndexOfCarriageReturn = DataLength - (int)TerminationLength.Length;

            Data = new byte[DataLength];

            for (int i = 0; i < DataLength; i++)
            {
                byte 
                b = response.Data[i];
                Data[i] = b;

                // Message shows a carriage return as the two characters "\r"; WResponse and
                // QResponse search for that text.
                if (b == CARRIAGE_RETURN)
                {
                    Message += "\\r";
                }
                else if (b < FIRST_ASCII)
                {
                    Message += b.ToString("X02");
                }
                else
                {
                    Message += ((char)b).ToString();
                }
            }

            // With a termination length of 1 and five bytes, the byte at index 4 is checked, and
            // any other final byte rejects the whole reply.
            if (CarriageReturn != CARRIAGE_RETURN)
            {
                throw new ArgumentException(
                    "No Carriage Return"
                    );
            }
        }

        #endregion // Constructors

        #region Override Methods

        protected
        override
        void
        InitializeProperties()
        {
            // The base defaults run first, and then IsString is forced on so that replies are
            // rendered as text.
            base.InitializeProperties();

            IsString = true;
        }

        /// <summary>
        /// Unlike the constructor, this gives no special case to a carriage return. Any byte below
        /// FIRST_ASCII becomes two hex digits.
        /// </summary>
        protected
        override
        void
        UpdateProperties(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string
            METHOD = "::UpdateProperties(byte[], int, int)";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            if (dataBuffer == null)
            {
                throw new ArgumentNullException(
                    className + METHOD +
                    ": Invalid dataBuffer"
                    );
            }
            if (dataLength <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    className + METHOD +
                    ": Invalid data length: " + dataLength.ToString()
                    );
            }

            // Resetting the properties sets IsString again, so the hex-only branch below is
            // reached only if an override of InitializeProperties leaves it false.
            InitializeProperties();

            DataLength = dataLength;

            Data = new byte[DataLength];
            Message = string.Empty;

            // startIndex advances with each copied byte, so dataBuffer must hold dataLength bytes
            // from startIndex on. A space (0x20) stays a character, while 0x1F becomes "1F" and a
            // carriage return becomes "0D".
            for (int i = 0; i < DataLength;)
            {
                Data[i] = dataBuffer[startIndex++];

                if (IsString)
                {
                    if (Data[i] > FIRST_ASCII - 1)
                    {
                        Message += ((char)Data[i]).ToString();
                    }
                    else
                    {
                        Message += Data[i].ToString("X02");
                    }
                }
                else
                {
                    Message += Data[i].ToString("X02");
                }

                i++;
            }
        }

        #endregion // Override Methods

        #region Fields

        protected static string
        TERMINATION_SEQUENCE = MeanwellConstants.TERMINATION_SEQUENCE;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// This reads and writes Data at IndexOfCarriageReturn, so both must be set before use. A
        /// written char is cut to one byte.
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

        #endregion // Properties

        #region Constants

        protected const char
        CARRIAGE_RETURN = '\r';
        protected const char
        LINE_FEED = '\n';

        /// <summary>
        /// Holds DataLength minus the termination length and is set only in the constructor. For
        /// seven bytes and a length of 1, it is 6.
        /// </summary>
        int IndexOfCarriageReturn;

        const string
        INVALID_RESPONSE = "Invalid";
        const string
        INITIAL_RESPONSE = "SL";

        const string
        className = "MeanwellResponse";

        protected const int
        MINIMUM_DATA_LENGTH = 2;
        protected const byte
        FIRST_ASCII = 0x20;

        #endregion // Constants
    }
}
