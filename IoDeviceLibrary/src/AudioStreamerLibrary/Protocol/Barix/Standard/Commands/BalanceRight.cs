/*
 * Builds numbered command 21 through BarixCommand_c, which forms the data "c=21" and ends the wait
 * on an ACK reply; " (BalanceRight)" is then appended to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class BalanceRight : BarixCommand_c
    {
        private const string className = "BalanceRight";
        new public const int COMMAND = 21;


        public BalanceRight()
            : base(BalanceRight.COMMAND)
        {
            string thisMethod = "::BalanceRight";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (BalanceRight)";
        }
    }
}
