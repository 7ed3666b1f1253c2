/*
 * Holds integer trace event ids as constants, spread over several static classes that give the
 * same few System.Diagnostics.TraceEventType levels different names. Each constant is the integer
 * value of one TraceEventType member, so TraceEventId.Error, LogLevels.logError,
 * TraceEventID.ERROR, LibraryTraceId.Error and DiagnosticIds.DIAG_ERROR all hold one and the same
 * value. The classes keep no state and need no order of use.
 */
using System.Diagnostics;

namespace MassNotificationLibrary
{
    /// <summary>
    /// Trace event ids that the mass-notification classes name without a class prefix.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TraceEventId
    {
        public const int Command = (int)TraceEventType.Verbose;
        public const int Error = (int)TraceEventType.Error;
    }

    /// <summary>
    /// Gives the same levels under log-level names: Verbose, Warning and Error.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class LogLevels
    {
        public const int logMethodName = (int)TraceEventType.Verbose;
        public const int logWarning = (int)TraceEventType.Warning;
        public const int logError = (int)TraceEventType.Error;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class DebuggingFlags
    {
        public const int DATA = (int)TraceEventType.Verbose;
    }

    /// <summary>
    /// Differs from TraceEventId only in the case of its last letter; C# is case-sensitive, so both
    /// are separate types in this namespace, with equal values.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class TraceEventID
    {
        public const int VERBOSE = (int)TraceEventType.Verbose;
        public const int ERROR = (int)TraceEventType.Error;
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public static class LibraryTraceId
    {
        public const int PrivaRix = (int)TraceEventType.Verbose;
        public const int Error = (int)TraceEventType.Error;
    }

    /// <summary>
    /// Trace event ids of the simulator classes (imported with using static).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class DiagnosticIds
    {
        /// <summary>
        /// DIAG_INFO is the only Information-level id among these classes.
        /// </summary>
        public const int DIAG_DETAILS = (int)TraceEventType.Verbose;
        public const int DIAG_INFO = (int)TraceEventType.Information;
        public const int DIAG_WARNINGS = (int)TraceEventType.Warning;
        public const int DIAG_ERROR = (int)TraceEventType.Error;
    }
}
