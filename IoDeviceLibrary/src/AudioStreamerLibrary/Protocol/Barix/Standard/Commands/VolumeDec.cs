/*
 * Numbered command 20 becomes the data "c=20" in BarixCommand_c, which clears the waiting state on
 * an ACK reply; the constructor appends " (VolumeDec)" to Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class VolumeDec : BarixCommand_c
    {
        private const string className = "VolumeDec";
        new public const int COMMAND = 20;


        public VolumeDec()
            : base(VolumeDec.COMMAND)
        {
            string thisMethod = "::VolumeDec";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (VolumeDec)";
        }
    }
}
