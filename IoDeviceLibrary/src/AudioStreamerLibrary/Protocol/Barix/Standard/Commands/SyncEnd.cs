/*
 * Defines a single-character command that, unlike the string-based commands beside it, derives
 * from BarixCommand_c and passes the character code of 'g' as an int.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Stops synchronizing audio streaming over multiple players.
    /// </summary>
    internal class SyncEnd : BarixCommand_c
    {
        private const string className = nameof(SyncEnd);

        /// <summary>
        /// The cast stores the character's numeric code, 103, rather than a string.
        /// </summary>
        public const int COMMAND = (int)'g';

        public SyncEnd()
            : base(COMMAND)
        {
            string location = "::" + nameof(SyncEnd);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(SyncEnd) + ")";
        }
    }
}
