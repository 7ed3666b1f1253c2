using System.Runtime.InteropServices;

namespace AudioAmplifierLibrary.Simulators
{
    /// <summary>
    /// The audio amplifier simulator on a network listener.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioAmplifierSimulatorNetwork
    {
    }

    /// <summary>
    /// The audio amplifier simulator on a serial listener.
    /// </summary>
    [ComVisible(false)]
    public interface IAudioAmplifierSimulatorSerial
    {
    }
}
