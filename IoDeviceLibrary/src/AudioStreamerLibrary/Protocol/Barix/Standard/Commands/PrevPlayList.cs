/*
 * Creates numbered command 16, turned into the data "c=16" by BarixCommand_c, which ends the wait
 * on ACK; " (PrevPlayList)" is appended to the inherited Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class PrevPlayList : BarixCommand_c
    {
        private const string className = "PrevPlayList";
        new public const int COMMAND = 16;


        public PrevPlayList()
            : base(PrevPlayList.COMMAND)
        {
            string thisMethod = "::PrevPlayList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (PrevPlayList)";
        }
    }
}
