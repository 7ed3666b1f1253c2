/*
 * Defines a standard command with no parameters whose entire text is the R= prefix. It is traced
 * on construction and labelled in Message with its class name.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Restart player software.
    /// </summary>
    internal class Reset : BarixStandardCommand
    {
        private const string className = nameof(Reset);

        /// <summary>
        /// Uppercase R differs from the lowercase r= used by SendUdpString.
        /// </summary>
        public const string COMMAND = @"R=";

        public Reset()
            : base(COMMAND)
        {
            string location = "::" + nameof(Reset);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Reset) + ")";
        }
    }
}
