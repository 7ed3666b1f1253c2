/*
 * Creates numbered command 28, giving the data "c=28" through BarixCommand_c, which stops waiting
 * on ACK; " (LineIn)" is then appended to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class LineIn : BarixCommand_c
    {
        private const string className = "LineIn";
        new public const int COMMAND = 28;


        public LineIn()
            : base(LineIn.COMMAND)
        {
            string thisMethod = "::LineIn";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (LineIn)";
        }
    }
}
