using MassNotificationLibrary.Devices;
using System.Runtime.InteropServices;
using CommonControls.UserControls;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Specifies the infrastructure for displaying controls for a Mass Notification device in a Windows Form user control.
    /// </summary>
    [ComVisible(false)]
    public interface IMassNotificationUserControl : IDeviceUserControl
    {
        /// <summary>
        /// Settable so the hosting form can attach or swap the device the control displays.
        /// </summary>
        IMassNotificationDevice MassNotifier { get; set; }
    }
}
