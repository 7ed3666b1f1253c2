namespace System.Diagnostics
{
    /// <summary>
    /// Trace event ids that the audio streamer files name as TraceEventId (the audio stream types
    /// as System.Diagnostics.TraceEventId, the Barix HTTP clients through their
    /// using System.Diagnostics).
    /// </summary>
    public static class TraceEventId
    {
        public const int Tracing = (int)TraceEventType.Verbose;
        public const int Adding = (int)TraceEventType.Information;
        public const int InternalError = (int)TraceEventType.Error;
        public const int CONSTRUCTOR_HIGHEST_TRACE = (int)TraceEventType.Verbose;
        public const int PROCESSING_HIGHEST_TRACE = (int)TraceEventType.Verbose;
        public const int PROCESSING_WARNING = (int)TraceEventType.Warning;
        public const int PROCESSING_PRESSING_RESTART = (int)TraceEventType.Critical;
    }
}

namespace TelvotecConsole
{
    /// <summary>
    /// Trace event ids that the Barix standard commands and streaming client responses name as
    /// TelvotecConsole.Program.TraceEvents.
    /// </summary>
    public static class Program
    {
        public enum TraceEvents
        {
            GENERAL = (int)System.Diagnostics.TraceEventType.Verbose,
            RESPONSE = (int)System.Diagnostics.TraceEventType.Information,
            FAILURE = (int)System.Diagnostics.TraceEventType.Warning
        }
    }
}

namespace AudioStreamerLibrary
{
    /// <summary>
    /// Trace source ids named by the audio streamer files.
    /// </summary>
    public enum DebugTraceSourceID
    {
        AudioStreamerLibrary = (int)System.Diagnostics.TraceEventType.Verbose
    }
}

namespace AudioStreamerLibrary
{
    /// <summary>
    /// Trace event ids of the custom firmware's HTTP client (named CommonLibrary.Console.EventIdNumber
    /// there at first; a CommonLibrary.Console would hide System.Console in CommonLibrary).
    /// </summary>
    public static class EventIdNumber
    {
        public const int TraceEventCallStack = (int)System.Diagnostics.TraceEventType.Verbose;
        public const int TraceEventWarning = (int)System.Diagnostics.TraceEventType.Warning;
        public const int TraceEventError = (int)System.Diagnostics.TraceEventType.Error;
        public const int TraceEvent_ObservableChanged = (int)System.Diagnostics.TraceEventType.Information;
        public const int TraceEvent_StatusFileReceived = (int)System.Diagnostics.TraceEventType.Critical;
    }
}
