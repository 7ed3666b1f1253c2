using System.Diagnostics;
using System.Runtime.InteropServices;

namespace AudioStreamerControls
{
    /// <summary>
    /// Trace event ids the audio streamer tool strips name as DebugTools.DebugSwitcher.
    /// </summary>
    [ComVisible(false)]
    public static class DebugTools
    {
        public enum DebugSwitcher
        {
            TraceAudioStreamerEntry = (int)TraceEventType.Verbose,
            TraceVerbose = (int)TraceEventType.Information,
            TraceGeneral = (int)TraceEventType.Warning,
            TraceError = (int)TraceEventType.Error,
            TraceCritical = (int)TraceEventType.Critical
        }
    }

    /// <summary>
    /// Trace event ids of the Barix user controls.
    /// </summary>
    [ComVisible(false)]
    public static class EventID
    {
        public const int BeginMethod = (int)TraceEventType.Verbose;
    }
}
