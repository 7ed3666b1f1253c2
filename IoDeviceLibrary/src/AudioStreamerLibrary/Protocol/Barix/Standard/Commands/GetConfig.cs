/*
 * Builds the standard command made of the L= prefix followed by a file name, which is appended
 * without any check.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    internal class GetConfig : BarixStandardCommand
    {
        private const string className = nameof(GetConfig);

        public const string COMMAND = @"L=";

        /// <summary>
        /// There is no validation, so an empty or null fileName produces a command of just "L=".
        /// </summary>
        public GetConfig(string fileName)
            : base(COMMAND + fileName)
        {
            string location = "::" + nameof(GetConfig);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(GetConfig) + ")";
        }
    }
}
