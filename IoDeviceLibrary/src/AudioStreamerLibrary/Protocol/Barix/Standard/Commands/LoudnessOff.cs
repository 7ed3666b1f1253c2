/*
 * Command 10 sent as data "c=10" through BarixCommand_c, whose CreateResponse clears the waiting
 * state on an ACK reply; the constructor appends " (LoudnessOff)" to Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class LoudnessOff : BarixCommand_c
    {
        private const string className = "LoudnessOff";
        new public const int COMMAND = 10;


        public LoudnessOff()
            : base(LoudnessOff.COMMAND)
        {
            string thisMethod = "::LoudnessOff";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (LoudnessOff)";
        }
    }
}
