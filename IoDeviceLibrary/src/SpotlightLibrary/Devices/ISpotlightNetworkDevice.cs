using System.Runtime.InteropServices;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// A spotlight reached over the network.
    /// </summary>
    [ComVisible(false)]
    public interface ISpotlightNetworkDevice : ISpotlightDevice
    {
    }
}
