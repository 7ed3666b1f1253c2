/*
 * Represents the reply to the mute command 0xFC. That reply uses the status reply's layout, so
 * this class reuses GetStatusRequestResponse's parsing and synthesis and only changes the command
 * byte.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Protocol.Sam
{
	#region Responses

	[ComVisible(false)]
	public class SetMuteStateRequestResponse : GetStatusRequestResponse
	{
		#region Constants

		private const string className = "SetMuteStateRequestResponse";

		#endregion // Constants
		
		#region Construction

		/// <summary>
		/// The protected base throws ArgumentException unless the command byte is 0xFC. It then
		/// parses gain, voltages, temperature, GPIO levels and mute.
		/// </summary>
		internal SetMuteStateRequestResponse(SamResponse response)
			: base(SetMuteStateRequest.SET_MUTE_STATE_REQUEST, response)
		{
			string MethodName = "::SetMuteStateRequestResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}
		#endregion // Construction

		#region Methods

		/// <summary>
		/// With statusBits 0, the synthesized status byte is 0x80 when mute is true and 0x00
		/// otherwise.
		/// </summary>
		public SetMuteStateRequestResponse(
			int    gain
		,	double temperature
		,	bool   mute
		,	bool   notAcknowledge	= false
		,	double fiveVolt			= 5
		,	double twelveVolt		= 12
		,	double fortyEightVolt	= 48
		,	byte   statusBits		= 0
		,	string gpio4			= "input is low"
		,	string gpio5			= "input is low"
		)
			:base (
				gain
			,	temperature
			,	mute
			,	SetMuteStateRequest.SET_MUTE_STATE_REQUEST
			,	notAcknowledge
			,	fiveVolt
			,	twelveVolt
			,	fortyEightVolt
			,	statusBits
			,	gpio4
			,	gpio5
			)
		{
			string MethodName = "::SetMuteStateRequestResponse";
			
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.METHOD_BEGIN, className+MethodName);
		}

		#endregion // Methods
	} // class SetMuteStateRequestResponse

	#endregion // Responses
} // namespace AudioAmplifierLibrary.Protocol.Sam
