using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// A laser driven through a control interface: the Priletra-Systems and TELVOTEC lasers.
    /// </summary>
    [ComVisible(false)]
    public interface ILaserDevice : IControlInterfaceDevice
    {
    }
}
