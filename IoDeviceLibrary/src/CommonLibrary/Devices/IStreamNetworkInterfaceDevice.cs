/*
 * Declares a stream network interface device with socket and endpoint settings, raw sending and
 * connect.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface IStreamNetworkInterfaceDevice : ICommunicationsDevice, IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }
        string RemoteIpAddress { get; set; }
        int RemotePort { get; set; }
        NetworkProtocolType NetworkProtocol { get; set; }
        int SocketTimeOut { get; set; }
        int SendBufferSize { get; set; }
        string MacAddress { get; set; }
        int WebPagePort { get; set; }
        void Connect(string ipAddress, int port);
        int Send(byte[] dataToSend, int dataLength);
        bool Equals(IStreamNetworkInterfaceDevice value);
    }
}
