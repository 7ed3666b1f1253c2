using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    /// <summary>
    /// A TELVOTEC network audio unit that also carries a pan-tilt part (TelvotecPanTiltDevice).
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecPanTiltDevice : ITelvotecNetworkDevice, ITelvotecNetworkAudioDevice
    {
    }
}
