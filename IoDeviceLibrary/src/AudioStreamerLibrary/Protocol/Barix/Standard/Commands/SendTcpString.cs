/*
 * Builds the T= command by appending the caller's string unchanged, with no validation or
 * escaping, so "abc" is sent as "T=abc".
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    internal class SendTcpString : BarixStandardCommand
    {
        private const string className = nameof(SendTcpString);

        /// <summary>
        /// This is capital T; Treble uses lowercase t=.
        /// </summary>
        public const string COMMAND = @"T=";

        public SendTcpString(string tcpString)
            : base(COMMAND + tcpString)
        {
            string location = "::" + nameof(SendTcpString);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(SendTcpString) + ")";
        }
    }
}
