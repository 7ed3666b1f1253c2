/*
 * Builds the p= command from a playlist number, which must lie between 1 and 65535. The check runs
 * in a static helper during the base-constructor call, so an invalid number throws before the
 * object is built.
 */
using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// View playlist file.
    /// </summary>
    internal class ViewPlayList : BarixStandardCommand
    {
        private const string className = nameof(ViewPlayList);

        /// <summary>
        /// Lowercase p is distinct from the uppercase P= that PlayPlayList sends.
        /// </summary>
        public const string COMMAND = @"p=";

        public ViewPlayList(int playlistNumber)
            : base(COMMAND + convert(playlistNumber))
        {
            string location = "::" + nameof(ViewPlayList);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(ViewPlayList) + ")";
        }

        private static string convert(int value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // For example, 7 yields "p=7", while 0 or 65536 throws ArgumentOutOfRangeException.
            if (value < 1 || value > 65535)
            {
                throw new ArgumentOutOfRangeException("playlistNumber out of range: " + value.ToString());
            }
            return value.ToString();
        }
    }
}
