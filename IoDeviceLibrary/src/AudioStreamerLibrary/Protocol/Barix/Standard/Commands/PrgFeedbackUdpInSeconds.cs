/*
 * Command that selects UDP feedback counted in seconds. The constructor passes 44 to
 * BarixCommand_c, which forms the request, and emits a verbose constructor trace. It then appends
 * " (PrgFeedbackUdpInSeconds)" to the Message the base has set.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Reports playback progress in seconds over UDP, sent as "c=44".
    /// </summary>
    class PrgFeedbackUdpInSeconds : BarixCommand_c
    {
        private const string className = "PrgFeedbackUdpInSeconds";

        public const int COMMAND = 44;

        public PrgFeedbackUdpInSeconds()
            : base(PrgFeedbackUdpInSeconds.COMMAND)
        {
            string thisMethod = "::PrgFeedbackUdpInSeconds";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (PrgFeedbackUdpInSeconds)";
        }
    }
}
