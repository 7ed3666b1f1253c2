using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommonLibrary
{
    /// <summary>
    /// Trace event ids by kind of event (MassNotificationLibrary traces its protocol messages under
    /// MASS_NOTIFICATION_MESSAGE).
    /// </summary>
    [ComVisible(false)]
    public static class EVENT_TYPE
    {
        public const int MASS_NOTIFICATION_MESSAGE = (int)TraceEventType.Verbose;
    }
}
