/*
 * Wraps the reply to the identify command 0xFE. Built from a received SamResponse, it gathers the
 * data bytes that are not control values into a version string. Built from numbers, it synthesizes
 * such a reply: an ASCII prefix, then a version made of two digits and a letter. The SamResponse
 * constructor then adds ACK or NAK, the LRC and escaping.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Responses

	[ComVisible(false)]
	public class GetIdRequestResponse : SamResponse
	{
		#region Constants

		private const string className = "GetIdRequestResponse";

		#endregion // Constants

		#region Properties
		public string DeviceVersion {
			get; private set;
		}

		#endregion // Properties

		#region Construction

		/// <summary>
		/// The base throws ArgumentException unless the reply's command byte is 0xFE, and takes
		/// over the reply's already unescaped data buffer.
		/// </summary>
		internal GetIdRequestResponse(SamResponse response)
			: base(GetIdRequest.GET_ID_REQUEST, response)
		{
			string MethodName = "::GetIdRequestResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			System.Text.StringBuilder StrBuilder = new System.Text.StringBuilder();
			// Scans from the first data byte, index 3, up to the LRC, skipping STX, ETX, ACK, NAK,
			// ESC and zero. This drops the closing zero of a synthesized reply.
			for (int i = INDEX_OF_COMMAND_DATA; i < IndexOfLrc; i++) {
				if ( ! SamConstants.IsControlCharacter(Data[i])) {
					StrBuilder.Append( (char) Data[i]);
				}
			}
			// A reply with no printable data bytes reports "UNKNOWN".
			if (StrBuilder.Length > 0) {
				DeviceVersion = StrBuilder.ToString();
			} else {
				DeviceVersion = "UNKNOWN";
			}

			Debugging.TRACE_EVENT(TraceEventType.Information, EventID.DEVICE_EVENT,
				className+DeviceVersion
				+": RCVD-TELVOTEC-VERSION -  "+DeviceVersion);
		}
		#endregion // Construction
		#region Methods

		public GetIdRequestResponse(
			int  major			= 0x01,
			int  minor			= 0x03,
			char buildLetter	= (char) 0x62,
			bool notAcknowledge = false
		)
			:base (
				GetIdRequest.GET_ID_REQUEST
			,	getResponseData(
					major
				,	minor
				,	buildLetter
				)
			,	notAcknowledge
			)
		{
			string MethodName = "::GetIdRequestResponse";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}
		
		private static byte[] getResponseData(
			int  major,
			int  minor,
			char buildLetter
		)
		{
			// The 17 bytes are ten letters, a comma, 'V', a digit, '.', a digit, the build letter
			// and a closing zero.
			byte[] responseData = new byte[ 17 ];
			int rIx = 0;
			responseData[ rIx++ ] = (byte) 'X';
			responseData[ rIx++ ] = (byte) 'Y';
			responseData[ rIx++ ] = (byte) 'Z';
			responseData[ rIx++ ] = (byte) 'V';
			responseData[ rIx++ ] = (byte) 'E';
			responseData[ rIx++ ] = (byte) 'N';
			responseData[ rIx++ ] = (byte) 'D';
			responseData[ rIx++ ] = (byte) 'S';
			responseData[ rIx++ ] = (byte) 'A';
			responseData[ rIx++ ] = (byte) 'M';
			responseData[ rIx++ ] = (byte) ',';
			responseData[ rIx++ ] = (byte) 'V';
			// Adding the number to '0' yields a digit only for 0 to 9; the defaults 1, 3 and 0x62
			// give the tail "V1.3b".
			responseData[ rIx++ ] = (byte) (major + '0');
			responseData[ rIx++ ] = (byte) '.';
			responseData[ rIx++ ] = (byte) (minor + '0');
			responseData[ rIx++ ] = (byte) buildLetter;
			responseData[ rIx++ ] = (byte) 0;

			return responseData;
		}

		#endregion // Methods
	} // classGetIdRequestResponse

	#endregion // Responses
} // namespace AudioAmplifierLibrary.Protocol.Sam
