/*
 * Builds numbered command 9 as the data "c=9" through BarixCommand_c, which ends the wait on an
 * ACK reply; " (LoudnessOn)" is appended to Message afterwards.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    class LoudnessOn : BarixCommand_c
    {
        private const string className = "LoudnessOn";
        new public const int COMMAND_LOUDNESSON = 9;


        public LoudnessOn()
            : base(LoudnessOn.COMMAND_LOUDNESSON)
        {
            string thisMethod = "::LoudnessOn";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (LoudnessOn)";
        }
    }
}
