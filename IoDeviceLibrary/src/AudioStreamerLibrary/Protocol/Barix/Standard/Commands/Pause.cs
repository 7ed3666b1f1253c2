/*
 * Builds command 3 as data "c=3" through BarixCommand_c, whose reply handling ends on ACK; "
 * (Pause)" is then appended to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class Pause : BarixCommand_c
    {
        private const string className = "Pause";
        new public const int COMMAND_PAUSE = 3;


        public Pause()
            : base(Pause.COMMAND_PAUSE)
        {
            string thisMethod = "::Pause";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (Pause)";
        }
    }
}
