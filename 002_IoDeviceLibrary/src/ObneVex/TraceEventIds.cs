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
}
