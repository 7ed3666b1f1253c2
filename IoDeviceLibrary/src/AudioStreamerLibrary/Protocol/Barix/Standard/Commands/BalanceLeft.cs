/*
 * Numbered command 22: BarixCommand_c builds its data as "c=22" and handles the ACK reply, and
 * this constructor appends " (BalanceLeft)" to the inherited Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class BalanceLeft : BarixCommand_c
    {
        private const string className = "BalanceLeft";
        new public const int COMMAND = 22;


        public BalanceLeft()
            : base(BalanceLeft.COMMAND)
        {
            string thisMethod = "::BalanceLeft";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (BalanceLeft)";
        }
    }
}
