using CommonControls.UserControls;
using ObneVex.Devices;
using System.Runtime.InteropServices;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// Gives every Telvotec user control the device it edits through the Telvotec property.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecUserControl : IDeviceUserControl, IUserControlBase
    {
        ITelvotecBase Telvotec { get; set; }
    }

}
