/*
 * Creates command 7 as the data "c=7" through BarixCommand_c, which ends the wait on an ACK reply;
 * " (ShuffleOff)" is then appended to the inherited Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class ShuffleOff : BarixCommand_c
    {
        private const string className = "ShuffleOff";
        new public const int COMMAND_SHUFFLEOFF = 7;


        public ShuffleOff()
            : base(ShuffleOff.COMMAND_SHUFFLEOFF)
        {
            string thisMethod = "::ShuffleOff";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (ShuffleOff)";
        }
    }
}
