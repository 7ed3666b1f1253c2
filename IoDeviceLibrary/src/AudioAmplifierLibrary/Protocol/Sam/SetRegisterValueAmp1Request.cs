/*
 * Builds a SAM command frame with command byte 0xE1 and the given register bytes as data; the
 * SamCommand base computes the LRC and escapes control values.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	internal class SetRegisterValueAmp1Request : SamCommand
	{
		#region Constants

		private const string className = "SetRegisterValueAmp1Request";

		// ****************************************
		// SAM interface constants
		// ****************************************

		public const byte CMD_SET_REGISTER_VALUE_AMP1 = 0xE1;

		#endregion // Constants

		#region Construction

		/// <summary>
		/// A null array gives the frame 02 E1 E1 03; each control-value byte takes two bytes on the
		/// wire.
		/// </summary>
		public SetRegisterValueAmp1Request(byte[] registerData)
			:base(CMD_SET_REGISTER_VALUE_AMP1, registerData)
		{
			string MethodName = "::SetRegisterValueAmp1Request";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		#endregion // Construction
	} // class SetRegisterValueAmp1Request

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
