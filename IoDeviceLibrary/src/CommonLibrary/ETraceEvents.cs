namespace CommonLibrary
{
    /// <summary>
    /// Trace event ids named as CommonLibrary.ETraceEvents.X.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ETraceEvents
    {
        TEV_WARNINGS = 4,
        TEV_VERBOSE = 16,
    }
}
