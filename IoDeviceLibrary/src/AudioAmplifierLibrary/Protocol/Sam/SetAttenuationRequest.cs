/*
 * Builds or reads the SAM command 0xFB, which carries one attenuation byte. The value travels as a
 * single signed byte and is exposed as an int.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Commands

	[ComVisible(false)]
	public class SetAttenuationRequest : SamCommand
	{
		#region Constants

		private const string className = "SetAttenuationRequest";

		#region Protocol-related constants

		public const byte SET_ATTENUATION_REQUEST = 0xFB;

		#endregion // Protocol-related constants

		#endregion // Constants
		
		#region Properties

		public int Attenuation {
			get; protected set;
		}

		#endregion // Properties

		#region Construction

		/// <summary>
		/// Only the low byte is sent, so -10 goes out as 0xF6, while Attenuation keeps the full int
		/// argument.
		/// </summary>
		internal SetAttenuationRequest(int attnuationValue)
			:base(SET_ATTENUATION_REQUEST, new byte[] { (byte) attnuationValue } )
		{
			string MethodName = "::SetAttenuationRequest";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);

			Attenuation = attnuationValue;
		}

		public SetAttenuationRequest(byte[] dataBuffer, int startIndex, int dataLength)
			: base(dataBuffer, startIndex, dataLength)
		{
			// Reads the first data byte, index 2, as signed, so 0xF6 gives -10.
			Attenuation = (sbyte) Data[INDEX_OF_COMMAND_DATA];
		}

		#endregion // Construction
	} // class SetAttenuationRequest

	#endregion // Commands
} // namespace AudioAmplifierLibrary.Protocol.Sam
