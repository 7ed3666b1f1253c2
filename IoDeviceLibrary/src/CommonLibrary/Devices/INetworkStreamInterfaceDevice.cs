/*
 * Declares a streaming network interface device with socket, protocol, multicast and
 * data-statistics settings plus send and connect calls.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface INetworkStreamInterfaceDevice : ICommunicationsDevice, IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }
        string RemoteIpAddress { get; set; }
        int RemotePort { get; set; }
        NetworkProtocolType NetworkProtocol { get; set; }
        int SocketTimeOut { get; set; }
        int SendBufferSize { get; set; }
        string MacAddress { get; set; }
        int WebPagePort { get; set; }
        int MulticastTimeToLive { get; set; }
        int MulticastAdapterIndex { get; set; }
        IVpnTranscieverStatistics DataStats { get; }
        void Connect(string ipAddress, int port);
        int Send(byte[] dataToSend, int dataLength);
        bool Equals(INetworkStreamInterfaceDevice value);
    }
}
