using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Reports playback progress in seconds on the TCP command connection, sent as "c=42".
    /// </summary>
    class PrgFeedbackTcpCommandInSeconds : BarixCommand_c
    {
        private const string className = "PrgFeedbackTcpCommandInSeconds";

        public const int COMMAND = 42;

        public PrgFeedbackTcpCommandInSeconds()
            : base(PrgFeedbackTcpCommandInSeconds.COMMAND)
        {
            string thisMethod = "::PrgFeedbackTcpCommandInSeconds";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (PrgFeedbackTcpCommandInSeconds)";
        }
    }
}
