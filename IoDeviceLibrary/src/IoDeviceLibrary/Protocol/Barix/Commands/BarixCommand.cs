using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;

using IoDeviceLibrary.Protocol.Barix.Responses;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    /// <summary>
    /// Encapsulates everything related to "sending a message" to/from the encoder.
    /// </summary>
    [ComVisible(false)]
    public class BarixCommand : DeviceCommand
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "BarixCommand";

        /// <summary>
        /// Minimum data length for a Barix OSD command/response.
        /// </summary>
        public const int MINIMUM_DATA_LENGTH = 0x03;

        /// <summary>
        /// Barix carriage return character in the data field.
        /// </summary>
        protected const char CARRIAGE_RETURN = '\r';

        /// <summary>
        /// Barix linefeed character.
        /// </summary>
        protected const char LINE_FEED = '\n';

        /// <summary>
        /// Termination sequence used for commands/responses with the Barix Barionet.
        /// </summary>
        protected static string TERMINATION_SEQUENCE = CARRIAGE_RETURN.ToString() + LINE_FEED.ToString();
        

        /// <summary>
        /// Represents the index number of the carriage return.
        /// </summary>
        private int indexOfCarriageReturn;

        #endregion

        #region Protected properties

        /// <summary>
        /// Always 0 after DataLength is set, so MessageType is the first data byte.
        /// </summary>
        protected int IndexOfMessageType
        {
            get;
            set;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Represents a message type.
        /// </summary>
        public char MessageType
        {
            get
            {
                return (char)Data[IndexOfMessageType];
            }
            set
            {
                Data[IndexOfMessageType] = (byte)value;
            }
        }

        /// <summary>
        /// Error returned by the Barix Barionet.
        /// </summary>
        public bool Error
        {
            get;
            protected set;
        }

        /// <summary>
        /// Acknowledged returned by the Barix Barionet.
        /// </summary>
        public bool Acknowledge
        {
            get;
            protected set;
        }

        #endregion
        
        #region Public overrides

        public override int DataLength
        {
            get
            {
                return base.DataLength;
            }
            protected set
            {
                // DataLength must be set before Data is assigned and before CarriageReturn is
                // used, because that property indexes the last byte.
                base.DataLength = value;

                IndexOfMessageType = 0;
                // The carriage return always occupies the last byte of the data.
                indexOfCarriageReturn = base.DataLength - 1;
            }
        }

        #endregion

        #region Protected properties

        protected char CarriageReturn
        {
            get
            {
                return (char)Data[indexOfCarriageReturn];
            }
            set
            {
                Data[indexOfCarriageReturn] = (byte)value;
            }
        }

        #endregion

        #region Public overrides

        /// <summary>
        /// Hides the base property; a response that is not a BarixResponse reads back as null.
        /// </summary>
        public new BarixResponse Response
        {
            get
            {
                return base.Response as BarixResponse;
            }
            protected set
            {
                base.Response = value;
            }
        }

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the BarixCommand class, using the specified data.
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="ArgumentNullException">if data is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">if data.Length is not valid</exception>
        public BarixCommand(string data)
        {
            const string MethodName = "::BarixCommand";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            Error = false;
            Acknowledge = false;

            createCommand( data );
        }

        /// <summary>
        /// Initializes a new instance of the BarixCommand class, using the specified data buffer,
        /// start index, and data length.
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="dataLength"></param>
        /// <exception cref="ArgumentOutOfRangeException">if dataBuffer.Length is not valid</exception>
        public BarixCommand(byte[] dataBuffer, int startIndex, int dataLength) : base( dataBuffer, startIndex, dataLength )
        {
            const string MethodName = "::BarixCommand";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );
        }

        /// <summary>
        /// Initializes a new instance of the BarixCommand class, using the specified message.
        /// </summary>
        /// <param name="message">Message from which to build this command.</param>
        public BarixCommand(IDeviceMessage message) : base( message )
        {
            const string MethodName = "::BarixCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            var barixCommand = message as BarixCommand;

            if( barixCommand == null )
            {
                Error = false;
                Acknowledge = false;

                return;
            }

            Error = barixCommand.Error;
            Acknowledge = barixCommand.Acknowledge;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Extracts a complete response from the data buffer.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string MethodName = "::CreateResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            Error = false;
            Acknowledge = false;

            // dataBuffer is treated as a ring buffer: index wraps to 0 at the end while count
            // limits how many bytes are read.
            var index = startIndex;
            var count = 0;
            var message = string.Empty;

            while( count < dataLength )
            {
                message += ((char)dataBuffer[index]).ToString();

                if( IsEndOfResponseIndex( dataBuffer[index] ) )
                {
                    count++;
                    index++;
                    if( !( index < dataBuffer.Length ) )
                    {
                        index = 0;
                    }

                    // The response is built from startIndex without wrapping, so a reply that
                    // wraps past the end of the buffer throws inside the response constructor. Its
                    // Message excludes the carriage return.
                    Response = new BarixResponse( dataBuffer, startIndex, count );

                    // An ACK keeps the command waiting for its final reply, while ERROR ends it.
                    if( Response.Message == "ACK" )
                    {
                        Error = false;
                        Acknowledge = true;
                        WaitingForResponse = true;
                    }
                    else if( Response.Message == "ERROR" )
                    {
                        Acknowledge = false;
                        Error = true;
                        WaitingForResponse = false;
                    }
                    else if( Response.Message.Length < 20
                        && ( Response.Message.Contains( "SEC" ) || Response.Message.Contains( "BYTE" ) ) )
                    {
                        WaitingForResponse = true;
                    }
                    else
                    {
                        WaitingForResponse = false;
                    }

                    // skip the termination sequence
                    while( dataBuffer[index] <= 31 && count < dataLength )
                    {
                        count++;
                        index++;
                        if( !( index < dataBuffer.Length ) )
                        {
                            index = 0;
                        }
                    }

                    return count;
                }

                count++;
                index++;
                if( !( index < dataBuffer.Length ) )
                {
                    index = 0;
                }
            }

            Debugging.TRACE_EVENT(
                TraceEventType.Information,
                (int)EventType.ProtocolInformation,
                className + MethodName + ": Incomplete response received: " + message );

            // data buffer does not contain a complete response
            return 0;
        }

        /// <summary>
        /// Returns a value indicating whether the byte at the specified index in the data
        /// buffer is the last byte of a typical Barix response.
        /// </summary>
        /// <param name="responseByte"></param>
        /// <returns></returns>
        public override Boolean IsEndOfResponseIndex(byte responseByte)
        {
            const string MethodName = "::IsEndOfResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            if( responseByte == CARRIAGE_RETURN )
            {
                return true;
            }

            return false;
        }
        
        #endregion
        
        #region Protected methods

        /// <summary>
        /// Performs a default initialization of the BarixCommand class.
        /// </summary>
        protected BarixCommand()
        {
            const string MethodName = "::BarixCommand()";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            Error = false;
            Acknowledge = false;
        }

        #endregion

        #region Private methods

        private void createCommand(string data)
        {
            const string MethodName = "::createCommand";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            if( data == null )
            {
                throw new ArgumentNullException( "Invalid data" );
            }

            if( data.Length < MINIMUM_DATA_LENGTH )
            {
                throw new ArgumentOutOfRangeException( "Invalid data length: " + data.Length.ToString() );
            }

            // One extra byte is reserved for the carriage return appended after the text; this
            // also places indexOfCarriageReturn at that byte.
            DataLength = data.Length + 1;
            Data = new byte[DataLength];

            for( var index = 0; index < data.Length; index++ )
            {
                Data[index] = (byte)data[index];
            }

            CarriageReturn = CARRIAGE_RETURN;
            // Message holds the text without the carriage return.
            Message = data;
        }

        #endregion
    }
}
