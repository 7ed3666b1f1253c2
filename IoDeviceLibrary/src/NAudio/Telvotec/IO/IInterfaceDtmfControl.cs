using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;

namespace NAudio.Telvotec.IO
{
    /// <summary>
    /// A DTMF audio channel as the devices drive it (DtmfControlInterfaceDevice, the mass notification DTMF device):
    /// its network link and its connect call.
    /// </summary>
    [ComVisible(false)]
    public interface IInterfaceDtmfControl : IInterfacePort
    {
        bool Loopback { get; set; }
        NetworkProtocolType NetworkProtocol { get; set; }
        int SocketTimeOut { get; set; }
        int SendBufferSize { get; set; }
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }
        string RemoteIpAddress { get; set; }
        int RemotePort { get; set; }
        void Connect(string ipAddress, int port);
    }
}
