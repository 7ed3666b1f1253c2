/*
 * Builds the SAM command frame with command byte 0xFA and no data bytes, or rebuilds one from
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
	public class IncrementAttenuationRequest : SamCommand
	{
		#region Constants

		private const string className = "IncrementAttenuationRequest";

		#region Protocol-related constants

		public const byte INCREMENT_ATTENUATION_REQUEST = 0xFA;

		#endregion // Protocol-related constants

		#endregion // Constants

		#region Construction

		/// <summary>
		/// The null data gives a frame whose LRC is the command byte alone, so it reads 02 FA FA
		/// 03.
		/// </summary>
		internal IncrementAttenuationRequest()
			:base(INCREMENT_ATTENUATION_REQUEST, null)
		{
			string MethodName = "::IncrementAttenuationRequest";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		/// <summary>
		/// The SamCommand base throws FormatException on a bad STX, ETX or LRC.
		/// </summary>
		public IncrementAttenuationRequest(byte[] dataBuffer, int startIndex, int dataLength)
			: base(dataBuffer, startIndex, dataLength)
		{
		}

		#endregion // Construction
	} // class IncrementAttenuationRequest

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
