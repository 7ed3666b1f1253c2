/*
 * Contract for a device navigator that carries a device manager and raises events for connect
 * toggling, configuration, multicast subscription changes and list management.
 */
using CommonControls.UserControls.DeviceManagers;
using System;

namespace CommonControls.UserControls.DeviceNavigators
{
    public interface IDeviceNavigator : IDeviceManagerUserControl
    {

        event EventHandler SelectedDeviceConnectToggle;
        event EventHandler SelectedDeviceConfigure;
        event EventHandler ChangeMulticastGroupSubscription;
        event EventHandler ManageDeviceList;
    }
}
