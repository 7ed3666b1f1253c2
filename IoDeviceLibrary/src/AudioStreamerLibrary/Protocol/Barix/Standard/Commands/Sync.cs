/*
 * Builds the s= command from a sync role and a port, composed by the static convert helper before
 * the base constructor runs.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Synchronize audio streaming over multiple players.
    /// </summary>
    internal class Sync : BarixStandardCommand
    {
        private const string className = nameof(Sync);

        public const string COMMAND = @"s=";

        public Sync(SyncType syncType, int port)
            : base(COMMAND + convert(syncType, port))
        {
            string location = "::" + nameof(Sync);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Sync) + ")";
        }

        private static string convert(SyncType syncType, int port)
        {
            string location = "::" + nameof(convert);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            // A Master role puts "t" before the port, so Master with port 5000 yields "s=t5000",
            // and any other SyncType value yields "s=5000". The port is not range-checked, so a
            // negative number passes through as text.
            string result = "";
            if (syncType == SyncType.Master)
            {
                result = "t";
            }
            result += port.ToString();
            return result;
        }
    }
}
