using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace AudioAmplifierLibrary.Devices
{
    /// <summary>
    /// An audio amplifier on a serial line: the amplifier contract plus the serial device contract.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioAmplifierSerialDevice : IAudioAmplifierDevice, ISerialDevice
    {
    }
}
