/*
 * Command 26 turned into the data "c=26" by BarixCommand_c, which ends waiting once a reply
 * contains ACK; the constructor appends " (TrebleDec)" to Message.
 */
using System.Diagnostics;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class TrebleDec : BarixCommand_c
    {
        private const string className = "TrebleDec";
        new public const int COMMAND = 26;


        public TrebleDec()
            : base(TrebleDec.COMMAND)
        {
            string thisMethod = "::TrebleDec";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (TrebleDec)";
        }
    }
}
