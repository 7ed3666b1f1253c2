/*
 * Playlist-repeat command. The constructor passes 32 to Repeat, which sends "c=32&L=repeat.ack"
 * and turns replies into RepeatResponse. Repeat's constructor adds no name, so this one appends "
 * (RepeatPlayList)" itself.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Repeats the current playlist, sent as "c=32&amp;L=repeat.ack".
    /// </summary>
    class RepeatPlayList : Repeat
    {
        private const string className = "RepeatPlayList";

        public const int COMMAND = 32;

        public RepeatPlayList()
            : base(RepeatPlayList.COMMAND)
        {
            string thisMethod = "::RepeatPlayList";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (RepeatPlayList)";
        }
    }
}
