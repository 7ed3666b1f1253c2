/*
 * Numbered command 4 becomes the data "c=4" in BarixCommand_c, which clears the waiting state on
 * ACK; the constructor appends " (NextSong)" to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class NextSong : BarixCommand_c
    {
        private const string className = "NextSong";
        new public const int COMMAND_NEXTSONG = 4;


        public NextSong()
            : base(NextSong.COMMAND_NEXTSONG)
        {
            string thisMethod = "::NextSong";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (NextSong)";
        }
    }
}
