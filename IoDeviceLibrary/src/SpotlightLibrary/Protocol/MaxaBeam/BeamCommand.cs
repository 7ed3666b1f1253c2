/*
 * Builds beam commands. The constructor joins 'B' with the code that BeamCommands holds for the
 * enum value, and MaxaBeamCommand turns that string into the CR LF terminated byte frame. Beam
 * commands are marked as not awaiting a reply, and CreateResponse only traces before handing the
 * reply to the base class.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class BeamCommand : MaxaBeamCommand
	{
		String className = @"BeamCommand";

        public const Char BEAM_COMMAND = 'B';

		public enum BeamCommandType
		{
			BeamOnLow = 0,
			BeamOnNormal = 1,
			BeamOnHigh = 2,
			BeamIntensityIncrement = 3,
			BeamOff = 4,
			BeamOnFromStore = 5,
			BeamOffStore = 6
		};

		/// <summary>
		/// Indexed by the numeric value of BeamCommandType, so the order must match the enum; for
		/// example BeamOnFromStore (5) selects "1M" and yields "B1M".
		/// </summary>
		public static String[] BeamCommands = new String[] {
				"L", "N", "H", "I", "O", "1M", "0M"
			};

		BeamCommandType beamCommand { get; set; }

		public BeamCommand(BeamCommandType beamCommandType)
			: base(BEAM_COMMAND + BeamCommands[(Int32)beamCommandType])
		{
			String methodName = "::BeamCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			WaitingForResponse = false;
			// Kept only for the switch in CreateResponse.
			beamCommand = beamCommandType;
		}

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
		{
			String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			// Every branch, default included, only writes the same trace; the returned count and
			// Response come entirely from MaxaBeamCommand.CreateResponse.
			switch (beamCommand)
			{
				case BeamCommandType.BeamOff:
					{
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
						break;
					}
				case BeamCommandType.BeamOnHigh:
					{
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
						break;
					}
				case BeamCommandType.BeamOnLow:
					{
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
						break;
					}
				case BeamCommandType.BeamOnNormal:
					{
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
						break;
					}
				default:
					{
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
						break;
					}
			}

			return base.CreateResponse(dataBuffer, startIndex, dataLength);
		}
	}
}
