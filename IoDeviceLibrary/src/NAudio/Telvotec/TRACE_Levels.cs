using System.Diagnostics;

namespace NAudio.Telvotec
{
    /// <summary>
    /// Trace event ids that the NAudio.Telvotec audio types name as TRACE_Levels.
    /// </summary>
    public static class TRACE_Levels
    {
        public const int TRACE_AUDIO = (int)TraceEventType.Verbose;
        public const int TRACE_ERROR = (int)TraceEventType.Error;
    }
}
