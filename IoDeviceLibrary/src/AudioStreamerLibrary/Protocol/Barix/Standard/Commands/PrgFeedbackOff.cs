/*
 * Command that turns playback feedback off. The constructor passes 40 to BarixCommand_c, which
 * builds the request, and traces the construction. It then appends " (PrgFeedbackOff)" to the
 * Message the base constructor has set.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Turns the playback feedback reports off, sent as "c=40".
    /// </summary>
    class PrgFeedbackOff : BarixCommand_c
    {
        private const string className = "PrgFeedbackOff";

        public const int COMMAND = 40;

        public PrgFeedbackOff()
            : base(PrgFeedbackOff.COMMAND)
        {
            string thisMethod = "::PrgFeedbackOff";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (PrgFeedbackOff)";
        }
    }
}
