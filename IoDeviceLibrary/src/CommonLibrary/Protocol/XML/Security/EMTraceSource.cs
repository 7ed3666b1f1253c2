using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol.XML.Security
{
    /// <summary>
    /// Trace event ids of the XML security elements (KeyInfo, KeyValue, X509Data), passed as the id
    /// argument of Debugging.TRACE_EVENT.
    /// </summary>
    [ComVisible(false)]
    public static class EMTraceSource
    {
        public const int Soap = (int)TraceEventType.Verbose;
        public const int Error = (int)TraceEventType.Error;
        public const int Performance = (int)TraceEventType.Information;
    }
}
