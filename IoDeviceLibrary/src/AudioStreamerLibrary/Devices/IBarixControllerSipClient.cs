using System.Runtime.InteropServices;
using AudioStreamerLibrary.Protocol.Barix.SipClient.Responses;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// Controller of a Barix device running the SIP client firmware: its registration state and
    /// its input, output and relay states.
    /// </summary>
    [ComVisible(false)]
    public interface IBarixControllerSipClient : IAudioControllerDevice
    {
        string UserId { get; }
        BarixSipClientResponse.ConnectionStateType SipConnectionState { get; }
        byte Inputs { get; }
        byte Outputs { get; }
        byte Relays { get; }

        void QueryDeviceInfo();
    }
}
