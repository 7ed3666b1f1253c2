using System.Diagnostics;

namespace CommonLibrary
{
    /// <summary>
    /// Trace event ids of the FTP, telnet and sample aggregator classes; each id carries the level
    /// of its event, as Debugging's ids do.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TraceEventIDs
    {
        public const int Enter = (int)TraceEventType.Verbose;
        public const int GENERAL = (int)TraceEventType.Verbose;
        public const int NETWORK = (int)TraceEventType.Information;
        public const int Error = (int)TraceEventType.Error;
        public const int ERROR = (int)TraceEventType.Error;
        public const int EXCEPTION = (int)TraceEventType.Error;
    }
}
