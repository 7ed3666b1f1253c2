/*
 * Device control that also holds a network stream device, beside its inherited Device.
 */
using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
  public  interface INetworkStreamDeviceUserControl : IDeviceUserControl
    {
        INetworkStreamDevice NetworkStreamDevice { get; set; }
    }
}
