using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Responses
{
    /// <summary>
    /// Used to define a response from a barionet device.
    /// </summary>
    [ComVisible(false)]
    public class BarionetResponse : BarixResponse
    {
        #region Private fields

        /// <summary>
        /// The name of this class.
        /// </summary>
        private const string className = "BarionetResponse";
        
        #endregion

        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the BarionetResponse class, using the specified response.
        /// </summary>
        /// <param name="response"></param>
        public BarionetResponse(BarixResponse response) : base(response)
        {
            const string MethodName = "::BarionetResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

            // The base constructor already copied these fields, so this copy repeats that work.
            DataLength = response.DataLength;
            Data = response.Data;
            Message = response.Message;
            IsString = response.IsString;
        }
        
        /// <summary>
        /// Initializes a new instance of the BarionetResponse class, using the specified response.
        /// </summary>
        /// <param name="response"></param>
        public BarionetResponse(DeviceMessage response) : base(response)
        {
            const string MethodName = "::BarionetResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );
        }

        /// <summary>
        /// Initializes a new instance of the BarionetResponse class, using the specified data buffer,
        /// start index, and data length.
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="dataLength"></param>
        public BarionetResponse(byte[] dataBuffer, int startIndex, int dataLength) : base(
            dataBuffer,
            startIndex,
            dataLength )
        {
            const string MethodName = "::BarionetResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );

			// This runs after the BarixResponse base constructor has already read the buffer and
			// enforced the three-byte minimum.
			if( dataBuffer == null )
			{
				throw new ArgumentNullException( className + MethodName + ": Invalid dataBuffer" );
			}

			if( dataLength <= 0 )
			{
				throw new ArgumentOutOfRangeException( className + MethodName + ": Invalid data length: " + dataLength.ToString() );
			}

            // The properties are reset before the buffer is parsed again, so IsString reflects the
            // state set by InitializeProperties.
            InitializeProperties();

            DataLength = dataLength;
            Data = new byte[DataLength];
            Message = string.Empty;

			for( var index = 0; index < DataLength; index++ )
			{
				// startIndex does not wrap, so a range that passes the end of the buffer throws
				// instead of wrapping the way CreateResponse does.
				Data[index] = dataBuffer[startIndex++];

                if( IsString )
                {
                    // In string mode, control characters are dropped, and a carriage return ends
                    // parsing early. Data still keeps its full length, with any remaining bytes
                    // left zero.
                    if( Data[index] > 31 )
                    {
                        Message += (char)Data[index];
                    }
                    else if( Data[index] == 13 )
                    {
                        return;
                    }
                }
                else
                {
                    // In binary mode, each byte is appended as two hex digits, so 0x0A becomes
                    // "0A".
                    Message += Data[index].ToString( "X02" );
                }
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Performs a default initialization of the BarionetResponse class.
        /// </summary>
        protected BarionetResponse()
        {
            const string MethodName = "::BarionetResponse";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int)EventType.ProtocolDetail, className + MethodName );
        }

        #endregion
    }
}
