using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace AudioAmplifierLibrary.Devices
{
    /// <summary>
    /// An audio amplifier reached over the network: the amplifier contract plus the network device contract.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioAmplifierNetworkDevice : IAudioAmplifierDevice, INetworkDevice
    {
    }

    /// <summary>
    /// Column indexes of a network device's row in a device list view (ToStringArray).
    /// </summary>
    [ComVisible(false)]
    public enum ListViewDeviceItemIndexes
    {
        Description = 0,
        IpAddress = 1,
        Port = 2,
        MacAddress = 3,
        SerialNumber = 4,
        VendorName = 5,
        VendorUrl = 6
    }
}
