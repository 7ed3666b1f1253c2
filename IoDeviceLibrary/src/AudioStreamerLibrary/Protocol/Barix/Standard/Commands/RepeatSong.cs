/*
 * Song-repeat command. The constructor passes 31 to Repeat, which builds "c=31&L=repeat.ack" and
 * wraps replies in RepeatResponse. The base adds no name to Message, so " (RepeatSong)" is
 * appended here.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Repeats the current song, sent as "c=31&amp;L=repeat.ack".
    /// </summary>
    class RepeatSong : Repeat
    {
        private const string className = "RepeatSong";

        public const int COMMAND = 31;

        public RepeatSong()
            : base(RepeatSong.COMMAND)
        {
            string thisMethod = "::RepeatSong";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (RepeatSong)";
        }
    }
}
