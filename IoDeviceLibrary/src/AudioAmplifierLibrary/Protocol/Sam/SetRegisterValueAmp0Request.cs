/*
 * Builds a SAM command frame with command byte 0xE0 and the given register bytes as data; the
 * SamCommand base computes the LRC and escapes control values.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	internal class SetRegisterValueAmp0Request : SamCommand
	{
		#region Constants

		private const string className = "SetRegisterValueAmp0Request";

		// ****************************************
		// SAM interface constants
		// ****************************************

		public const byte CMD_SET_REGISTER_VALUE_AMP0 = 0xE0;

		#endregion // Constants

		#region Construction

		/// <summary>
		/// A null array gives the frame 02 E0 E0 03; each control-value byte takes two bytes on the
		/// wire.
		/// </summary>
		public SetRegisterValueAmp0Request(byte[] registerData)
			:base(CMD_SET_REGISTER_VALUE_AMP0, registerData)
		{
			string MethodName = "::SetRegisterValueAmp0Request";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		#endregion // Construction
	} // class SetRegisterValueAmp0Request

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
