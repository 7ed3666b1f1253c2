namespace NAudioControls
{
    /// <summary>
    /// Trace event ids of the NAudio controls (as the other parts number them: 16 method trace,
    /// 2 error).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class CommonLibraryTraceEventIDs
    {
        public const int Enter = 16;
        public const int Error = 2;
    }
}
