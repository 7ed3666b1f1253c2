/*
 * Defines a standard command with no parameters whose whole text is the D= prefix. It is traced
 * when constructed and labelled in Message with its class name.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Logs out the current HTTP session.
    /// </summary>
    internal class Logout : BarixStandardCommand
    {
        private const string className = nameof(Logout);

        public const string COMMAND = @"D=";

        /// <summary>
        /// Takes no input, so no argument check can make construction fail.
        /// </summary>
        public Logout()
            : base(COMMAND)
        {
            string location = "::" + nameof(Logout);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Logout) + ")";
        }
    }
}
