using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.BaseTypes;
using NAudio.Telvotec.Dsp;
using System.Text;
using System.Collections;
using NAudio.Wave;

namespace NAudio.Telvotec.IO
{
    /// <summary>
    /// Class definition for the InterfaceDtmf object.
    /// </summary>
    [XmlRoot("InterfaceDtmf")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class InterfaceDtmf : InterfacePort, IInterfaceDtmf
    {
        #region Protected Members

        /// <summary>
        /// Stores the name of this class.
        /// </summary>
        //
        private const string className = "InterfaceDtmf";

        /// <summary>
        /// Stores the default description for this interface.
        /// </summary>
        //
        private const string DEFAULT_DESCRIPTION = "DTMF audio interface";

        /// <summary>
        /// Stores the default send/receive timeout, in milliseconds.
        /// </summary>
        //
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;//milliseconds

        /// <summary>
        /// Stores the default send/receive buffer size, in bytes.
        /// </summary>
        //
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Stores the default network protocol type.
        /// </summary>
        //
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

        /// <summary>
        /// Stores the default time-to-live value for multicast messages.
        /// </summary>
        private const int DEFAULT_MULTICAST_TTL = 64;

        /// <summary>
        /// Stores the XML element name for the remote IP address.
        /// </summary>
        //
        protected const string XML_RemoteIpAddress = "IpAddress";

        /// <summary>
        /// Stores the XML element name for the remote port.
        /// </summary>
        //
        protected const string XML_RemotePort = "Port";

        /// <summary>
        /// Stores the XML element name for the network protocol.
        /// </summary>
        //
        protected const string XML_NetworkProtocol = "Protocol";

        /// <summary>
        /// Stores the XML element name for the socket time out.
        /// </summary>
        //
        protected const string XML_SocketTimeOut = "SocketTimeout";

        /// <summary>
        /// Stores the XML element name for the send/receive buffer size.
        /// </summary>
        /// 
        protected const string XML_SendBufferSize = "Buffer";

        /// <summary>
        /// Stores the XML element name for the multicast time-to-live setting.
        /// </summary>
        protected const string XML_MulticastTimeToLive = "MTTL";

        /// <summary>
        /// Stores the socket time-to-live value.
        /// </summary>
        private int multicastTimeToLive;

        /// <summary>
        /// Stores a value indicating whether or not to use a local loopback interface.
        /// </summary>
        //
        private bool loopback;

        /// <summary>
        /// Stores a token for thread synchronization with asynchronous data receipt.
        /// </summary>
        //
        protected Object ReceiveLock;

        /// <summary>
        /// Stores a token for thread synchronization with asynchronous data send.
        /// </summary>
        //
        protected Object SendLock;

        /// <summary>
        /// Stores the network socket.
        /// </summary>
        //
        private Socket socket;

        /// <summary>
        /// Stores the network protocol type: TCP or UDP.
        /// </summary>
        //
        private NetworkProtocolType networkProtocol;

        /// <summary>
        /// Storss the remote end point.
        /// </summary>
        //
        private NetworkDeviceEndPoint remoteEndPoint;

        /// <summary>
        /// Stores the send/receive socket time out, in milliseconds.
        /// </summary>
        //
        private int socketTimeOut;

        /// <summary>
        /// Stores the send/receive buffer size, in bytes.
        /// </summary>
        //
        private int sendBufferSize;

        /// <summary>
        /// Stores a callback object for send commands.
        /// </summary>
        //
        private AsyncCallback asyncSendCallback;

        /// <summary>
        /// Stores a callback object for data receive.
        /// </summary>
        //
        private AsyncCallback asyncReceiveCallback;

        /// <summary>
        /// Stores a thread synchronzation lock for asynchronous send.
        /// </summary>
        //
        private ManualResetEvent sendDone;


        /// <summary>
        /// Stores a thread synchronzation lock for asynchronous connect.
        /// </summary>
        //
        private ManualResetEvent connectDone;

        /// <summary>
        /// Gets or sets the network interface socket.
        /// </summary>
        //
        [XmlIgnore]
        protected Socket Socket
        {
            get
            {
                return socket;
            }
            set
            {
                // The socket may only be swapped while disconnected, so callers must Close()
                // before assigning it, as Reconnect() does.
                if (Connected)
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (Socket). Call Close() first.");

                socket = value;
            }
        }

        #endregion

        #region IInterfacePort Members

        /// <summary>
        /// Gets the number of bytes sent across the interface.
        /// </summary>
        //
        [XmlIgnore]
        public int BytesSent { get; protected set; }


        /// <summary>
        /// Gets or sets a flag indicating whether or not to use a local loopback interface.
        /// </summary>
        //
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                return loopback;
            }
            set
            {
                // Setting the same value raises no change notification. The other property setters
                // follow the same rule.
                if (loopback == value)
                    return;

                loopback = value;
                OnPropertyChanged("Loopback");
            }
        }

