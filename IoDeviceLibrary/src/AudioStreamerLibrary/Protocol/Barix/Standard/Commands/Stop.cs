/*
 * Builds numbered command 2 as the data "c=2" through BarixCommand_c, whose reply handling stops
 * on ACK; " (Stop)" is appended to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class Stop : BarixCommand_c
    {
        private const string className = "Stop";
        new public const int COMMAND_STOP = 2;


        public Stop()
            : base(Stop.COMMAND_STOP)
        {
            string thisMethod = "::Stop";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (Stop)";
        }
    }
}
