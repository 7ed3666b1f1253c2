using System.Runtime.InteropServices;

namespace SpotlightLibrary
{
    /// <summary>
    /// Trace levels of the MaxaBeam device: 0 errors, 2 warnings, 3 information, 6 method entry.
    /// </summary>
    [ComVisible(false)]
    public static class TraceLevel
    {
        public const int LEVEL_0 = 0;
        public const int LEVEL_2 = 2;
        public const int LEVEL_3 = 3;
        public const int LEVEL_6 = 6;
    }

    /// <summary>
    /// Trace ids of the laser network device, by the kind of event.
    /// </summary>
    [ComVisible(false)]
    public static class DebugLevels
    {
        public const int Lvl3_General = 3;
        public const int Lvl4_Errors = 4;
        public const int Lvl7_Exceptions = 7;
        public const int Lvl8_NetworkSockets = 8;
    }

    /// <summary>
    /// Trace ids of the laser simulator, by the kind of event.
    /// </summary>
    [ComVisible(false)]
    public static class DebugCategories
    {
        public const int Error = 1;
        public const int Warning = 2;
        public const int Response = 3;
        public const int Enter = 6;
    }
}
