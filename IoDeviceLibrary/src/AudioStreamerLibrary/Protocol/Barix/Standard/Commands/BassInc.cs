/*
 * Command 23 as data "c=23" via BarixCommand_c, which clears the waiting state on an ACK reply; "
 * (BassInc)" is appended to the inherited Message afterwards.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class BassInc : BarixCommand_c
    {
        private const string className = "BassInc";
        new public const int COMMAND = 23;


        public BassInc()
            : base(BassInc.COMMAND)
        {
            string thisMethod = "::BassInc";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (BassInc)";
        }
    }
}
