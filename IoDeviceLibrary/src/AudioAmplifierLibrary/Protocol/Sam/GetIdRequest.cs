using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	[ComVisible(false)]
	public class GetIdRequest : SamCommand
	{
		#region Constants

		private const string className = "GetIdRequest";

		// ****************************************
		// SAM interface constants not identified as being related to a specific command
		// ****************************************

		public const byte GET_ID_REQUEST = 0xFE;

		#endregion // Constants

		#region Construction

		/// <summary>
		/// The request carries no data, so the escaped frame is the five bytes STX, 0xFE, LRC 0xFE,
		/// ETX.
		/// </summary>
		internal GetIdRequest()
			: base(GET_ID_REQUEST, null)
		{
			string MethodName = "::GetIdRequest";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}


		/// <summary>
		/// Construct from a series of bytes
		/// </summary>
		public GetIdRequest(byte[] dataBuffer, int startIndex, int dataLength)
			: base(dataBuffer, startIndex, dataLength)
		{
		}
		
		#endregion // Construction
	} // class GetIdRequest

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
