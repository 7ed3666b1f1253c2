/*
 * Buffer flush command. The constructor passes 29 to BarixCommand_c, which builds the request, and
 * emits a verbose constructor trace. It then appends " (FlushBuf)" to the Message the base has
 * set.
 */
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Flushes the stream buffer, sent as "c=29".
    /// </summary>
    class FlushBuf : BarixCommand_c
    {
        private const string className = "FlushBuf";

        public const int COMMAND = 29;

        public FlushBuf()
            : base(FlushBuf.COMMAND)
        {
            string thisMethod = "::FlushBuf";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Message = Message + " (FlushBuf)";
        }
    }
}
