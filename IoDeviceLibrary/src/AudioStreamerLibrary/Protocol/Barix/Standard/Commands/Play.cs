/*
 * Numbered command 1: BarixCommand_c forms the data "c=1" and stops waiting on an ACK reply; the
 * constructor appends " (Play)" to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class Play : BarixCommand_c
    {
        private const string className = "Play";
        new public const int COMMAND_PLAY = 1;


        public Play()
            : base(Play.COMMAND_PLAY)
        {
            string thisMethod = "::Play";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (Play)";
        }
    }
}
