/*
 * Control contract holding a settable BarixStreamingDevice instance, with no base interface.
 */
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;

namespace AudioStreamerControls.UserControls
{
    [ComVisible(false)]
    public interface IBarixUserControl
    {
        BarixStreamingDevice BarixDevice { get; set; }
    }
}
