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
}
