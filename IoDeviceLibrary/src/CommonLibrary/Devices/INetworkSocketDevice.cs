/*
 * Declares a network device reached over a socket, adding protocol choice, socket timeout and send
 * buffer size to INetworkDevice.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface INetworkSocketDevice : INetworkDevice, IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        NetworkProtocolType NetworkProtocol { get; set; }
        int SocketTimeOut { get; set; }
        int SendBufferSize { get; set; }
    }
}
