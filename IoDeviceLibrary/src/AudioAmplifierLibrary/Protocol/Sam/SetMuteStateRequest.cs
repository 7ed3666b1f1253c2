/*
 * Builds or reads the SAM command 0xFC, whose one data byte sets mute. A zero byte means unmuted
 * and any other byte means muted, and Mute mirrors that.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	[ComVisible(false)]
	public class SetMuteStateRequest : SamCommand
	{
		#region Constants

		private const string className = "SetMuteStateRequest";

		#region Protocol-related constants

		public const byte SET_MUTE_STATE_REQUEST = 0xFC;

		#endregion // Protocol-related constants

		#endregion // Constants
		
		#region Properties

		public bool Mute {
			get; protected set;
		}

		#endregion // Properties

		#region Construction

		/// <summary>
		/// A zero byte is a control value, so unmuting sends 02 FC 1B 80 FC 03, with the LRC FC XOR
		/// 00.
		/// </summary>
		internal SetMuteStateRequest(byte muteState)
			:base(SET_MUTE_STATE_REQUEST, new byte[] { muteState } )
		{
			string MethodName = "::SetMuteStateRequest";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			// Store mute state info in fields
			if (muteState == 0) {
				Mute = false;
			} else {
				Mute = true;
			}
		}

		/// <summary>
		/// Reads the byte at index 2 after the base has checked STX, ETX and the LRC.
		/// </summary>
		public SetMuteStateRequest(byte[] dataBuffer, int startIndex, int dataLength)
			: base(dataBuffer, startIndex, dataLength)
		{
			// Store mute state info in fields
			if (Data[INDEX_OF_COMMAND_DATA] == 0) {
				Mute = false;
			} else {
				Mute = true;
			}
		}

		#endregion // Construction
	} // class SetMuteStateRequest

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
