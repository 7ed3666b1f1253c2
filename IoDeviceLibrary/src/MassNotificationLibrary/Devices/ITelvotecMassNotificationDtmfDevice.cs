using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// A mass notification unit controlled through a DTMF audio channel.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecMassNotificationDtmfDevice : IMassNotificationDevice
    {
    }
}
