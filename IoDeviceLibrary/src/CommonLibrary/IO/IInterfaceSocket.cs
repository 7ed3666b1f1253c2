/*
 * Declares a socket interface port with protocol, buffer, timeout, multicast, blocking and
 * loopback settings.
 */
using System.Net;
using System.Runtime.InteropServices;
using CommonLibrary.BaseTypes;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public interface IInterfaceSocket : IInterfacePort
    {
        bool Loopback { get; set; }
        NetworkProtocolType NetworkProtocol { get; set; }
        int SocketTimeOut { get; set; }
        int SendBufferSize { get; set; }
        int SendTimeOut { get; set; }
        int ReceiveBufferSize { get; set; }
        int ReceiveTimeOut { get; set; }
        EndPoint LocalEndPoint { get; }
        /// <summary>
        /// Can be set as an end point object or, through the next two members, as separate address
        /// and port.
        /// </summary>
        NetworkDeviceEndPoint RemoteEndPoint { get; set; }
        string RemoteIpAddress { get; set; }
        int RemotePort { get; set; }
        int MulticastTimeToLive { get; set; }
        int MulticastAdapterIndex { get; set; }
        bool Blocking { get; set; }
        void Connect(string ipAddress, int port);
    }
}
