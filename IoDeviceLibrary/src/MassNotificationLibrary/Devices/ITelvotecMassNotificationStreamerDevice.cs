using System.Runtime.InteropServices;
using CommonLibrary.Utilities;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// A mass notification unit that also streams audio; StreamPort is the unit's audio stream port.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecMassNotificationStreamerDevice : IMassNotificationDevice
    {
        int StreamPort { get; }
        IVpnTranscieverStatistics StreamDataStats { get; }
    }
}
