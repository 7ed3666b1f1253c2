using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// Audio streamer that sends one stream to a list of multicast end points.
    /// </summary>
    [ComVisible(false)]
    public interface IMulticastAudioStreamDevice : IMulticastStreamDevice, IAudioStreamerDevice
    {
    }
}
