using System.Diagnostics;

namespace CameraControllerLibrary
{
    /// <summary>
    /// Trace event ids that the camera controller classes name without a class prefix.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TraceEventID
    {
        public const int ERROR = (int)TraceEventType.Error;
        public const int WARNING = (int)TraceEventType.Warning;
        public const int NORMAL = (int)TraceEventType.Information;
        public const int METHOD_START = (int)TraceEventType.Verbose;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TraceLevelEvents
    {
        public const int GENERAL = (int)TraceEventType.Information;
        public const int HIERARCHY_CONSTRUCTORS = (int)TraceEventType.Verbose;
    }
}
