/*
 * Builds the P= command in two forms: a numeric playlist number that must lie between 1 and 65535,
 * or a playlist URL appended as given. Both overloads compose their text before the base
 * constructor runs.
 */
using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Play local playlist.
    /// </summary>
    internal class PlayPlayList : BarixStandardCommand
    {
        private const string className = nameof(PlayPlayList);

        public const string COMMAND = @"P=";

        public PlayPlayList(int playlistNumber)
            : base(COMMAND + convert(playlistNumber))
        {
            string location = "::" + nameof(PlayPlayList);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(PlayPlayList) + ")";
        }

        /// <summary>
        /// The URL is appended unchecked, and this overload adds no class-name suffix to Message. A
        /// null URL yields just "P=".
        /// </summary>
        public PlayPlayList(string playlistUrl)
            : base(COMMAND + playlistUrl)
        {
            string location = "::" + nameof(PlayPlayList);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);
        }

        private static string convert(int value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // For example, 3 gives "P=3", while 0 or 65536 throws ArgumentOutOfRangeException
            // before the object exists.
            if (value < 1 || value > 65535)
            {
                throw new ArgumentOutOfRangeException("playlistNumber out of range: " + value.ToString());
            }
            return value.ToString();
        }
    }
}
