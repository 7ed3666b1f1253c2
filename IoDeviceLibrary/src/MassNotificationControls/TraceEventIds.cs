using System.Diagnostics;

namespace MassNotificationControls
{
    /// <summary>
    /// Trace event ids that the mass-notification controls name without a class prefix.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EventIDs
    {
        public const int AdministrativeShell = (int)TraceEventType.Verbose;
    }
}
