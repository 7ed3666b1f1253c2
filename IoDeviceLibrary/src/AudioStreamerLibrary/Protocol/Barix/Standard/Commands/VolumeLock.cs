/*
 * Numbered command 11: BarixCommand_c produces the data "c=11" and ends the wait on ACK; the
 * constructor then appends " (VolumeLock)" to the inherited Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class VolumeLock : BarixCommand_c
    {
        private const string className = "VolumeLock";
        new public const int COMMAND = 11;


        public VolumeLock()
            : base(VolumeLock.COMMAND)
        {
            string thisMethod = "::VolumeLock";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (VolumeLock)";
        }
    }
}
