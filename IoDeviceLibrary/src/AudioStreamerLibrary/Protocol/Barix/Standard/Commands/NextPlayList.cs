/*
 * Creates command 15, so BarixCommand_c yields the data "c=15" and stops waiting once a reply
 * contains ACK; " (NextPlayList)" is then appended to the inherited Message.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class NextPlayList : BarixCommand_c
    {
        private const string className = "NextPlayList";
        new public const int COMMAND = 15;


        public NextPlayList()
            : base(NextPlayList.COMMAND)
        {
            string thisMethod = "::NextPlayList";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (NextPlayList)";
        }
    }
}
