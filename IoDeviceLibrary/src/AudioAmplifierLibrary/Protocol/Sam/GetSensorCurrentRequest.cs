/*
 * Builds the SAM command frame for command byte 0xE4, which carries no data bytes.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	internal class GetSensorCurrentRequest : SamCommand
	{
		#region Constants

		private const string className = "GetSensorCurrentRequest";

		// ****************************************
		// SAM interface constants
		// ****************************************

		public const byte GET_SENSOR_CURRENT = 0xE4;

		#endregion // Constants

		#region Construction

		/// <summary>
		/// With no data the LRC equals the command byte, so the frame is 02 E4 E4 03.
		/// </summary>
		public GetSensorCurrentRequest()
			: base(GET_SENSOR_CURRENT, null)
		{
			string MethodName = "::GetSensorCurrentRequest";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		#endregion // Construction
	} // class GetSensorCurrentRequest

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
