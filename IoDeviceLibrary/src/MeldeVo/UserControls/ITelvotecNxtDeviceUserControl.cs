using ObneVex.Devices;
using System.Runtime.InteropServices;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// A user control bound to one TelvotecNxtDevice on top of the Telvotec base.
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecNxtDeviceUserControl : ITelvotecUserControl
    {
        TelvotecNxtDevice TelvotecNxtDevice { get; set; }
    }

}
