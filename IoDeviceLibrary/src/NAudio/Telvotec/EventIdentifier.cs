namespace NAudio.Telvotec
{
    /// <summary>
    /// Trace event ids that the NAudio.Telvotec audio streams name as EventIdentifier (numbered as
    /// the part's other traces: 16 method trace, 8 information, 4 warning, 2 error).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EventIdentifier
    {
        public const int METHOD_ENTER = 16;
        public const int START_EVENT = 8;
        public const int STOP_EVENT = 8;
        public const int WARNING_EVENT = 4;
        public const int ERROR_EVENT = 2;
    }
}
