/*
 * Numbered command 6: BarixCommand_c builds the data "c=6" and clears the waiting state on ACK;
 * the constructor then appends " (ShuffleOn)" to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class ShuffleOn : BarixCommand_c
    {
        private const string className = "ShuffleOn";
        new public const int COMMAND_SHUFFLEON = 6;


        public ShuffleOn()
            : base(ShuffleOn.COMMAND_SHUFFLEON)
        {
            string thisMethod = "::ShuffleOn";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (ShuffleOn)";
        }
    }
}
