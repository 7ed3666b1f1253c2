/*
 * Command 5 as the data "c=5" through BarixCommand_c, which clears the waiting state once a reply
 * contains ACK; the constructor then appends " (PrevSong)" to Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class PrevSong : BarixCommand_c
    {
        private const string className = "PrevSong";
        new public const int COMMAND_PREVSONG = 5;


        public PrevSong()
            : base(PrevSong.COMMAND_PREVSONG)
        {
            string thisMethod = "::PrevSong";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (PrevSong)";
        }
    }
}
