/*
 * Builds the n= command from a playlist number. The number is checked in a static helper that runs
 * within the base-constructor call, so an out-of-range value throws before the base class receives
 * any text.
 */
using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    internal class PlayListCountToBuf : BarixStandardCommand
    {
        private const string className = nameof(PlayListCountToBuf);

        public const string COMMAND = @"n=";

        public PlayListCountToBuf(int playlistNumber)
            : base(COMMAND + convert(playlistNumber))
        {
            string location = "::" + nameof(PlayListCountToBuf);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(PlayListCountToBuf) + ")";
        }

        private static string convert(int value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // The accepted range is 1 to 65535 inclusive. Zero, negatives and 65536 throw
            // ArgumentOutOfRangeException, while 12 becomes "n=12".
            if (value < 1 || value > 65535)
            {
                throw new ArgumentOutOfRangeException("playlistNumber out of range: " + value.ToString());
            }
            return value.ToString();
        }
    }
}
