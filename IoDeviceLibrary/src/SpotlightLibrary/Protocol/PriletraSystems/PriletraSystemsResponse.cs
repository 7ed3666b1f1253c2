/*
 * Builds a laser reply message from a received device message. The constructor copies the bytes
 * into Data and builds a printable Message with control bytes escaped. It then either flags the
 * reply as an error or invalid command, or checks its framing and throws if that is bad.
 * UpdateProperties rebuilds Data and Message from a slice of a buffer, after InitializeProperties
 * has reset IsString and CommandWasInvalid.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.PriletraSystems
{
	/// <summary>
	/// Laser response protocol class.
	/// NOTE: this is NOT a COM usable interface.
	/// </summary>
	[ComVisible( false )]
	public class PriletraSystemsResponse : DeviceMessage
	{
		// Fields...
		private const string className = "PriletraSystemsResponse";

		/// <summary>
		/// Besides being matched as a prefix below, its length (15) is one of the reply lengths
		/// accepted without a trailing carriage return.
		/// </summary>
		private const string INVALID_RESPONSE = "Invalid command";
		private const string UNKNOWN_RESPONSE = "\\n\\n\\r";
		private const string UNKNOWN_RESPONSE_SHORT = "\n\n\r";
		private const string UNKNOWN_RESPONSE_SHORTER = "\n\r";
		private const string UNKNOWN_RESPONSE2 = " 0";
		private const string ERROR_RESPONSE = "Err";

		// Properties...
		public bool CommandWasInvalid { get; private set; }

		// Constructors...
		/// <summary>
		/// Initializes a new instance of the PriletraSystemsResponse class
		/// </summary>
		public PriletraSystemsResponse( IDeviceMessage response )
			: base()
		{
			string methodName = "::PriletraSystemsResponse";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			// A missing message or buffer throws, but an empty reply is only logged and leaves the
			// object as base() built it.
			if ( response == null ||
				response.Data == null )
				throw new ArgumentNullException( className + methodName + ": Invalid data" );
			if ( response.DataLength <= 0 )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TRACE_ERROR, className + methodName + ": Invalid data length: " + response.DataLength.ToString() );
				return;
			}
			// Replies of 4, 5 or 15 bytes pass whatever their last byte is. Any other length must
			// end in a carriage return, or the constructor returns with nothing copied.
			if ( response.DataLength != 4
				&& response.DataLength != 5
				&& response.DataLength != INVALID_RESPONSE.Length )
			{
				if ( response.Data[ response.DataLength - 1 ] != ( byte )'\r' )
				{
					Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TRACE_ERROR, className + methodName + ": Invalid data length: " + response.DataLength.ToString() );
					return;
				}
			}

			DataLength = response.DataLength;
			Data = new byte[ DataLength ];
			// Response strings ...
			string response_string = string.Empty;
			// response_string keeps the raw characters for the prefix test, while Message gets the
			// escaped form.
			for ( int index = 0; index < DataLength; index++ )
			{
				Data[ index ] = response.Data[ index ];
				// Done for Error detection ...
				response_string += ( ( char )response.Data[ index ] ).ToString();

				// Bytes above 31 are appended as characters. CR and LF become the two-character
				// escapes \r and \n, and any other control byte becomes \. so 'A' followed by CR
				// gives A\r.
				if ( Data[ index ] > 31 )
					Message = Message + ( ( char )Data[ index ] ).ToString();
				else
				{
					switch ( Data[ index ] )
					{
						case ( byte )'\r':
							Message = Message + "\\r";
							break;
						case ( byte )'\n':
							Message = Message + "\\n";
							break;
						default:
							Message = Message + "\\.";
							break;
					}
				}
			}
			// Only a reply starting with the error prefix or the invalid command text is flagged;
			// such a reply skips the framing checks that follow.
			if ( response_string.StartsWith( ERROR_RESPONSE ) || response_string.StartsWith( INVALID_RESPONSE ) )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TRACE_ERROR, className + methodName + ": Error response: " + Message );
				CommandWasInvalid = true;
			}
			else
			{
				// Non-error replies need a space or colon as the second byte and a carriage return
				// as the last byte. A 4- or 5-byte reply that skipped the carriage-return test
				// above is rejected here.
				if ( Data[ 1 ] != ( byte )' ' && Data[ 1 ] != ( byte )':' )
					throw new ArgumentException( className + methodName + ": No space character" );
				if ( Data[ DataLength - 1 ] != ( byte )'\r' )
					throw new ArgumentException( className + methodName + ": No carriage return" );
			}
		}

		/// <summary>
		/// Initializes laser response protocol class properties
		/// </summary>
		protected override void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			base.InitializeProperties();

			// Text mode makes UpdateProperties render bytes as escaped characters instead of hex.
			IsString = true;
			CommandWasInvalid = false;
		}

		/// <summary>
		/// Updates laser response protocol class properties
		/// </summary>
		/// <param name="dataBuffer">buffer containing a response message</param>
		/// <param name="startIndex">start index to copy the response message</param>
		/// <param name="dataLength">number of bytes to copy</param>
		protected override void UpdateProperties( Byte[] dataBuffer, int startIndex, int dataLength )
		{
			string methodName = "::UpdateProperties(byte[], int, int)";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );
			if ( dataBuffer == null )
				throw new ArgumentNullException( className + methodName + ": Invalid dataBuffer" );
			if ( dataLength <= 0 )
				throw new ArgumentOutOfRangeException( className + methodName + ": Invalid data length: " + dataLength.ToString() );

			// Resets state first, so CommandWasInvalid from an earlier reply does not carry over.
			// This path does not repeat the constructor's error-prefix or framing checks.
			InitializeProperties();

			DataLength = dataLength;
			Data = new byte[ DataLength ];
			Message = string.Empty;
			for ( int index = 0; index < DataLength; index++ )
			{
				// The bound is checked per byte, so a buffer that is too short throws after Data
				// is already partly filled.
				if ( startIndex >= dataBuffer.Length )
					throw new IndexOutOfRangeException( className + methodName + ": startIndex >= dataBuffer.Length" );

				Data[ index ] = dataBuffer[ startIndex++ ];
				// Text mode escapes bytes as the constructor does. Otherwise each byte is appended
				// as two uppercase hex digits, so 0x0D gives 0D.
				if ( IsString )
				{
					if ( Data[ index ] > 31 )
						Message = Message + ( ( char )Data[ index ] ).ToString();
					else
					{
						switch ( Data[ index ] )
						{
							case ( byte )'\r':
								Message = Message + "\\r";
								break;
							case ( byte )'\n':
								Message = Message + "\\n";
								break;
							default:
								Message = Message + "\\.";
								break;
						}
					}
				}
				else
					Message = Message + Data[ index ].ToString( "X02" );
			}
		}
	}
}
