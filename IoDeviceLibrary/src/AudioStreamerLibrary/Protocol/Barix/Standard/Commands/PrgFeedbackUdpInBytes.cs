/*
 * Command that selects UDP feedback counted in bytes. The constructor passes 43 to BarixCommand_c,
 * which forms the request, and traces the construction. It then appends " (PrgFeedbackUdpInBytes)"
 * to the Message the base has already set.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Reports playback progress in bytes over UDP, sent as "c=43".
    /// </summary>
    class PrgFeedbackUdpInBytes : BarixCommand_c
    {
        private const string className = "PrgFeedbackUdpInBytes";

        public const int COMMAND = 43;

        public PrgFeedbackUdpInBytes()
            : base(PrgFeedbackUdpInBytes.COMMAND)
        {
            string thisMethod = "::PrgFeedbackUdpInBytes";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (PrgFeedbackUdpInBytes)";
        }
    }
}
