using System.Runtime.InteropServices;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// A laser reached over the network: where it is reached and its web page.
    /// </summary>
    [ComVisible(false)]
    public interface ILaserNetworkDevice : ILaserDevice
    {
        string RemoteIpAddress { get; set; }

        int RemotePort { get; set; }

        string MacAddress { get; set; }

        int WebPagePort { get; set; }
    }
}
