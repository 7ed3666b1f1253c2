namespace CommonControls
{
    /// <summary>
    /// Trace event ids of the CommonControls files.
    /// </summary>
    public enum CommonControlsEventId
    {
        ProgramException = 2,
        ProgramTrace = 16
    }

    /// <summary>
    /// Trace event ids of the CommonControls files that name them by message type.
    /// </summary>
    public static class MessageType
    {
        public const int EXCEPTION = (int)System.Diagnostics.TraceEventType.Error;
        public const int ERROR = (int)System.Diagnostics.TraceEventType.Error;
        public const int METHOD_NAME = (int)System.Diagnostics.TraceEventType.Verbose;
    }

    /// <summary>
    /// Trace event ids of the joystick manager.
    /// </summary>
    public static class CommonConstants
    {
        public const int TRACE_EVENT_IMPORTANT = (int)System.Diagnostics.TraceEventType.Error;
        public const int TRACE_EVENT_MAIN = (int)System.Diagnostics.TraceEventType.Information;
        public const int TRACE_EVENT_MAIN_FUNC = (int)System.Diagnostics.TraceEventType.Verbose;
    }
}
