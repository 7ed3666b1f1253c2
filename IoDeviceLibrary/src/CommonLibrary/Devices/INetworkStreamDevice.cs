/*
 * Declares a socket network device that can also send raw bytes from a buffer.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface INetworkStreamDevice : INetworkSocketDevice, IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        int Send(byte[] dataToSend, int dataLength);
    }
}
