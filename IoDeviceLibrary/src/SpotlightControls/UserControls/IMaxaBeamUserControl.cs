/*
 * Contract for a UI control bound to a settable MaxaBeam device.
 */
using CommonControls.UserControls;
using SpotlightLibrary.Devices;
using System.Runtime.InteropServices;

namespace SpotlightControls.UserControls
{
    [ComVisible(false)]
    public interface IMaxaBeamUserControl : IDeviceUserControl
    {
        IMaxaBeamDevice MaxaBeam { get; set; }
    }
}
