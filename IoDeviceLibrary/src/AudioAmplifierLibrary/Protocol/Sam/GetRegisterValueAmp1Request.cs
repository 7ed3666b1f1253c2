/*
 * Builds a SAM command frame with command byte 0xE3 followed by one register-number byte; the
 * SamCommand base computes the LRC and escapes control values.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	internal class GetRegisterValueAmp1Request : SamCommand
	{
		#region Constants

		private const string className = "GetRegisterValueAmp1Request";

		// ****************************************
		// SAM interface constants
		// ****************************************

		public const byte GET_REGISTER_VALUE_AMP1 = 0xE3;

		#endregion // Constants

		#region Construction

		/// <summary>
		/// A register number that is a control value goes out as ESC plus the value with bit 7 set,
		/// e.g. 0x00 becomes 1B 80.
		/// </summary>
		public GetRegisterValueAmp1Request(byte registerNumber)
			:base(GET_REGISTER_VALUE_AMP1, new byte[] { registerNumber })
		{
			string MethodName = "::GetRegisterValueAmp1Request";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		#endregion // Construction
	} // class GetRegisterValueAmp1Request

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
