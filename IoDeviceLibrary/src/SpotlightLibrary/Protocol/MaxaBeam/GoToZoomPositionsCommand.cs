/*
 * Builds 'G' zoom-position commands in two forms: a fixed target (spot, flood or initial) taken
 * from a letter table, or a two-digit travel percentage. Each constructor checks its arguments in
 * a static helper that runs inside the base-constructor call, so bad input throws before
 * MaxaBeamCommand frames anything. Both forms are marked as not awaiting a reply.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class GoToZoomPositionsCommand : MaxaBeamCommand
	{
		static String className = @"GoToZoomPositionsCommand";

        public const Char GOTO_ZOOM_POSITIONS_COMMAND = 'G';

		public enum GotoZoomPositionsCommandType
		{
			GotoFullProgrammedSpotPosition = 0,
			GotoFullProgrammedFloodPosition = 1,
			GotoProgrammedInitialPosition = 2,
			GotoPositionXX = 3
		}

        public const int MAX_TRAVEL_PERCENTAGE = 99;
        public const int MIN_TRAVEL_PERCENTAGE = 0;

		/// <summary>
		/// Holds three entries, for enum values 0 to 2; GotoPositionXX (3) has none, which is why
		/// assertCommand rejects it before indexing.
		/// </summary>
		public static String[] GotoZoomPositionsCommands = new String[] {
				"S", "F", "I"
			};

		public GoToZoomPositionsCommand(GotoZoomPositionsCommandType command)
			: base(GOTO_ZOOM_POSITIONS_COMMAND + assertCommand(command))
		{
			String methodName = "::GoToZoomPositionsCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			WaitingForResponse = false;
		}

		public GoToZoomPositionsCommand(GotoZoomPositionsCommandType command, Int32 percentOfTravel)
			: base(GOTO_ZOOM_POSITIONS_COMMAND + assertPercentageCommand(command, percentOfTravel))
		{
			String methodName = "::GoToZoomPositionsCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			WaitingForResponse = false;
		}

		static private String assertCommand(GotoZoomPositionsCommandType command)
		{
			String methodName = "::assertCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			if (command == GotoZoomPositionsCommandType.GotoPositionXX)
			{
				throw new ArgumentException(@"Command: " + command.ToString());
			}

			return GotoZoomPositionsCommands[(Int32)command];
		}

		static String assertPercentageCommand(GotoZoomPositionsCommandType command, Int32 percentOfTravel)
		{
			String methodName = "::assertPercentageCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			// Formatted before validation so both error messages can show it; 7 becomes "07",
			// which gives the command "G07".
			String percentage = percentOfTravel.ToString(@"d02");

			if (command == GotoZoomPositionsCommandType.GotoPositionXX)
			{
				// Accepts 0 through 99 inclusive, so the result is two digits; any command other
				// than GotoPositionXX falls through to the throw below.
				if ((percentOfTravel >= 0) && (percentOfTravel <= MAX_TRAVEL_PERCENTAGE))
				{
					return (percentage);
				}

				throw new ArgumentOutOfRangeException(command.ToString() + @" - invalid percentage: " + percentage);
			}

			throw new ArgumentOutOfRangeException(@"Command: " + command.ToString() + @", Percentage: " + percentage);
		}
	}
}
