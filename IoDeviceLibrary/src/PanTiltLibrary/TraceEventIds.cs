using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PanTiltLibrary
{
    /// <summary>
    /// Trace event ids the pan-tilt devices write with Debugging.TRACE_EVENT.
    /// </summary>
    [ComVisible(false)]
    public static class TraceEvents
    {
        public const int General = (int)TraceEventType.Information;
        public const int Debug = (int)TraceEventType.Verbose;
        public const int TraceInfo = (int)TraceEventType.Information;
        public const int Start = (int)TraceEventType.Start;
        public const int Stop = (int)TraceEventType.Stop;
        public const int Warning = (int)TraceEventType.Warning;
        public const int Exception = (int)TraceEventType.Error;
        public const int PreTrap = (int)TraceEventType.Warning;
        public const int Trap = (int)TraceEventType.Critical;
    }

    /// <summary>
    /// Event id of the firmware-update traces, combined from Debugging.TRACE_EVENT_NUMBER flags.
    /// </summary>
    [ComVisible(false)]
    public enum TraceEventId
    {
        None = 0
    }

    /// <summary>
    /// Trace event ids of the motor encoder devices.
    /// </summary>
    [ComVisible(false)]
    public static class DebugManager
    {
        public const int TRACE_INTERNAL_METHOD_TRACE = (int)TraceEventType.Verbose;
        public const int TRACE_INTERNAL_INFORMATION = (int)TraceEventType.Information;
        public const int TRACE_INTERNAL_WARNING = (int)TraceEventType.Warning;
        public const int TRACE_INTERNAL_ERROR = (int)TraceEventType.Error;
    }
}
