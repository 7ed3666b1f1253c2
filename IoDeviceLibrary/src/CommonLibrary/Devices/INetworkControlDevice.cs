using System.Runtime.InteropServices;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A network device driven by commands over a control socket.
    /// </summary>
    [ComVisible(false)]
    public interface INetworkControlDevice : INetworkDevice, IControlDevice
    {
    }
}
