using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	[ComVisible(false)]
	public class GetStatusRequest : SamCommand
	{
		#region Constants

		private const string className = "GetStatusRequest";

		// ****************************************
		// SAM interface constants not identified as being related to a specific command
		// ****************************************

		public const byte GET_STATUS_REQUEST = 0xFD;

		#endregion // Constants

		#region Construction

		/// <summary>
		/// The request carries no data. It is sent as STX, 0xFD, LRC 0xFD, ETX.
		/// </summary>
		internal GetStatusRequest()
			: base(GET_STATUS_REQUEST, null)
		{
			string MethodName = "::GetStatusRequest";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}


		/// <summary>
		/// Construct from a series of bytes
		/// </summary>
		public GetStatusRequest(byte[] dataBuffer, int startIndex, int dataLength)
			: base(dataBuffer, startIndex, dataLength)
		{
		}
		
		#endregion // Construction
	} // class GetStatusRequest

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
