/*
 * Builds 'W' feedback requests from a code table indexed by WriteFeedbackCommandType, so
 * Temperature gives "WTMP". It keeps the requested type so that CreateResponse can wrap the reply
 * in the matching response class.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class WriteFeedbackCommand : MaxaBeamCommand
	{
		String className = @"WriteFeedbackCommand";

		public enum WriteFeedbackCommandType
		{
			BeamLevel = 0,
			ZoomPosition = 1,
			StrobeRate = 2,
			StrobePercentage = 3,
			Temperature = 4,
			Version = 5,
		};

		/// <summary>
		/// The order must match the enum; Version (5) maps to "V#", giving "WV#".
		/// </summary>
		public static String[] WriteFeedbackCommands = new String[] {
				"BL", "ZP", "SR", "SP", "TMP", "V#"
			};

		/// <summary>
		/// Set by the constructor and read by CreateResponse to pick the response class; changing
		/// it afterwards changes only that choice, not the bytes already built.
		/// </summary>
		public WriteFeedbackCommandType CommandType { get; set; }

        public const Char WRITE_FEEDBACK = 'W';

        public WriteFeedbackCommand(WriteFeedbackCommandType command)
            : base(WRITE_FEEDBACK + WriteFeedbackCommands[(Int32)command])
        {
            String methodName = "::WriteFeedbackCommand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			CommandType = command;
		}

		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
		{
			String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			Int32 nBytesRead = 0;

			try
			{
				nBytesRead = base.CreateResponse(dataBuffer, startIndex, dataLength);

				if (nBytesRead > 0)
				{
					// Each of the six enum values has a branch; a value outside them leaves the
					// MaxaBeamResponse from the base read in place.
					if (CommandType == WriteFeedbackCommandType.BeamLevel)
					{
						Response = new WriteFeedbackBeamLevelResponse(Response);
					}
					else if (CommandType == WriteFeedbackCommandType.StrobePercentage)
					{
						Response = new WriteFeedbackStrobePercentageResponse(Response);
					}
					else if (CommandType == WriteFeedbackCommandType.StrobeRate)
					{
						Response = new WriteFeedbackStrobeRateResponse(Response);
					}
					else if (CommandType == WriteFeedbackCommandType.Temperature)
					{
						Response = new WriteFeedbackTemperatureResponse(Response);
					}
					else if (CommandType == WriteFeedbackCommandType.Version)
					{
						Response = new WriteFeedbackVersionResponse(Response);
					}
					else if (CommandType == WriteFeedbackCommandType.ZoomPosition)
					{
						Response = new WriteFeedbackZoomPositionResponse(Response);
					}
				}
			}
			catch (Exception exc)
			{
				// A failed read leaves the command marked as awaiting a reply before the exception
				// propagates.
				WaitingForResponse = true;
				throw exc;
			}

			return nBytesRead;
		}
	}
}
