/*
 * Builds the r= command by appending the caller's string verbatim, so "hello" becomes "r=hello"
 * and null yields just "r=". No check is made on content or length.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Send UDP string.
    /// </summary>
    internal class SendUdpString : BarixStandardCommand
    {
        private const string className = nameof(SendUdpString);

        /// <summary>
        /// Lowercase r is distinct from the R= that Reset sends.
        /// </summary>
        public const string COMMAND = @"r=";

        public SendUdpString(string commandString)
            : base(COMMAND + commandString)
        {
            string location = "::" + nameof(SendUdpString);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(SendUdpString) + ")";
        }
    }
}
