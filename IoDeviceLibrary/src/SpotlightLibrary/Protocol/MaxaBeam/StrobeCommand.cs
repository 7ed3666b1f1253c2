/*
 * Builds 'S' strobe commands. Fixed ones come straight from the StrobeCommands table, and rate or
 * percentage ones are a table code plus a two-digit number. Static validators run inside the
 * base-constructor call, and each accepts only the command types that fit its constructor, so
 * misuse throws before MaxaBeamCommand frames the string. Strobe commands are marked as not
 * awaiting a reply, and a read that returns bytes is wrapped again as a StrobeResponse.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class StrobeCommand : MaxaBeamCommand
	{
        static string className = @"StrobeCommand";

        public const Char STROBE_COMMAND = 'S';

		/// <summary>
		/// Indexed by the value of StrobeCommandType, so the two must stay in the same order;
		/// StrobeOnAt25Hz (5) gives "S25" and StrobeStoreCurrentRate (8) gives "SSR".
		/// </summary>
		static String[] StrobeCommands = new String[] {
				"R", "1", "0", "5", "10", "25", "49", "P",
				"SR", "SP", "F+", "F-", "FS", "D+", "D-", "DS"
			};

        /// <summary>
        /// Inclusive bounds checked in assertRateOrPercentageCommand: a rate runs from 1 to 31 and
        /// a percentage from 3 to 63.
        /// </summary>
        public const Int32 MAX_STROBE_RATE = 31;
        public const Int32 MIN_STROBE_RATE = 1;

        public const Int32 MAX_STROBE_PERCENTAGE = 63;
        public const Int32 MIN_STROBE_PERCENTAGE = 3;

		public enum StrobeCommandType
		{
			StrobeOnAtRateXX = 0,
			StrobeOnAtStroredFrequencyAndDuration = 1,
			StrobeOff = 2,
			StrobeOnAt5Hz = 3,
			StrobeOnAt10Hz = 4,
			StrobeOnAt25Hz = 5,
			StrobeOnAt49Hz = 6,
			StrobeOnAtPercentageXX = 7,
			StrobeStoreCurrentRate = 8,
			StrobeStoreCurrentPercentage = 9,
			StrobeFrequencyIncreases = 10,
			StrobeFrequencyDecreases = 11,
			StrobeFrequencyStopAndStore = 12,
			StrobeDurationIncreases = 13,
			StrobeDurationDecreases = 14,
			StrobeDurationStopAndStore = 15
		};

		public StrobeCommand(StrobeCommandType command)
			: base(STROBE_COMMAND + assertCommand(command))
		{
			String methodName = "::StrobeCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			WaitingForResponse = false;
		}

		public StrobeCommand(StrobeCommandType command, Int32 strobeRateOrPercentage)
			: base(STROBE_COMMAND + assertRateOrPercentageCommand(command, strobeRateOrPercentage))
		{
			String methodName = "::StrobeCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			WaitingForResponse = false;
		}

		static private String assertCommand(StrobeCommandType command)
		{
			String methodName = "::assertCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			// These two need a number and so must use the two-argument constructor.
			if ((command == StrobeCommandType.StrobeOnAtRateXX)
					|| (command == StrobeCommandType.StrobeOnAtPercentageXX))
			{
				throw new ArgumentException(@"Command: " + command.ToString());
			}

			return StrobeCommands[(Int32)command];
		}

		static String assertRateOrPercentageCommand(StrobeCommandType command, Int32 strobeRateOrPercentage)
		{
			String methodName = "::assertRateOrPercentageCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);

			// Formatted before validation so the error text can include it; 7 becomes "07".
			String rateOrPercentage = strobeRateOrPercentage.ToString(@"d02");

			if (command == StrobeCommandType.StrobeOnAtRateXX)
			{
				if ((strobeRateOrPercentage > MAX_STROBE_RATE) || (strobeRateOrPercentage < MIN_STROBE_RATE))
				{
					throw new ArgumentOutOfRangeException(command.ToString() + @" - invalid rate: " + rateOrPercentage);
				}

				// A rate of 7 yields "R07", framed as "SR07"; 32 or 0 throws.
				return StrobeCommands[(Int32)command] + rateOrPercentage;
			}
			else if (command == StrobeCommandType.StrobeOnAtPercentageXX)
			{
				if ((strobeRateOrPercentage > MAX_STROBE_PERCENTAGE) || (strobeRateOrPercentage < MIN_STROBE_PERCENTAGE))
				{
					throw new ArgumentOutOfRangeException(command.ToString() + @" - invalid percentage: " + rateOrPercentage);
				}

				// A percentage of 50 yields "P50", framed as "SP50".
				return StrobeCommands[(Int32)command] + rateOrPercentage;
			}

			// Any fixed command passed with a number is rejected here.
			throw new ArgumentOutOfRangeException(@"Command: " + command.ToString() + @", Rate/Percentage: " + rateOrPercentage);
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
					// Wraps the MaxaBeamResponse from the base read; when no bytes are read,
					// Response stays as it was.
					Response = new StrobeResponse(Response);
				}
			}
			catch (Exception exc)
			{
				WaitingForResponse = true;

				throw exc;
			}

			return nBytesRead;
		}
	}
}
