using System.Runtime.InteropServices;

using CommonControls.UserControls;

using PanTiltLibrary.Devices;

namespace PanTiltControls.UserControls
{
    /// <summary>
    /// A control bound to a pan-tilt device; PanTilt is its Device seen as a pan-tilt device.
    /// </summary>
    [ComVisible(false)]
    public interface IPanTiltUserControl : IDeviceUserControl
    {
        IPanTiltDevice PanTilt { get; set; }
    }
}
