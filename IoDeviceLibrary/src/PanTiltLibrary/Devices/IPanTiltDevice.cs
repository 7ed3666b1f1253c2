using System.Runtime.InteropServices;

using CommonLibrary.Devices;

namespace PanTiltLibrary.Devices
{
    /// <summary>
    /// A pan-tilt controller reached over the network: the controller calls of IPanTiltController
    /// plus the connection, statistics and settings of a network control device.
    /// </summary>
    [ComVisible(false)]
    public interface IPanTiltDevice : IPanTiltController, INetworkControlDevice, INetworkSocketDevice
    {
    }
}
