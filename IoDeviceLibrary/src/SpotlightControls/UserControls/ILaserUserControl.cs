/*
 * Contract for a UI control bound to a settable laser device.
 */
using CommonControls.UserControls;
using SpotlightLibrary.Devices;
using System.Runtime.InteropServices;

namespace SpotlightControls.UserControls
{
    [ComVisible(false)]
    public interface ILaserUserControl : IDeviceUserControl
    {
        ILaserDevice Laser { get; set; }
    }
}
