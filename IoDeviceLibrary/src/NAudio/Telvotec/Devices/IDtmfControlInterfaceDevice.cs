/*
 * Extends the control interface device contract with read-write network settings for reaching the
 * remote unit: how it is addressed, which protocol carries its traffic, and how the socket is
 * timed and buffered.
 */
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;

namespace NAudio.Telvotec.Devices
{
    /// <summary>
    /// A control device reached through a DTMF audio channel (DtmfControlInterfaceDevice).
    /// </summary>
    [ComVisible(false)]
    public interface IDtmfControlInterfaceDevice : IControlInterfaceDevice
    {
        string MacAddress { get; set; }
        int WebPagePort { get; set; }
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }
        string RemoteIpAddress { get; set; }
        int RemotePort { get; set; }
        NetworkProtocolType NetworkProtocol { get; set; }
        int SocketTimeOut { get; set; }
        int SendBufferSize { get; set; }
    }
}
