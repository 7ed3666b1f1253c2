/*
 * Builds a SAM command frame with command byte 0xE2 followed by one register-number byte; the
 * SamCommand base computes the LRC and escapes control values.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	internal class GetRegisterValueAmp0Request : SamCommand
	{
		#region Constants

		private const string className = "GetRegisterValueAmp0Request";

		// ****************************************
		// SAM interface constants
		// ****************************************

		public const byte GET_REGISTER_VALUE_AMP0 = 0xE2;

		#endregion // Constants

		#region Construction

		/// <summary>
		/// A register number that is a control value goes out as ESC plus the value with bit 7 set,
		/// e.g. 0x02 becomes 1B 82.
		/// </summary>
		public GetRegisterValueAmp0Request(byte registerNumber)
			: base(GET_REGISTER_VALUE_AMP0, new byte[] { registerNumber })
		{
			string MethodName = "::GetRegisterValueAmp0Request";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		#endregion // Construction
	} // class GetRegisterValueAmp0Request

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
