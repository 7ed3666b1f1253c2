/*
 * Gives trace point and event id names fixed TraceEventType values cast to int, so several names
 * share one number: MESSAGE and MESSAGE_END are both Information, and METHOD_ARGS, METHOD_RETVAL
 * and TraceMethod are all Verbose.
 */
using System.Diagnostics;

namespace VideoStreamerControls
{
    /// <summary>
    /// Trace event ids that the video panel classes name without a class prefix.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TRACE_POINTS
    {
        public const int EXCEPTION_ERROR = (int)TraceEventType.Error;
        /// <summary>
        /// An "info" exception is traced at Warning, not Information.
        /// </summary>
        public const int EXCEPTION_INFO = (int)TraceEventType.Warning;
        public const int MESSAGE = (int)TraceEventType.Information;
        public const int MESSAGE_END = (int)TraceEventType.Information;
        public const int METHOD_ARGS = (int)TraceEventType.Verbose;
        public const int METHOD_RETVAL = (int)TraceEventType.Verbose;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TraceEventId
    {
        public const int Critical = (int)TraceEventType.Critical;
        public const int TraceMethod = (int)TraceEventType.Verbose;
    }
}
