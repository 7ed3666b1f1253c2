using System.Runtime.InteropServices;

namespace ObneVex
{
    /// <summary>
    /// Trace event ids of ObneVex files that name them EventId.X (Everbridge notification).
    /// </summary>
    [ComVisible(false)]
    public static class EventId
    {
        public const int ObneVex = 0x4C00;
        public const int Error = 0x4C01;
    }

    /// <summary>
    /// Trace event ids of ObneVex files that name them TraceMasks.X (automation, AtHoc device).
    /// </summary>
    [ComVisible(false)]
    public enum TraceMasks
    {
        METHOD_ENTERING = 0x01,
        ACTION = 0x02,
        RESPONSE_SENT = 0x04,
        ERROR = 0x08
    }

    /// <summary>
    /// Trace event ids of ObneVex files that name them TraceEventId.X (NXT device, web server).
    /// </summary>
    [ComVisible(false)]
    public static class TraceEventId
    {
        public const int Verbose = (int)System.Diagnostics.TraceEventType.Verbose;
        public const int Point = (int)System.Diagnostics.TraceEventType.Verbose;
        public const int General = (int)System.Diagnostics.TraceEventType.Information;
        public const int Devices = 0x4C10;
        public const int MassNotifications = 0x4C11;
        public const int NxtDevice = 0x4C12;
        public const int PanTiltControl = 0x4C13;
    }

    /// <summary>
    /// Trace event ids of ObneVex files that name them CommonTraceEventId.X (NXT pan-tilt).
    /// </summary>
    [ComVisible(false)]
    public static class CommonTraceEventId
    {
        public const int PanTiltDevice = 0x4C14;
    }

    /// <summary>
    /// Trace event ids of the NXT device's property change traces.
    /// </summary>
    [ComVisible(false)]
    public enum TelvotecEvent
    {
        PropertyValueChanged = 0x4C20
    }

    /// <summary>
    /// Trace event ids of the NXT device's operations (firmware update, file delete, SPL).
    /// </summary>
    [ComVisible(false)]
    public enum TraceEventIdForApp
    {
        OP_STARTING = 0x4C30,
        OP_PROGRESS = 0x4C31,
        OP_COMPLETE = 0x4C32,
        OP_FAILURE_ANTICIPATED = 0x4C33,
        OP_ERROR = 0x4C34
    }

    /// <summary>
    /// Trace event ids of ObneVex files that name them TraceLevel.X (routing scheme manager).
    /// </summary>
    [ComVisible(false)]
    public static class TraceLevel
    {
        public const int CRITICAL_ERROR = 0x4C40;
        public const int ERROR = 0x4C41;
        public const int BASIC = 0x4C42;
        public const int METHOD_BOUNDARY = 0x4C43;
    }

    /// <summary>
    /// Trace event ids of ObneVex files that name them TraceEventBits.X (web information server).
    /// </summary>
    [ComVisible(false)]
    public static class TraceEventBits
    {
        public const int WARNINGS = 0x4C50;
        public const int TELVOTEC_API_CALLS = 0x4C51;
    }
}
