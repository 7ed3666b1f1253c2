using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Responses
{
    /// <summary>
    /// Used to define a response from the encoder.
    /// </summary>
    [ComVisible(false)]
    public class BarixResponse : DeviceMessage
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "BarixResponse";
        
        #endregion

        #region Protected fields

        /// <summary>
        /// Smallest accepted raw response length. Shorter buffers are rejected by the buffer
        /// constructor.
        /// </summary>
        protected const int MINIMUM_DATA_LENGTH = 0x03;

        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the BarixResponse class, using the specified response.
        /// </summary>
        /// <param name="response"></param>
        public BarixResponse(BarixResponse response)
        {
            const string MethodName = "::BarixResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // Copies the fields instead of chaining to a base constructor. The Data array is
            // shared with the source, not cloned.
            DataLength = response.DataLength;
            Data = response.Data;
            Message = response.Message;
            IsString = response.IsString;
        }
        
        /// <summary>
        /// Initializes a new instance of the BarixResponse class, using the specified response.
        /// </summary>
        /// <param name="response"></param>
        public BarixResponse(DeviceMessage response) : base(response)
        {
            const string MethodName = "::BarixResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );
        }

        /// <summary>
        /// Initializes a new instance of the BarixResponse class, using the specified data buffer,
        /// start index, and data length.
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="dataLength"></param>
        public BarixResponse(byte[] dataBuffer, int startIndex, int dataLength) : base(
            dataBuffer,
            startIndex,
            dataLength )
        {
            const string MethodName = "::BarixResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // This check runs after the base constructor has already parsed the buffer.
            if( dataLength < MINIMUM_DATA_LENGTH )
            {
                throw new ArgumentOutOfRangeException( "Invalid data length: " + dataLength.ToString() );
            }

            // The markers are only traced here. Setting the command flags is left to
            // BarixCommand.CreateResponse, which compares the whole message.
            if( Message == null )
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)EventType.Protocol,
                    className + MethodName + ": Response Message is null." );
            }
            else if( Message.Contains( "OK" ) )
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Information,
                    (int)EventType.ProtocolInformation,
                    className + MethodName + ": OK response received." );
            }
            else if( Message.Contains( "ACK" ) )
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Information,
                    (int)EventType.ProtocolInformation,
                    className + MethodName + ": ACK response received." );
            }
            else if( Message.Contains( "ERROR" ) )
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)EventType.Protocol,
                    className + MethodName + ": ERROR response received." );
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Performs a default initialization of the BarixResponse class.
        /// </summary>
        protected BarixResponse()
        {
            const string MethodName = "::BarixResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );
        }

        protected object DeserializeResponse(Type type)
        {
            const string MethodName = "::DeserializeResponseBarixResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            var ser = new XmlSerializer( type );

            // Message must hold the XML text for the requested type; Deserialize throws
            // InvalidOperationException on a mismatch.
            using( StringReader reader = new StringReader( Message ) )
            {
                return ser.Deserialize( reader );
            }
        }

        #endregion
    }
}
