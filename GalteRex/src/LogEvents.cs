namespace GalteRex
{
    /// <summary>
    /// Trace event ids of the program (the verbose level the main window traces with).
    /// </summary>
    internal static class LogEvents
    {
        public const int EnteringMethod = 16;
    }
}
