/*
 * Numbered command 8, formed as data "c=8" by BarixCommand_c, which handles the ACK reply; the
 * constructor then appends " (Mute)" to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class Mute : BarixCommand_c
    {
        private const string className = "Mute";
        new public const int COMMAND_MUTE = 8;


        public Mute()
            : base(Mute.COMMAND_MUTE)
        {
            string thisMethod = "::Mute";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (Mute)";
        }
    }
}
