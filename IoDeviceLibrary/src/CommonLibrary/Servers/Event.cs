using System.Diagnostics;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Trace event ids of the web listener server; each id carries the level of its event.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Event
    {
        public const int Method = (int)TraceEventType.Verbose;
        public const int Information = (int)TraceEventType.Information;
        public const int Warning = (int)TraceEventType.Warning;
        public const int Error = (int)TraceEventType.Error;
        public const int HttpListenerRequest = (int)TraceEventType.Information;
        public const int HttpListenerResponse = (int)TraceEventType.Information;
    }
}
