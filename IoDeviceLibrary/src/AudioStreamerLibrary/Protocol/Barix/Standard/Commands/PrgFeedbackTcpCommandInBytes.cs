using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Reports playback progress in bytes on the TCP command connection, sent as "c=41".
    /// </summary>
    class PrgFeedbackTcpCommandInBytes : BarixCommand_c
    {
        private const string className = "PrgFeedbackTcpCommandInBytes";

        public const int COMMAND = 41;

        public PrgFeedbackTcpCommandInBytes()
            : base(PrgFeedbackTcpCommandInBytes.COMMAND)
        {
            string thisMethod = "::PrgFeedbackTcpCommandInBytes";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (PrgFeedbackTcpCommandInBytes)";
        }
    }
}
