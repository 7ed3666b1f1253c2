/*
 * Lists mass notification device kinds; the single member has value 0.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Devices
{
    [ComVisible(false)]
    public enum MassNotificationDeviceTypes
    {
        TELVOTEC_Mass_Notification = 0
    }
}
