namespace NAudioControls
{
    /// <summary>
    /// Trace event ids the audio output settings name as merrLogCategory, numbered as the other
    /// NAudio controls trace them (16 method trace, 8 information, 4 warning, 2 error).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class merrLogCategory
    {
        public const int MethodEntrance = 16;
        public const int Info = 8;
        public const int WarningLow = 4;
        public const int MethodFailure = 2;
    }
}
