/*
 * Builds the S= command either from a song number limited to 1 through 999 or from a
 * caller-supplied string handed through the assert helper. Each helper runs inside the
 * base-constructor call, so its exception stops construction before the base class sees any text.
 * Only the numeric overload adds the class name to Message.
 */
using System;
using System.Linq;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Play song (local or streaming).
    /// </summary>
    internal class PlaySong : BarixStandardCommand
    {
        private const string className = nameof(PlaySong);

        /// <summary>
        /// Uppercase S= is distinct from the lowercase s= that Sync sends.
        /// </summary>
        public const string COMMAND = @"S=";

        public PlaySong(int songNumber)
            : base(COMMAND + convert(songNumber))
        {
            string location = "::" + nameof(PlaySong);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(PlaySong) + ")";
        }

        public PlaySong(string commandString)
            : base(COMMAND + assert(commandString))
        {
            string location = "::" + nameof(PlaySong);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);
        }

        /// <summary>
        /// When no exception is thrown, the input is returned unchanged and placed directly after
        /// S=. A null value makes the first Contains call throw NullReferenceException.
        /// </summary>
        private static string assert(string value)
        {
            string location = "::" + nameof(assert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            if (value.Contains("http://")
                && value.Contains("udp://")
                && value.Contains("rtp://"))
            {
                throw new ArgumentException("incorrect format: " + value);
            }
            return value;
        }

        private static string convert(int value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // For example, 42 gives "S=42", while 0 or 1000 throws ArgumentOutOfRangeException.
            if (value < 1 || value > 999)
            {
                throw new ArgumentOutOfRangeException("songNumber out of range: " + value.ToString());
            }
            return value.ToString();
        }
    }
}
