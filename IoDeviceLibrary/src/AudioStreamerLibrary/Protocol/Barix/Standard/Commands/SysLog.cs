/*
 * Builds the x= command from a flag. A static helper maps true to "1" and false to "0", so
 * enabling logging sends "x=1" and disabling it sends "x=0".
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Control network system logging.
    /// </summary>
    internal class SysLog : BarixStandardCommand
    {
        private const string className = nameof(SysLog);

        public const string COMMAND = @"x=";

        public SysLog(bool enableLogging)
            : base(COMMAND + convert(enableLogging))
        {
            string location = "::" + nameof(SysLog);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(SysLog) + ")";
        }

        /// <summary>
        /// This helper cannot throw, because every bool maps to exactly one digit. The empty
        /// starting value is replaced on both branches.
        /// </summary>
        private static string convert(bool value)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            string result = "";

            if (value)
            {
                result = "1";
            }
            else
            {
                result = "0";
            }

            return result;
        }
    }
}
