/*
 * Builds command 19 as the data "c=19" through BarixCommand_c, which stops waiting when a reply
 * contains ACK; " (VolumeInc)" is then appended to the inherited Message.
 */
using CommonLibrary;

using System.Diagnostics;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class VolumeInc : BarixCommand_c
    {
        private const string className = "VolumeInc";
        new public const int COMMAND = 19;


        public VolumeInc()
            : base(VolumeInc.COMMAND)
        {
            string thisMethod = "::VolumeInc";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (VolumeInc)";
        }
    }
}
