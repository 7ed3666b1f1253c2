/*
 * Control contract that holds a settable location device.
 */
using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
    public interface ILocationDeviceUserControl 
    {
        ILocationDevice LocationDevice { get; set; }
    }
}
