using System.Diagnostics;
using System.Runtime.InteropServices;

namespace AudioAmplifierLibrary
{
    /// <summary>
    /// Trace event ids the amplifier devices pass to Debugging.TRACE_EVENT.
    /// </summary>
    [ComVisible(false)]
    public static class LoggingLevel
    {
        public const int Device = (int)TraceEventType.Verbose;
        public const int Application = (int)TraceEventType.Information;
        public const int System = (int)TraceEventType.Error;
    }

    /// <summary>
    /// Trace event ids of the SAM protocol classes.
    /// </summary>
    [ComVisible(false)]
    public static class EventID
    {
        public const int METHOD_BEGIN = (int)TraceEventType.Verbose;
        public const int DEVICE_EVENT = (int)TraceEventType.Information;
    }
}
