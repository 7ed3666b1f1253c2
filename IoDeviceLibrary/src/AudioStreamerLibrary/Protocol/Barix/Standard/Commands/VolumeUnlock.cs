/*
 * Creates numbered command 12, turned into the data "c=12" by BarixCommand_c, which clears the
 * waiting state on an ACK reply; " (VolumeUnlock)" is then appended to Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class VolumeUnlock : BarixCommand_c
    {
        private const string className = "VolumeUnlock";
        new public const int COMMAND = 12;


        public VolumeUnlock()
            : base(VolumeUnlock.COMMAND)
        {
            string thisMethod = "::VolumeUnlock";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (VolumeUnlock)";
        }
    }
}
