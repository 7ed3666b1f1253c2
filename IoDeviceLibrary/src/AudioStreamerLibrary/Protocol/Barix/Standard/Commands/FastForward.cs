/*
 * Numbered command 17: the data becomes "c=17" in BarixCommand_c, which handles the ACK reply, and
 * " (FastForward)" is appended to the inherited Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class FastForward : BarixCommand_c
    {
        private const string className = "FastForward";
        new public const int COMMAND = 17;


        public FastForward()
            : base(FastForward.COMMAND)
        {
            string thisMethod = "::FastForward";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (FastForward)";
        }
    }
}
