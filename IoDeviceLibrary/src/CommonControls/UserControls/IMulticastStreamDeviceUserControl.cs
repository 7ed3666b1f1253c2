/*
 * Device control that also holds a multicast stream device, beside its inherited Device.
 */
using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
    public interface IMulticastStreamDeviceUserControl : IDeviceUserControl
    {
        IMulticastStreamDevice MulticastStreamDevice { get; set; }
    }
}
