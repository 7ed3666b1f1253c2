/*
 * Creates numbered command 24, turned into the data "c=24" by BarixCommand_c, which also ends
 * waiting on ACK; the constructor then appends " (BassDec)" to Message.
 */
using System.Diagnostics;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class BassDec : BarixCommand_c
    {
        private const string className = "BassDec";
        new public const int COMMAND = 24;


        public BassDec()
            : base(BassDec.COMMAND)
        {
            string thisMethod = "::BassDec";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (BassDec)";
        }
    }
}
