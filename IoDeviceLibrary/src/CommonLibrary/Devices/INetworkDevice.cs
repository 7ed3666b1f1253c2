/*
 * Declares a network-addressed device with a MAC address, web page port, local and remote end
 * points, and equality checks against devices and discovery responses.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
    [ComVisible(false)]
    public interface INetworkDevice : ICommunicationsDevice, IXmlSerializable, IDisposable, IJsonSerializable, INotifyPropertyChanged
    {
        string MacAddress { get; set; }
        int WebPagePort { get; set; }
        EndPoint LocalEndPoint { get; }
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }
        string RemoteIpAddress { get; set; }
        int RemotePort { get; set; }
        void Connect(string ipAddress, int port);
        /// <summary>
        /// These overloads win over Object.Equals only when the argument is statically typed as
        /// INetworkDevice or IDiscoveryResponse; an argument typed as object goes to Object.Equals.
        /// </summary>
        bool Equals(INetworkDevice value);
        bool Equals(IDiscoveryResponse value);
    }
}