        /// <summary>
        /// Gets or sets the network protocol type for this interface.
        /// </summary>
        //
        [XmlElement(XML_NetworkProtocol, IsNullable = false)]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                return networkProtocol;
            }
            set
            {
                if (networkProtocol == value)
                    return;

                setNetworkProtocol(value);
                OnPropertyChanged("NetworkProtocol");
            }
        }

        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                // A loopback interface is bound with Bind() and never connected, so it counts as
                // connected once bound; a remote link counts only while the socket reports
                // Connected.
                if (Socket == null)
                    return false;

                if (Loopback)
                    return Socket.IsBound;

                return Socket.Connected;
            }
        }

        /// <summary>
        /// Gets or sets the send/receive socket time out, in milliseconds.
        /// </summary>
        //
        [XmlElement(XML_SocketTimeOut, IsNullable = false)]
        public int SocketTimeOut
        {
            get
            {
                return socketTimeOut;
            }
            set
            {
                if (Connected)
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (TimeOut). Call Close() first.");

                // Changes are rejected while connected because the timeout is applied only when
                // the socket is created.
                if (socketTimeOut == value)
                    return;

                socketTimeOut = value;
                OnPropertyChanged("SocketTimeOut");
            }
        }

        /// <summary>
        /// Gets or sets the send/receive buffer size, in bytes.
        /// </summary>
        //
        [XmlElement(XML_SendBufferSize, IsNullable = false)]
        public int SendBufferSize
        {
            get
            {
                return sendBufferSize;
            }
            set
            {
                // Applied only in OpenConnection, so a change takes effect after the next connect.
                if (Connected)
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (SendBufferSize). Call Close() first.");

                if (sendBufferSize == value)
                    return;

                sendBufferSize = value;
                OnPropertyChanged("SendBufferSize");
            }
        }

        /// <summary>
        /// Gets or sets the network device endpoint.
        /// </summary>
        //
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                return remoteEndPoint;
            }
            set
            {
                if (remoteEndPoint == value)
                    return;

                setRemoteEndPoint(value);
                OnPropertyChanged("RemoteEndPoint");
            }
        }

        /// <summary>
        /// Gets or sets the IP address of the remote host, as a string.
        /// </summary>
        //
        [XmlElement(XML_RemoteIpAddress, IsNullable = false)]
        public virtual string RemoteIpAddress
        {
            get
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + "::RemoteIpAddress.get: networkDeviceEndPoint == null");
                    return string.Empty;
                }

                return RemoteEndPoint.AddressString;
            }
            set
            {
                // With no end point, the value is dropped and only a warning is traced.
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + "::RemoteIpAddress.set: networkDeviceEndPoint == null");
                }
                else if (RemoteEndPoint.AddressString != value)
                {
                    setRemoteIpAddress(value);
                    OnPropertyChanged("RemoteIpAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the IP remote port to connect to.
        /// </summary>
        //
        [XmlElement(XML_RemotePort, IsNullable = false)]
        public virtual int RemotePort
        {
            get
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + "::Port.get: networkDeviceEndPoint == null");
                    return -1;
                }

                return RemoteEndPoint.Port;
            }
            set
            {
                // With no end point, the port is dropped and only a warning is traced.
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + "::Port.set: networkDeviceEndPoint == null");
                }
                else if (RemoteEndPoint.Port != value)
                {
                    setRemotePort(value);
                    OnPropertyChanged("RemotePort");
                }
            }
        }

        /// <summary>
        /// Gets or sets the multicast time-to-live value.
        /// </summary>
        [XmlElement(XML_MulticastTimeToLive, IsNullable = false)]
        public int MulticastTimeToLive
        {
            get => multicastTimeToLive;
            set
            {
                if (multicastTimeToLive == value)
                    return;

                multicastTimeToLive = value;

                if (Socket != null)
                {
                    // Applied immediately when a socket exists, so a change takes effect without
                    // reconnecting.
                    Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, multicastTimeToLive);
                }

                OnPropertyChanged("MulticastTimeToLive");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the InterfaceDtmf class.
        /// </summary>
        //
        public InterfaceDtmf()
            : base()
        {
            string methodName = "::InterfaceDtmf()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.CONSTRUCT, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the InterfaceDtmf class.
        /// </summary>
        //
        public InterfaceDtmf(IInterfaceDtmf interfaceDtmf)
            : base((IInterfacePort)interfaceDtmf)
        {
            string methodName = "::InterfaceDtmf()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.CONSTRUCT, className + methodName);

            // The properties are copied in order. RemoteEndPoint copies address and port values
            // rather than sharing the source's end point.
            Loopback = interfaceDtmf.Loopback;
            NetworkProtocol = interfaceDtmf.NetworkProtocol;
            RemoteEndPoint = interfaceDtmf.RemoteEndPoint;
            SendBufferSize = interfaceDtmf.SendBufferSize;
            SocketTimeOut = interfaceDtmf.SocketTimeOut;
        }

        /// <summary>
        /// Connects to the specified IP address, as a string, and port, for DTMF dialling.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        //
        public virtual void Connect(string ipAddress, int port)
        {
            string methodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            RemoteIpAddress = ipAddress;
            RemotePort      = port;

            Connect();
        }

        /// <summary>
        /// Closes the connection, releases the socket and connects again.
        /// </summary>
        //
        public override void Reconnect()
        {
            string methodName = "::Reconnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            // Close must come first: the Socket setter throws while Connected is still true.
            Close(@"reconnect");
            Socket = null;
            // Forces a collection so the released socket's resources are reclaimed before the new
            // connection is opened.
            GC.Collect();

            Connect();
        }

        //===========================================================================
        //IDisposable Members
        //===========================================================================

        /// <summary>
        /// Releases all unmanaged resources used by this class.
        /// </summary>
        //
        public override void Dispose()
        {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            if (Disposed)
                return;

            base.Dispose();
            if (Socket != null)
            {
                Socket.Dispose();
                Socket = null;
            }
        }

        /// <summary>
        /// Sends the specified bytes across the interface.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        //
        public override int Write(byte[] buffer, int offset, int count)
        {
            string methodName = "::Write";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

            // Records the count from the last write only: the full count on success, 0 on any send
            // failure, or -1 when there is no socket.
            BytesSent = sendSynchronously(buffer, offset, count);
            return BytesSent;
        }

        /// <summary>
        /// Converts this object to its XML string representation.
        /// </summary>
        /// <param name="writer"></param>
        //
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

            //
            //Write all the elements required to construct an class of this type.
            //
            base.WriteXml(writer);
            // The element names match the cases in ParseXml, so a written document reads back into
            // the same settings.
            WriteString(writer, XML_RemoteIpAddress, RemoteIpAddress);
            // A missing end point is written as -1, which OpenConnection rejects when the settings
            // are loaded and used.
            WriteString(writer, XML_RemotePort, RemotePort.ToString());
            WriteString(writer, XML_NetworkProtocol, NetworkProtocol.ToString());
            WriteString(writer, XML_SocketTimeOut, SocketTimeOut.ToString());
            WriteString(writer, XML_SendBufferSize, SendBufferSize.ToString());
            WriteString(writer, XML_MulticastTimeToLive, MulticastTimeToLive.ToString());
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Initializes class member variables to default values.
        /// </summary>
        //
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.CONSTRUCT, className + methodName);

            base.InitializeProperties();
            Description             = DEFAULT_DESCRIPTION;
            socket                  = null;
            // Starts as unknown, which makes OpenConnection refuse to connect until a protocol is
            // chosen.
            networkProtocol         = CommonLibrary.IO.NetworkProtocolType.unknown;
            socketTimeOut           = DEFAULT_SOCKET_TIMEOUT;
            sendBufferSize          = DEFAULT_SOCKET_SEND_BUFFER_SIZE;
            loopback                = false;
            // A default end point always exists, so the address and port properties can be set
            // before any connection.
            remoteEndPoint          = new NetworkDeviceEndPoint();
            asyncSendCallback       = new AsyncCallback(onAsyncDataSend);
            asyncReceiveCallback    = new AsyncCallback(onAsynDataReceive);
            BytesSent               = 0;
            // Must match the XmlRoot name so that reading stops at this class's closing element.
            ReadXmlEndElementName   = className;
            ReceiveLock             = new Object();
            SendLock                = new Object();
            multicastTimeToLive     = DEFAULT_MULTICAST_TTL;
            var dtmfGenerator = new NAudio.Telvotec.Dsp.DtmfGenerator();

            // Each key is added by casting its index, which assumes DtmfKeys values run from 0
            // without gaps.
            var names = Enum.GetNames(typeof(DtmfKeys));
            for (int i = 0; i < names.Length; i++)
                dtmfGenerator.AddDtmfKey((DtmfKeys)i);
        }

        /// <summary>
        /// Opens a connection to the remote host using the specified IP address and port.
        /// </summary>
        //
        protected override void OpenConnection()
        {
            string methodName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            //test valid ip address
            //
            if (string.IsNullOrEmpty(RemoteIpAddress))
            {
                throw new ArgumentNullException("Invalid RemoteIpAddress.");
            }

            // Ports 0 through 65535 are accepted. RemotePort returns -1 when there is no end
            // point, which this check rejects.
            if ((RemotePort < 0) || (RemotePort > UInt16.MaxValue))
            {
                throw new ArgumentOutOfRangeException("Invalid RemotePort.");
            }

            // InitializeProperties leaves the protocol unknown, so a protocol must be set or
            // loaded before connecting.
            if (NetworkProtocol == NetworkProtocolType.unknown)
            {
                throw new ArgumentOutOfRangeException("Invalid NetworkProtocol.");
            }

            //make sure the connection is not open first
            //
            string error = string.Empty;
            // These checks run after the address, port and protocol checks, so a disposed object
            // with bad settings reports the argument error first.
            if (Disposed)
            {
                error = "Object was previously disposed.";
                throw new ObjectDisposedException(error);
            }

            if (Connected)
            {
                error = "Connect cannot be called when socket is connected. Call Reconnect().";
                throw new InvalidOperationException(error);
            }

            //dispose socket if needed
            //
            if (Socket != null)
            {
                error = ": The socket was not disposed for the remote host at " + RemoteIpAddress + ":" + RemotePort.ToString() + ". ";
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + error);
                Socket.Dispose();
                Socket = null;
            }

            //create socket
            //
            if (NetworkProtocol == NetworkProtocolType.TCP)
            {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Closing the socket waits up to 1 second for unsent TCP data before discarding
                // it.
                Socket.LingerState = new LingerOption(true, 1);
            }
            else
            {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            }

            //setup socket features
            //
            Socket.SendBufferSize   = SendBufferSize;
            // Sends block, but only for SocketTimeOut milliseconds, because the same value bounds
            // the send and receive timeouts.
            Socket.Blocking         = true;
            Socket.SendTimeout      = SocketTimeOut;
            Socket.ReceiveTimeout   = SocketTimeOut;

            //connect/bind to this host, server side use ReceiveFrom and client side use the send SendTo
            //
            if (Loopback)
            {
                //test local loopback connection
                //
                if (RemoteEndPoint == null || !IsLoopbackIpAddress(RemoteEndPoint.Address))
                {
                    error = ": Remote endpoint is not a local address: " + RemoteEndPoint.ToString() + ".";
                    RemoteEndPoint = new NetworkDeviceEndPoint(IPAddress.Any, RemotePort);
                    error += " Setting to IPAddress.Any: " + RemoteEndPoint.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + error);
                }

                Socket.Bind(RemoteEndPoint);
            }
            else
            {
                if (connectDone == null)
                {
                    connectDone = new ManualResetEvent(false);
                }

                // The socket and the wait handle travel in a two-element state array, which
                // connectCallback checks for length 2.
                Socket.BeginConnect(RemoteEndPoint, new AsyncCallback(connectCallback), new object[] { Socket, connectDone });
                // Blocks for at most SocketTimeOut milliseconds (3000 by default). The callback
                // may wake it early, or the wait may simply time out; either way the Connected
                // check below decides the outcome.
                waitForResetEventAsyncConnectDone(SocketTimeOut);
            }

            //report
            //
            if (!Connected)
            {
                // Builds the message text from the timeout. For example, 3000 ms becomes 3.00
                // seconds with the "f02" format.
                float seconds = SocketTimeOut / 1000.0f;
                string emsg = @"The connection attempt failed because the connected party did not properly respond after " + seconds.ToString(@"f02") + @" seconds.";
                // Releases the half-opened socket before throwing, so a later Connect does not
                // find a leftover socket.
                Close(emsg);
                error = @"Failed to create a " + NetworkProtocol.ToString() + @" network connection to the remote host at "
                       + RemoteIpAddress + ":" + RemotePort.ToString() + @". " + emsg;
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": " + error);
                throw new TimeoutException(error);
            }

            string multicast = string.Empty;
            // Multicast is detected from the first octet only. Joining the group is best effort: a
            // failure is logged and the connection still succeeds.
            if (IsMulticastIpAddress(RemoteEndPoint.Address))
            {
                multicast = @"multicast ";

                try
                {
                    // The group is joined on the interface the socket is bound to. The cast
                    // assumes LocalEndPoint is an IPv4 endpoint, which holds because the socket is
                    // always created as InterNetwork.
                    var multicastOption = new MulticastOption(RemoteEndPoint.Address, ((IPEndPoint)Socket.LocalEndPoint).Address);
                    Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, multicastOption);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": " + ex.ToString());
                }

                //
                //NOTE: For Windows 2000 and greater and IPv4, a client application may bind more than once to the same UDP port as long as every bind comes before any sends.
                //

                Socket.DontFragment = true;
                // Applies the configured hop limit to the multicast traffic; the property setter
                // also updates it on a live socket.
                Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, MulticastTimeToLive);
            }

            error = @": Successfully created a " + multicast + NetworkProtocol.ToString() + @" network connection to the remote host at " + RemoteIpAddress + ":" + RemotePort.ToString() + @". ";
            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)Debugging.LogLevel.SUCCESS, className + methodName + error);
        }

        /// <summary>
        /// Closes the network connection to the remote host.
        /// </summary>
        /// <param name="reason"></param>
        //
        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            if (Disposed)
                return;

            try
            {
                if (Socket != null)
                {
                    // Shutdown applies only to connected TCP sockets. UDP and bound loopback
                    // sockets go straight to Close.
                    if (Socket.Connected)
                    {
                        if (NetworkProtocol == NetworkProtocolType.TCP)
                            Socket.Shutdown(SocketShutdown.Both);
                    }

                    // Close takes a timeout that bounds how long queued data may still be sent
                    // before the socket is released.
                    Socket.Close(50);
                    Socket.Dispose();
                    // Assigns the field directly, bypassing the setter, which would throw if
                    // Connected still read true.
                    socket = null;
                }
            }
            catch
            {
                //
                //failed to close, but socket will be disposed anyway
                //
            }

            //trace warning if socket connection did not close
            //
            if (Connected)
            {
                string error = @": Closed the " + NetworkProtocol.ToString() + @" network connection to the remote host at " + RemoteIpAddress + ":" + RemotePort.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Stop, (int)Debugging.LogLevel.DETAIL, className + methodName + error);
            }
        }

        protected override void AssertConnection()
        {
            string methodName = "::AssertConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            // A missing socket raises a SocketException with no specific code.
            if (Socket == null)
                throw new SocketException();

            // 10057 is the Winsock "socket is not connected" code. It is raised for an unconnected
            // remote link or an unbound loopback socket.
            if (Loopback == false && Socket.Connected == false)
                throw new SocketException(10057);

            if (Loopback == true && Socket.IsBound == false)
                throw new SocketException(10057);
        }

        /// <summary>
        /// Returns a value indicating whether or not the host is local.
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        //
        protected bool IsLocalIpAddress(string host)
        {
            string methodName = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            try
            {
                //get host IP addresses...
                var hostIPs = Dns.GetHostAddresses(host);

                //get local IP addresses...
                var localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                //test if any host IP equals to any local IP or to localhost...
                foreach (var hostIP in hostIPs)
                {
                    //is localhost?
                    if (IPAddress.IsLoopback(hostIP)) return true;

                    //is local address?
                    foreach (var localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP)) return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": " + ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Returns a value indicating whether or not the IP address is a multicast address.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        //
        protected bool IsMulticastIpAddress(IPAddress ipAddress)
        {
            string methodName = "::IsMulticastIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            var ipBytes = ipAddress.GetAddressBytes();
            // Shorter byte arrays are rejected. A 16-byte IPv6 address passes this check and is
            // tested only on its first byte.
            if (ipBytes == null || ipBytes.Length < 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.LogErrorLevel.CRITICAL, className + methodName + ": address == null || address.Length < 4");
                return false;
            }

            //Multicast addresses fall in the range 224.0.0.0 to 239.255.255.255 inclusive.
            if ((ipBytes[0] > 223) && (ipBytes[0] < 240))
                return true;

            return false;
        }

        /// <summary>
        /// Returns a value indicating whether or not the IP address is a loopback address.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        //
        protected bool IsLoopbackIpAddress(IPAddress ipAddress)
        {
            string methodName = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            try
            {
                // IPAddress.Any and any address of this host also count as loopback, so binding to
                // them is allowed. A DNS failure is logged and treated as not local.
                if (IPAddress.IsLoopback(ipAddress)) return true;
                if (ipAddress == IPAddress.Any) return true;

                //get local IP addresses...
                var localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                //is local address?
                foreach (var localIP in localIPs)
                {
                    if (ipAddress.Equals(localIP)) return true;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": " + ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Parses the specified XML reader for information supported by this overload of the constructor.
        /// </summary>
        /// <param name="reader"></param>
        //
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            string strval = string.Empty;
            switch (reader.Name)
            {
                case XML_RemoteIpAddress:
                    RemoteIpAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.COMM, className + methodName + @": " + reader.Name + ": " + RemoteIpAddress);
                    break;

                case XML_RemotePort:
                    strval = GetXmlText(reader);
                    // int.Parse throws FormatException on non-numeric text, which aborts reading
                    // the document.
                    RemotePort = int.Parse(strval);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.COMM, className + methodName + @": " + reader.Name + ": " + strval);
                    break;

                case XML_NetworkProtocol:
                    strval = GetXmlText(reader);
                    // Enum.Parse is case-sensitive. It accepts the names written by WriteXml and
                    // also numeric strings.
                    NetworkProtocol = (NetworkProtocolType)Enum.Parse(typeof(NetworkProtocolType), strval);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.COMM, className + methodName + @": " + reader.Name + ": " + strval);
                    break;

                case XML_SocketTimeOut:
                    strval = GetXmlText(reader);
                    SocketTimeOut = int.Parse(strval);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.COMM, className + methodName + @": " + reader.Name + ": " + strval);
                    break;

                case XML_SendBufferSize:
                    strval = GetXmlText(reader);
                    SendBufferSize = int.Parse(strval);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.COMM, className + methodName + @": " + reader.Name + ": " + strval);
                    break;

                case XML_MulticastTimeToLive:
                    strval = GetXmlText(reader);
                    MulticastTimeToLive = int.Parse(strval);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.COMM, className + methodName + @": " + reader.Name + ": " + strval);
                    break;

                default:
                    // Unrecognised elements fall through to the base class.
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.JSON, className + methodName);

            //
            //Base class attributes
            //
            base.ToHashtable(hashtable);

            // Hashtable.Add throws on a duplicate key, so these names must differ from any key the
            // base class adds.
            hashtable.Add(XML_RemoteIpAddress, RemoteIpAddress);
            hashtable.Add(XML_RemotePort, RemotePort);
            hashtable.Add(XML_NetworkProtocol, NetworkProtocol);
            hashtable.Add(XML_SocketTimeOut, SocketTimeOut);
            hashtable.Add(XML_SendBufferSize, SendBufferSize);
            hashtable.Add(XML_MulticastTimeToLive, MulticastTimeToLive);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.JSON, className + methodName);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_RemoteIpAddress:
                    RemoteIpAddress = (string)entry.Value;
                    break;

                case XML_RemotePort:
                    // JSON numbers arrive as Double and are truncated toward zero. For example,
                    // 3000.0 becomes 3000.
                    RemotePort = (int)(Double)entry.Value;
                    break;

                case XML_NetworkProtocol:
                    // The protocol is read back from its numeric value, so the enum's underlying
                    // numbers must stay stable.
                    NetworkProtocol = (NetworkProtocolType)(int)(Double)entry.Value;
                    break;

                case XML_SocketTimeOut:
                    SocketTimeOut = (int)(Double)entry.Value;
                    break;

                case XML_SendBufferSize:
                    SendBufferSize = (int)(Double)entry.Value;
                    break;

                case XML_MulticastTimeToLive:
                    MulticastTimeToLive = (int)(Double)entry.Value;
                    break;

                default:
                    // Unrecognised keys fall through to the base class.
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the value of the remote end point to connect to.
        /// </summary>
        /// <param name="value"></param>
        //
        private void setRemoteEndPoint(NetworkDeviceEndPoint value)
        {
            string methodName = "::setRemoteEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            // Keeps one end point object and copies the address and port into it, instead of
            // storing the caller's instance.
            if (remoteEndPoint == null)
            {
                remoteEndPoint = new NetworkDeviceEndPoint();
            }

            string ipAddress = string.Empty;
            int port = 0;
            // A null value yields an empty address and port 0. Connecting later then fails the
            // address check in OpenConnection.
            if (value != null)
            {
                ipAddress = value.AddressString;
                port = value.Port;
            }

            // While connected, the change closes the link and reconnects to the new end point. A
            // reconnect failure is logged, leaves the interface closed and does not throw.
            if (Connected)
            {
                Close(className + methodName);
                var oldValue = remoteEndPoint;
                // Going through the properties routes each value through setRemoteIpAddress and
                // setRemotePort and raises their change notifications.
                RemoteIpAddress = ipAddress;
                RemotePort = port;

                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Failed to connect to new RemoteEndPoint: " + value.ToString() + ", old value: " + oldValue.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                RemoteIpAddress = ipAddress;
                RemotePort = port;
            }
        }

        /// <summary>
        /// Sets the value of the remote IP address in the remote host end point property.
        /// </summary>
        /// <param name="value"></param>
        //
        private void setRemoteIpAddress(string value)
        {
            string methodName = "::setRemoteIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            if (RemoteEndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + ": networkDeviceEndPoint == null");
            }
            else if (Connected)
            {
                // Closing first keeps the setters and OpenConnection from rejecting the change
                // while connected.
                Close(className + methodName);
                var oldValue = RemoteEndPoint.AddressString;
                RemoteEndPoint.AddressString = value;

                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Failed to connect to new RemoteIpAddress: " + value + ", old value: " + oldValue + ", because " + ex.ToString());
                }
            }
            else
            {
                RemoteEndPoint.AddressString = value;
            }
        }

        /// <summary>
        /// Sets the base IP port property.
        /// </summary>
        /// <param name="value"></param>
        //
        private void setRemotePort(int value)
        {
            string methodName = "::setRemotePort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName + @": " + value.ToString());

            if (RemoteEndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + ": networkDeviceEndPoint == null");
            }
            else if (Connected)
            {
                Close(className + methodName);
                var oldValue = RemoteEndPoint.Port;
                RemoteEndPoint.Port = value;

                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Failed to connect to new RemotePort: " + value.ToString() + ", old value: " + oldValue.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                RemoteEndPoint.Port = value;
            }
        }

        /// <summary>
        /// Sets the network protocol, reconnecting if the interface is connected.
        /// </summary>
        /// <param name="value"></param>
        //
        private void setNetworkProtocol(NetworkProtocolType value)
        {
            string methodName = "::setNetworkProtocol";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName + @": " + value.ToString());

            // A protocol change while connected reopens the link with the new socket type. A
            // failed reconnect is only logged.
            if (Connected)
            {
                Close(className + methodName);
                var oldValue = networkProtocol;
                networkProtocol = value;

                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Failed to connect to new NetworkProtocol: " + value.ToString() + ", old value: " + oldValue.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                networkProtocol = value;
            }
        }

        /// <summary>
        /// Waits to receive a signal or returns immediately if the lock is not set or has been disposed.
        /// </summary>
        //
        private void waitForResetEventAsyncConnectDone(int millisecondsTimeout)
        {
            string methodName = "::waitForResetEventAsyncConnectDone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            // A missing event means there is nothing to wait on, so the method returns at once.
            if (connectDone == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + ": connectDone == null");
                return;
            }

            // exitContext is true here, unlike the send wait, which passes false.
            connectDone.WaitOne(millisecondsTimeout, true);

            // The event is released after every wait, so each OpenConnection call creates a fresh
            // one.
            if (connectDone != null)
            {
                connectDone.Dispose();
                connectDone = null;
            }
        }

        /// <summary>
        /// Asynchronous connect callback function to determine when connection is complete.
        /// </summary>
        /// <param name="ar"></param>
        //
        private void connectCallback(IAsyncResult ar)
        {
            string methodName = "::connectCallback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.INTERFACE, className + methodName);

            try
            {
                if (ar == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + ": ar == null");
                    throw new ArgumentNullException(className + methodName + ": ar == null");
                }

                var asyncState = ar.AsyncState as object[];
                if (asyncState == null || asyncState.Length != 2)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + ": asyncState == null || asyncState.Length != 2");
                    throw new ArgumentNullException(className + methodName + ": asyncState == null || asyncState.Length != 2");
                }

                var socket = asyncState[0] as Socket;
                if (socket != null)
                {
                    // EndConnect runs only on a socket that did connect. The handle is set either
                    // way, so a refused connection wakes the waiter immediately instead of after
                    // the full timeout.
                    if (socket.Connected)
                        socket.EndConnect(ar);
                }

                var waitHandle = asyncState[1] as ManualResetEvent;
                // The handle is disposed by the waiter once its wait ends, so a late callback must
                // not set a closed handle.
                if (waitHandle != null && waitHandle.SafeWaitHandle != null && !waitHandle.SafeWaitHandle.IsClosed)
                    waitHandle.Set();
            }
            catch (Exception ex)
            {
                string error = @": Failed to create network connection: " + Environment.NewLine + ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.LogErrorLevel.CRITICAL, className + methodName + error);
            }
        }

        /// <summary>
        /// Sends a network message over this initerface.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        //
        private int sendSynchronously(Byte[] buffer, int offset, int count)
        {
            string methodName = "::sendSynchronously";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

            int bytes = count;
            // Serialises writers so that chunks from concurrent callers are not interleaved on the
            // socket.
            lock (SendLock)
            {
                try
                {
                    // These exceptions are caught below and turned into a return of 0; they never
                    // reach the caller.
                    if (buffer == null)
                        throw new ArgumentNullException(@"buffer == null");
                    if (count < 1)
                        throw new ArgumentOutOfRangeException(@"count < 1");

                    if (Socket == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.LogErrorLevel.CRITICAL, className + methodName + @": Socket == null");
                        return -1;
                    }

                    if (Loopback)
                    {
                        // A loopback socket is only bound, so every datagram must carry its
                        // destination.
                        bytes = Socket.SendTo(buffer, offset, count, SocketFlags.None, RemoteEndPoint);
                    }
                    else
                    {
                        bytes = Socket.Send(buffer, offset, count, SocketFlags.None);
                    }

                    // A partial send is treated as a failure. For example, writing 160 bytes and
                    // sending 100 returns 0 rather than 100.
                    if (bytes != count)
                        throw new Exception(@"bytes != count");
                }
                catch (Exception ex)
                {
                    bytes = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": " + ex.ToString());
                }
            }
            return bytes;
        }

        /// <summary>
        /// Sends the specified data to a device endpoint.
        /// </summary>
        /// <param name="dataToSend"></param>
        /// <param name="dataLength"></param>
        //
        private void asyncBeginSend(Byte[] dataToSend, int dataLength)
        {
            string methodName = "::asyncBeginSend";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

            try
            {
                //set async lock
                if (sendDone == null)
                {
                    sendDone = new ManualResetEvent(false);
                }

                //init member variables
                BytesSent = 0;

                //send command to the device
                SocketError errorCode;
                // The state array has three elements to match the length check in onAsyncDataSend.
                // BytesSent is boxed into it, so the completed byte count is written to the array
                // slot, not to the property.
                Socket.BeginSend(dataToSend, 0, dataLength, SocketFlags.None, out errorCode, asyncSendCallback, new object[] { Socket, sendDone, BytesSent });
                // Waits at most 5000 ms, independent of SocketTimeOut.
                waitForResetEventAsyncSendDone(5000);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Exception caught - " + ex.Message);
                BytesSent = 0;
            }
        }

        /// <summary>
        /// Waits to receive a signal or returns immediately if the lock is not set or has been disposed.
        /// </summary>
        //
        private void waitForResetEventAsyncSendDone(int millisecondsTimeout)
        {
            string methodName = "::waitForResetEventAsyncSendDone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

            // A missing event means there is nothing to wait on, so the method returns at once.
            if (sendDone == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": sendDone == null");
                return;
            }

            // Returns on signal or timeout alike. The event is then disposed, so a callback that
            // arrives later sees a closed handle and skips Set.
            sendDone.WaitOne(millisecondsTimeout, false);

            //init lock member variable
            //
            if (sendDone != null)
            {
                sendDone.Dispose();
                sendDone = null;
            }
        }

        /// <summary>
        /// Completes an asynchronous send and signals the waiting sender.
        /// </summary>
        /// <param name="ar"></param>
        //
        private void onAsyncDataSend(IAsyncResult ar)
        {
            string methodName = "::onAsyncDataSend";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

            //make sure socket was declared
            //
            if (ar == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": IAsyncResult ar is null");
                throw new ArgumentNullException(className + methodName + ": ar == null");
            }

            //validate parameters
            //
            var asyncState = ar.AsyncState as object[];
            if (asyncState == null || asyncState.Length != 3)
            {
                throw new ArgumentNullException(className + methodName + ": asyncState == null || asyncState.Length != 3");
            }

            var socket = asyncState[0] as Socket;
            if (socket == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": socket == null");
                throw new ArgumentNullException(className + methodName + ": socket == null");
            }

            // A failed send is traced and counts as 0 bytes sent.
            int sent = 0;
            try
            {
                sent = socket.EndSend(ar);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Exception caught - " + ex.Message);
            }
            asyncState[2] = sent;

            //signal asynchronous lock
            //
            var waitHandle = asyncState[1] as ManualResetEvent;
            if (waitHandle != null && waitHandle.SafeWaitHandle != null && !waitHandle.SafeWaitHandle.IsClosed)
                waitHandle.Set();
        }

        /// <summary>
        /// Starts listening for incoming network messages.
        /// </summary>
        //
        private void asynBeginReceive()
        {
            string methodName = "::asynBeginReceive";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

            try
            {
                // Each pending receive gets its own 1024-byte buffer tied to the current socket.
                var asyncReceiveBuffer = new AsyncReceiveBuffer(Socket);
                Socket.BeginReceive(asyncReceiveBuffer.Buffer, 0, asyncReceiveBuffer.BufferSize, 0, asyncReceiveCallback, asyncReceiveBuffer);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Exception caught - " + ex.Message);
            }
        }

        /// <summary>
        /// Asynchronous callback function to receive incoming network messages.
        /// </summary>
        /// <param name="ar"></param>
        //
        private void onAsynDataReceive(IAsyncResult ar)
        {
            // Serialises completions so that only one receive callback processes a buffer at a
            // time.
            lock (ReceiveLock)
            {
                string methodName = "::onAsynDataReceive";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.COMM, className + methodName);

                if (ar == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": IAsyncResult ar is null");
                    return;
                }

                if (!(ar.AsyncState is AsyncReceiveBuffer))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": (ar.AsyncState is AsyncReceiveBuffer) == false");
                    return;
                }

                AsyncReceiveBuffer asyncReceiveBuffer = (AsyncReceiveBuffer)ar.AsyncState;
                if (asyncReceiveBuffer == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": AsyncReceiveBuffer object is null.");
                    return;
                }

                if (asyncReceiveBuffer.Buffer.Length == 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": AsyncReceiveBuffer.Buffer.Length <= 0.");
                    return;
                }

                if (asyncReceiveBuffer.WorkSocket == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": asyncReceiveBuffer.WorkSocket is null");
                    return;
                }

                // Stops re-arming once the socket disconnects, which ends the receive loop.
                if (!asyncReceiveBuffer.WorkSocket.Connected)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.ERROR, className + methodName + @": asyncReceiveBuffer.WorkSocket.Connected is false");
                    return;
                }

                if (!Connected)
                {
                    string error = @": Received message when not connected.";
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.LogLevel.ERROR, className + methodName + error);
                    return;
                }

                //Complete the BeginReceive() asynchronous operation by calling EndReceive(),
                //which reads data from the network buffer into the dataBuffer located in the state object. 
                //
                try
                {
                    int bytesRec = asyncReceiveBuffer.WorkSocket.EndReceive(ar);
                    // Re-arms the receive after each completed read, keeping exactly one receive
                    // pending at a time.
                    asynBeginReceive();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.LogErrorLevel.ERROR, className + methodName + @": Exception caught - " + ex.Message);
                    return;
                }
            }
        }

        private void waveOutDevice_PlaybackStopped(object sender, StoppedEventArgs e)
        {

        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// Carries the socket and buffer for one asynchronous receive through the IAsyncResult
        /// state.
        /// </summary>
        private class AsyncReceiveBuffer
        {
            #region Private Members

            private const string className = @"AsyncReceiveBuffer";
            private const int ASYNCHRONOUS_SEND_BUFFER_SIZE = 1024;

            #endregion

            #region Public Attributes

            /// <summary>
            /// Gets or sets a reference to this socket object, including the network port endpoint.
            /// </summary>
            public Socket WorkSocket { get; set; }

            /// <summary>
            /// Gets or sets the buffer size, in bytes.
            /// </summary>
            public int BufferSize { get; set; }

            /// <summary>
            /// Gets or sets the read/write buffer array.
            /// </summary>
            public byte[] Buffer { get; set; }

            /// <summary>
            /// Gets or sets the read/write string buffer.
            /// </summary>
            public StringBuilder StringBuffer { get; set; }

            #endregion

            #region Public Methods

            /// <summary>
            /// Initializes a new receive buffer for the specified socket.
            /// </summary>
            /// <param name="workSocket"></param>
            public AsyncReceiveBuffer(Socket workSocket)
            {
                string methodName = @"::AsyncReceiveBuffer";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.LogLevel.CONSTRUCT, className + methodName);

                BufferSize = ASYNCHRONOUS_SEND_BUFFER_SIZE;
                Buffer = new byte[BufferSize];
                StringBuffer = new StringBuilder();
                WorkSocket = workSocket;
            }

            #endregion
        }

        #endregion
    }
}
