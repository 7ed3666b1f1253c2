/*
 * Builds the SAM command frame with command byte 0xF9 and no data bytes, or rebuilds one from
 * received bytes; SamCommand does the framing, the LRC and the escaping.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	[ComVisible(false)]
	public class DecrementAttenuationRequest : SamCommand
	{
		#region Constants

		private const string className = "DecrementAttenuationRequest";

		#region Protocol-related constants

		public const byte DECREMENT_ATTENUATION_REQUEST = 0xF9;

		#endregion // Protocol-related constants

		#endregion // Constants

		#region Construction

		/// <summary>
		/// The null data gives a frame whose LRC is the command byte alone, so it reads 02 F9 F9
		/// 03.
		/// </summary>
		internal DecrementAttenuationRequest()
			:base(DECREMENT_ATTENUATION_REQUEST, null)
		{
			string MethodName = "::DecrementAttenuationRequest";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		/// <summary>
		/// The SamCommand base throws FormatException on a bad STX, ETX or LRC.
		/// </summary>
		public DecrementAttenuationRequest(byte[] dataBuffer, int startIndex, int dataLength)
			: base(dataBuffer, startIndex, dataLength)
		{
		}

		#endregion // Construction
	} // class DecrementAttenuationRequest

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
