/*
 * Contract for a UI control bound to a settable spotlight device.
 */
using CommonControls.UserControls;
using SpotlightLibrary.Devices;
using System.Runtime.InteropServices;

namespace SpotlightControls.UserControls
{
    [ComVisible(false)]
    public interface ISpotlightUserControl : IDeviceUserControl
    {
        ISpotlightDevice Spotlight { get; set; }
    }
}
