/*
 * Repeat-off command. The constructor passes 30 to Repeat, which builds "c=30&L=repeat.ack" and
 * wraps replies in RepeatResponse. That base constructor adds no name, so only " (RepeatOff)" is
 * appended to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Turns playlist repeat off, sent as "c=30&amp;L=repeat.ack".
    /// </summary>
    class RepeatOff : Repeat
    {
        private const string className = "RepeatOff";

        public const int COMMAND = 30;

        public RepeatOff()
            : base(RepeatOff.COMMAND)
        {
            string thisMethod = "::RepeatOff";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (RepeatOff)";
        }
    }
}
