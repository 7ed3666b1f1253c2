using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Devices;

namespace NAudio.Telvotec.Devices
{
    /// <summary>
    /// An audio streamer joined with its control channel: it plays streams, takes control
    /// commands and sets its volume.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioCompositeDevice : IAudioStreamerDevice, INetworkControlDevice, IVolumeDevice
    {
        ExstreamerFirmwareType ExstreamerFirmware { get; }
        ReadOnlyCollection<string> StreamSources { get; }
        AddressConfigurationType DhcpConfiguration { get; }
    }
}
