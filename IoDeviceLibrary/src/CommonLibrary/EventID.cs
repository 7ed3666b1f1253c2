using System.Diagnostics;

namespace CommonLibrary
{
    /// <summary>
    /// Trace event ids of settings events; each id carries the level of its event, as Debugging's
    /// ids do.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EventID
    {
        public const int WARN_INVALID_SETTINGS = (int)TraceEventType.Warning;
        public const int NO_CONFIG = (int)TraceEventType.Information;
    }

    /// <summary>
    /// Trace event ids of the pan-tilt debug controls.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EventId
    {
        public const int TraceGeneral = (int)TraceEventType.Verbose;
        public const int TraceUiControl = (int)TraceEventType.Verbose;
        public const int LogUserControl = (int)TraceEventType.Information;
    }
}
