/*
 * Two contracts: one for a control holding a settable device manager, and one for a multicast
 * manager control that adds default group, address, port and enabled settings and an option
 * loader.
 */
using CommonLibrary.Devices;

namespace CommonControls.UserControls.DeviceManagers
{
    public interface IDeviceManagerUserControl 
    {
        IDeviceManager DeviceManager { get; set; }
    }

    public interface IMulticastStreamManager :IDeviceManagerUserControl
    {
        int MulticastEndPointCount { get; }
        bool DefaultMulticastEnabledState { get; set; }
        string DefaultMulticastGroupName { get; set; }
        string DefaultMulticastIpAddress { get; set; }
        int DefaultMulticastPort { get; set; }
        void LoadOptionSettings();
    }
}
