/*
 * Builds the m= command from a file name. The convert helper only traces and returns its input, so
 * the name reaches the command text unchanged.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Play local song.
    /// </summary>
    internal class PlayRomSong : BarixStandardCommand
    {
        private const string className = nameof(PlayRomSong);

        public const string COMMAND = @"m=";

        public PlayRomSong(string fileName)
            : base(COMMAND + convert(fileName))
        {
            string location = "::" + nameof(PlayRomSong);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(PlayRomSong) + ")";
        }

        /// <summary>
        /// Passes the value through untouched. A null or empty name therefore leaves the command as
        /// "m=".
        /// </summary>
        private static string convert(string value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            return value;
        }
    }
}
