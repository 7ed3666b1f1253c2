using System.Diagnostics;

namespace VideoStreamerLibrary
{
    /// <summary>
    /// Trace event ids that the video streamer classes name as Constants.X.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Constants
    {
        public const int debug_level_error = (int)TraceEventType.Error;
        public const int debug_level_initialize = (int)TraceEventType.Information;
        public const int debug_level_method = (int)TraceEventType.Verbose;
    }
}
