/*
 * Creates numbered command 25, so BarixCommand_c forms the data "c=25" and handles the ACK reply;
 * " (TrebleInc)" is then appended to the inherited Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class TrebleInc : BarixCommand_c
    {
        private const string className = "TrebleInc";
        new public const int COMMAND = 25;


        public TrebleInc()
            : base(TrebleInc.COMMAND)
        {
            string thisMethod = "::TrebleInc";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (TrebleInc)";
        }
    }
}
