using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// A MaxaBeam spotlight reached over a network socket.
    /// </summary>
    [ComVisible(false)]
    public interface IMaxaBeamNetworkDevice : IMaxaBeamDevice, INetworkControlDevice, INetworkSocketDevice
    {
    }
}
