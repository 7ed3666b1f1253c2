/*
 * Wraps a .NET Socket as an XML-serializable network port that opens TCP or UDP connections, binds
 * loopback sockets, and joins multicast groups. Configuration properties (endpoint, protocol,
 * buffer sizes, timeouts, multicast options, blocking mode) can be set only while disconnected and
 * are copied onto a fresh Socket each time OpenConnection runs. Changing the endpoint, protocol or
 * adapter index while connected closes the port and reconnects right away. Connects start with
 * BeginConnect and wait on a ManualResetEvent for up to SocketTimeOut. Write either sends
 * synchronously under SendLock or starts an asynchronous send whose callback records lost bytes.
 * Settings round-trip through XML elements and hashtable entries under the same short key names.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;
using CommonLibrary.Utilities;
using CommonLibrary.Protocol.JSON;


namespace CommonLibrary.IO
{
    /// <summary>
    /// InterfaceSocket class to use as an XML node. Wraps the standard
    /// System.Net.Sockets.Socket class for low-level network communications.
    /// <para><b>See also.</b></para>
    /// System.Net.Socket
    /// system.xml.serialization.xmlIgnore
    /// system.xml.serialization.xmlroot elementname attribute
    /// system.xml.serialization.xmlelement elementname attribute
    /// system.xml.serialization.xmlattribute attributename
    /// </summary>
    [XmlRoot("InterfaceSocket")]
    [ComVisible(false)]
    public class InterfaceSocket : InterfacePort, IInterfaceSocket
    {
        // Constants
        private const string className = "InterfaceSocket";
        /// <summary>
        /// Timeouts are in milliseconds. SocketTimeOut bounds how long OpenConnection waits for a
        /// connect to finish. The zero send and receive defaults are passed straight to
        /// Socket.SendTimeout and Socket.ReceiveTimeout, where zero means synchronous calls never
        /// time out.
        /// </summary>
        private const string DEFAULT_DESCRIPTION = "socket interface";
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;
        public const int DEFAULT_SOCKET_SEND_TIMEOUT = 0;
        public const int DEFAULT_SOCKET_RECEIVE_BUFFER_SIZE = 8192;
        public const int DEFAULT_SOCKET_RECEIVE_TIMEOUT = 0;
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        /// <summary>
        /// Applied as the IP multicast time-to-live only when the remote address is in the
        /// multicast range.
        /// </summary>
        private const int DEFAULT_MULTICAST_TTL = 64;

        /// <summary>
        /// Keep these XML names short to save storage
        /// </summary>
        protected const string XML_RemoteIpAddress = "IpAddress";
        /// <summary>
        /// These names are shared by WriteXml, ParseXml, ToHashtable and FromHashtable, so renaming
        /// one changes the stored format and must be done in all four places.
        /// </summary>
        protected const string XML_RemotePort = "Port";
        protected const string XML_NetworkProtocol = "Protocol";
        protected const string XML_SocketTimeOut = "SocketTimeOut";
        protected const string XML_SendBufferSize = "SndBuffer";
        protected const string XML_SendTimeOut = "SndTimeOut";
        protected const string XML_ReceiveBufferSize = "RcvBuffer";
        protected const string XML_ReceiveTimeOut = "RcvTimeOut";
        protected const string XML_MulticastTimeToLive = "MTTL";
        protected const string XML_MulticastAdapterIndex = "MAI";
        protected const string XML_Blocking = "Blk";


        // Class variables
        private Stopwatch stopwatch;
        /// <summary>
        /// Backing field for Socket. CloseConnection and Dispose write it directly, bypassing the
        /// property setter, which throws while Connected is true.
        /// </summary>
        private Socket socket;
        private NetworkProtocolType networkProtocol;
        /// <summary>
        /// Created once in InitializeProperties and then changed in place. The address and port
        /// setters write into this object rather than replacing it.
        /// </summary>
        private NetworkDeviceEndPoint remoteEndPoint;

        /// <summary>
        /// How many milliseconds OpenConnection waits for the asynchronous connect before it gives
        /// up and throws TimeoutException.
        /// </summary>
        private int socketTimeOut;
        private int sendBufferSize;
        private int sendTimeOut;
        private int receiveBufferSize;
        private int receiveTimeOut;

        /// <summary>
        /// Picks the send path in Write (synchronous when true, asynchronous when false) and is
        /// copied to Socket.Blocking on each open.
        /// </summary>
        private bool blocking;
        /// <summary>
        /// A negative value means no multicast interface is chosen; OpenConnection applies the
        /// index only when it is zero or more.
        /// </summary>
        private int multicastAdapterIndex;
        private int multicastTimeToLive;
        /// <summary>
        /// When true the socket is bound to the endpoint instead of connected to it. This changes
        /// how Connected, AssertConnection and sendSynchronously behave.
        /// </summary>
        private bool loopback;

        /// <summary>
        /// Delegates are built once in InitializeProperties, so every BeginSend and BeginReceive
        /// reuses the same callback instances.
        /// </summary>
        private AsyncCallback asyncSendCallback;
        private AsyncCallback asyncReceiveCallback;
        /// <summary>
        /// SendLock serializes synchronous sends; ReceiveLock serializes the asynchronous receive
        /// callbacks.
        /// </summary>
        protected object ReceiveLock;
        protected object SendLock;
        /// <summary>
        /// Each event is created lazily just before its asynchronous operation and disposed and
        /// nulled after the wait. The callback gets its reference through the async state array,
        /// not through these fields.
        /// </summary>
        private ManualResetEvent sendDone;
        private ManualResetEvent connectDone;


        /// <summary>
        /// Private class AsyncReceiveBuffer
        /// </summary>
        private class AsyncReceiveBuffer
        {
            /// <summary>
            /// State object for one asynchronous receive. It carries the socket the receive was
            /// started on and the byte array that BeginReceive fills.
            /// </summary>
            private const string className = "AsyncReceiveBuffer";
            // Boost the size of the asynchronous buffer for better performance
            private const int ASYNCHRONOUS_SEND_BUFFER_SIZE = 1024;

            /// <summary>
            /// Captured when BeginReceive starts, so the callback ends the receive on the socket
            /// that began it even if the Socket field has been replaced since.
            /// </summary>
            public Socket WorkSocket
            {
                get;
                set;
            }
            public int BufferSize
            {
                get;
                set;
            }
            public byte[] Buffer
            {
                get;
                set;
            }
            public StringBuilder StringBuffer
            {
                get;
                set;
            }

            /// <summary>
            /// AsyncReceiveBuffer class
            /// </summary>
            /// <param name="workSocket"></param>
            public AsyncReceiveBuffer(Socket workSocket)
            {
                string methodName = "::AsyncReceiveBuffer";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

                // BufferSize must equal Buffer.Length, because asynBeginReceive passes BufferSize
                // as the byte count for BeginReceive into Buffer.
                BufferSize = ASYNCHRONOUS_SEND_BUFFER_SIZE;
                Buffer = new byte[BufferSize];
                StringBuffer = new StringBuilder();
                WorkSocket = workSocket;
            }
        }


        /// <summary>
        /// Socket object
        /// </summary>
        [XmlIgnore]
        protected Socket Socket
        {
            get { return socket; }
            set
            {
                // Replacing the socket is refused while connected. Code that must drop a live
                // socket, such as CloseConnection and Dispose, assigns the backing field instead.
                if (Connected)
                {
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (Socket). Call Close() first.");
                }
                socket = value;
            }
        }

        /// <summary>
        /// Loopback indicates that the socket is used for a loopback transmitter or receiver
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get { return loopback; }
            set
            {
                // Raises PropertyChanged only on a real change. Unlike the socket settings,
                // Loopback has no Connected guard, although Connected reads its value.
                if (loopback != value)
                {
                    loopback = value;
                    OnPropertyChanged("Loopback");
                }
            }
        }

        /// <summary>
        /// Network protocol
        /// </summary>
        [XmlElement(elementName: "Protocol", IsNullable = false)]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get { return networkProtocol; }
            set
            {
                if (networkProtocol != value)
                {
                    // setNetworkProtocol may close and reopen a live connection before the change
                    // notification is raised.
                    setNetworkProtocol(value);
                    OnPropertyChanged("NetworkProtocol");
                }
            }
        }

        /// <summary>
        /// Returns whether the socket is connected. This method extends the Socket.Connected property.
        /// </summary>
        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                // A null socket means never opened, closed by CloseConnection, or disposed, and in
                // all three cases the port reports not connected.
                if (Socket == null)
                {
                    return false;
                }

                // A loopback socket is bound rather than connected.
                if (Loopback)
                {
                    // A loopback socket is only bound, so IsBound stands in for Connected;
                    // otherwise the Socket's own last-known Connected state is returned.
                    return Socket.IsBound;
                }

                return Socket.Connected;
            }
        }

        [XmlElement(elementName: XML_SocketTimeOut, IsNullable = false)]
        public int SocketTimeOut
        {
            get { return socketTimeOut; }
            set
            {
                // The same guard appears on every socket setting: the value is copied to the
                // Socket only in OpenConnection, so changes are refused while a Socket is live.
                if (Connected)
                {
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (SocketTimeOut). Call Close() first.");
                }

                if (socketTimeOut != value)
                {
                    socketTimeOut = value;

                    // The notification uses the XML element name, which happens to match the
                    // property name "SocketTimeOut".
                    OnPropertyChanged(XML_SocketTimeOut);
                }
            }
        }

        [XmlElement(elementName: XML_SendBufferSize, IsNullable = false)]
        public int SendBufferSize
        {
            get { return sendBufferSize; }
            set
            {
                if (Connected)
                {
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (SendBufferSize). Call Close() first.");
                }

                if (sendBufferSize != value)
                {
                    // Takes effect at the next OpenConnection, which copies it to
                    // Socket.SendBufferSize.
                    sendBufferSize = value;
                    OnPropertyChanged("SendBufferSize");
                }
            }
        }

        [XmlElement(elementName: XML_SendTimeOut, IsNullable = false)]
        public int SendTimeOut
        {
            get
            {
                return sendTimeOut;
            }
            set
            {
                if (Connected)
                {
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (SendTimeOut). Call Close() first.");
                }

                if (sendTimeOut != value)
                {
                    // Serves two roles: it becomes Socket.SendTimeout for synchronous sends, and
                    // it is the wait passed to waitForResetEventAsyncSendDone on the asynchronous
                    // path.
                    sendTimeOut = value;
                    OnPropertyChanged("SendTimeOut");
                }
            }
        }

        [XmlElement(elementName: XML_ReceiveBufferSize, IsNullable = false)]
        public int ReceiveBufferSize
        {
            get { return receiveBufferSize; }
            set
            {
                if (Connected)
                {
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (ReceiveBufferSize). Call Close() first.");
                }

                if (receiveBufferSize != value)
                {
                    // Copied to Socket.ReceiveBufferSize at the next open.
                    receiveBufferSize = value;
                    OnPropertyChanged("ReceiveBufferSize");
                }
            }
        }

        [XmlElement(elementName: XML_ReceiveTimeOut, IsNullable = false)]
        public int ReceiveTimeOut
        {
            get
            {
                return receiveTimeOut;
            }
            set
            {
                if (Connected)
                {
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (ReceiveTimeOut). Call Close() first.");
                }

                if (receiveTimeOut != value)
                {
                    // Copied to Socket.ReceiveTimeout at the next open.
                    receiveTimeOut = value;
                    OnPropertyChanged("ReceiveTimeOut");
                }
            }
        }

        /// <summary>
        /// Remote end point
        /// </summary>
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return remoteEndPoint; }
            set
            {
                // setRemoteEndPoint copies the new value's address and port into the existing
                // endpoint object rather than storing the reference it is given.
                if (remoteEndPoint != value)
                {
                    setRemoteEndPoint(value);
                    OnPropertyChanged("RemoteEndPoint");
                }
            }
        }

        /// <summary>
        /// Gets or sets the remote IP address.
        /// </summary>
        /// <value>the remote IP address.</value>
        [XmlElement(elementName: XML_RemoteIpAddress, IsNullable = false)]
        public virtual string RemoteIpAddress
        {
            get
            {
                // An empty string is returned when there is no endpoint, and OpenConnection
                // rejects that as an invalid address.
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, "InterfaceSocket::RemoteIpAddress.get: networkDeviceEndPoint == null");
                    return string.Empty;
                }
                return RemoteEndPoint.AddressString;
            }
            set
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, "InterfaceSocket::RemoteIpAddress.set: networkDeviceEndPoint == null");
                }
                else
                {
                    // If connected, setRemoteIpAddress closes the connection and reconnects to the
                    // new address; failures there are only logged.
                    if (RemoteEndPoint.AddressString != value)
                    {
                        setRemoteIpAddress(value);
                        OnPropertyChanged("RemoteIpAddress");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the remote port.
        /// </summary>
        /// <value>the remote port.</value>
        [XmlElement(elementName: XML_RemotePort, IsNullable = false)]
        public virtual int RemotePort
        {
            get
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, "InterfaceSocket::Port.get: networkDeviceEndPoint == null");
                    // -1 signals a missing endpoint and fails OpenConnection's 0 to 65535 range
                    // check.
                    return -1;
                }
                return RemoteEndPoint.Port;
            }
            set
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, "InterfaceSocket::Port.set: networkDeviceEndPoint == null");
                }
                else
                {
                    if (RemoteEndPoint.Port != value)
                    {
                        // If connected, setRemotePort closes the connection and reconnects with
                        // the new port.
                        setRemotePort(value);
                        OnPropertyChanged("RemotePort");
                    }
                }
            }
        }

        [XmlElement(elementName: XML_MulticastTimeToLive, IsNullable = false)]
        public int MulticastTimeToLive
        {
            get { return multicastTimeToLive; }
            set
            {
                // Unlike most socket settings, this one has no Connected guard: the new TTL is
                // pushed to any existing socket at once and also applied at the next multicast
                // open.
                if (multicastTimeToLive != value)
                {
                    multicastTimeToLive = value;
                    if (Socket != null)
                    {
                        Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, multicastTimeToLive);
                        // The log line reads RemoteEndPoint, which InitializeProperties always
                        // sets to a non-null object.
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogMessageIds.CRITICAL_LogImportant, "InterfaceSocket::MulticastTimeToLive.set: " + RemoteEndPoint.ToString() + ": MTTL: " + multicastTimeToLive.ToString());
                    }

                    OnPropertyChanged("MulticastTimeToLive");
                }
            }
        }

        /// <summary>
        /// Endpoint of the local host
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                // Null when no socket exists; otherwise it is the address the socket was bound to
                // or was assigned when it connected.
                if (Socket == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, "InterfaceSocket::LocalEndPoint.get: Socket == null");
                    return null;
                }
                return Socket.LocalEndPoint;
            }
        }

        [XmlElement(elementName: XML_MulticastAdapterIndex, IsNullable = false)]
        public int MulticastAdapterIndex
        {
            get { return multicastAdapterIndex; }
            set
            {
                if (multicastAdapterIndex != value)
                {
                    // setMulticastAdapterIndex reconnects a live connection only for a
                    // non-negative index.
                    setMulticastAdapterIndex(value);
                    OnPropertyChanged("MulticastAdapterIndex");
                }
            }
        }

        [XmlElement(elementName: XML_Blocking, IsNullable = false)]
        public bool Blocking
        {
            get
            {
                return blocking;
            }
            set
            {
                // Blocking is copied to Socket.Blocking at open, so it is fixed for the life of a
                // connection.
                if (Connected)
                {
                    throw new InvalidOperationException("Socket properties cannot be changed when socket is connected (Blocking). Call Close() first.");
                }
                if (blocking != value)
                {
                    blocking = value;
                    OnPropertyChanged("Blocking");
                }
            }
        }



        /// <summary>
        /// Class constructor.
        /// </summary>
        public InterfaceSocket()
        {
            string methodName = "::InterfaceSocket()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="interfaceSocket"></param>
        public InterfaceSocket(IInterfaceSocket interfaceSocket)
            :
            base(interfaceSocket)
        {
            string methodName = "::InterfaceSocket()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // A freshly built instance has no socket, so the setters' Connected guards don't
            // throw. RemoteEndPoint copies the source's address and port into this instance's own
            // endpoint instead of sharing the source object.
            this.Loopback = interfaceSocket.Loopback;
            this.NetworkProtocol = interfaceSocket.NetworkProtocol;
            this.RemoteEndPoint = interfaceSocket.RemoteEndPoint;
            this.SendBufferSize = interfaceSocket.SendBufferSize;
            this.SocketTimeOut = interfaceSocket.SocketTimeOut;
            this.SendTimeOut = interfaceSocket.SendTimeOut;
            this.ReceiveBufferSize = interfaceSocket.ReceiveBufferSize;
            this.ReceiveTimeOut = interfaceSocket.ReceiveTimeOut;
        }



        /// <summary>
        /// Connect to network endpoint at specified IP address and port.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        public virtual void Connect(string ipAddress, int port)
        {
            string methodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // When already connected, each of these assignments closes and reconnects on its own
            // through the private setters before Connect runs.
            RemoteIpAddress = ipAddress;
            RemotePort = port;

            Connect();
        }

        /// <summary>
        /// Reconnect close the current socket and restarts a new socket connection.
        /// </summary>
        public override void Reconnect()
        {
            string methodName = "::Reconnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Close now
            Close("reconnect");
            // After Close the socket is expected to be disconnected; the property setter would
            // throw if Connected were still true.
            Socket = null;
            // Force garbage collection so that the Socket object is finalized.
            GC.Collect();

            // Connect again
            Connect();
        }

        /// <summary>
        /// Dispose of the object and its data
        /// </summary>
        public override void Dispose()
        {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // A second Dispose does nothing.
            if (Disposed)
            {
                return;
            }

            base.Dispose();
            if (Socket != null)
            {
                Socket.Dispose();
                // The field is cleared directly because the Socket setter would throw if the
                // socket still reported connected.
                socket = null;
            }
        }

        /// <summary>
        /// Write data to the stream network socket.
        /// </summary>
        public override int Write(byte[] buffer, int offset, int count)
        {
            string methodName = "::Write";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Synchronous path. TxBytes receives the count actually sent and the shortfall is
            // added to TxLostBytes. For example, count 100 with a full send gives TxBytes 100 and
            // no loss, while a caught send error gives 0 and 100 lost. A SocketException
            // propagates out of sendSynchronously, so neither counter is updated then.
            if (Blocking)
            {
                TxBytes = sendSynchronously(buffer, offset, count);
                TxLostBytes += count - TxBytes;
                return TxBytes;
            }
            else
            {
                // Asynchronous path. Write returns the requested count at once; the real byte
                // count and any loss are recorded later in onAsyncDataSend.
                asyncBeginSend(buffer, offset, count);
                return count;
            }
        }

        /// <summary>
        /// Public method ToString.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            return this.RemoteEndPoint.ToString() + "," + this.NetworkProtocol.ToString();
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // The base elements are written first and every value is written as text. ParseXml
            // dispatches on element name, so the order of these elements does not matter when
            // reading back.
            base.WriteXml(writer);

            WriteString(writer, XML_RemoteIpAddress, this.RemoteIpAddress);
            WriteString(writer, XML_RemotePort, this.RemotePort.ToString());
            WriteString(writer, XML_NetworkProtocol, this.NetworkProtocol.ToString());
            WriteString(writer, XML_SocketTimeOut, this.SocketTimeOut.ToString());
            WriteString(writer, XML_SendBufferSize, this.SendBufferSize.ToString());
            WriteString(writer, XML_SendTimeOut, this.SendTimeOut.ToString());
            WriteString(writer, XML_ReceiveTimeOut, this.ReceiveTimeOut.ToString());
            WriteString(writer, XML_ReceiveBufferSize, this.ReceiveBufferSize.ToString());
            WriteString(writer, XML_MulticastTimeToLive, this.MulticastTimeToLive.ToString());
            WriteString(writer, XML_MulticastAdapterIndex, this.MulticastAdapterIndex.ToString());
            // Written as "True" or "False", which bool.Parse in ParseXml reads back.
            WriteString(writer, XML_Blocking, this.Blocking.ToString());
        }



        /// <summary>
        /// Initialize properties for the InterfaceSocket object.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Base defaults are set first so that the Description and other values set here
            // override them.
            base.InitializeProperties();

            Description = DEFAULT_DESCRIPTION;

            socket = null;
            // The protocol starts as unknown, and OpenConnection refuses to open until it has been
            // set.
            networkProtocol = NetworkProtocolType.unknown;
            socketTimeOut = DEFAULT_SOCKET_TIMEOUT;
            sendBufferSize = DEFAULT_SOCKET_SEND_BUFFER_SIZE;
            sendTimeOut = DEFAULT_SOCKET_SEND_TIMEOUT;
            receiveBufferSize = DEFAULT_SOCKET_RECEIVE_BUFFER_SIZE;
            receiveTimeOut = DEFAULT_SOCKET_RECEIVE_TIMEOUT;
            loopback = false;

            remoteEndPoint = new NetworkDeviceEndPoint();

            // Asynchronous function callbacks to support non-blocking mode
            this.asyncSendCallback = new AsyncCallback(onAsyncDataSend);
            // Both delegates are built here once. The send delegate is passed to every BeginSend,
            // and the receive delegate to every BeginReceive.
            this.asyncReceiveCallback = new AsyncCallback(onAsynDataReceive);

            // Sets ReadXmlEndElementName to the class name, the same name as the XmlRoot
            // attribute.
            ReadXmlEndElementName = className;

            ReceiveLock = new object();
            SendLock = new object();

            multicastTimeToLive = DEFAULT_MULTICAST_TTL;
            // Left negative so that OpenConnection skips the MulticastInterface option until an
            // index is configured.
            multicastAdapterIndex = -1; // Not used by default.

            blocking = true;

            // The stopwatch exists from the start, so OpenConnection, CloseConnection and
            // connectCallback never find it null.
            stopwatch = new Stopwatch();
        }

        /// <summary>
        /// Open connection
        /// </summary>
        protected override void OpenConnection()
        {
            string methodName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Validation of the remote IP address.
            if (string.IsNullOrEmpty(RemoteIpAddress))
            {
                throw new ArgumentNullException("Invalid RemoteIpAddress.");
            }

            // Validation of the remote port number cannot verify the port validity.
            if (RemotePort < 0 || RemotePort > 65535)
            {
                throw new ArgumentOutOfRangeException("Invalid RemotePort.");
            }

            if (NetworkProtocol == NetworkProtocolType.unknown)
            {
                throw new ArgumentOutOfRangeException("Invalid NetworkProtocol.");
            }

            string message;

            if (Disposed)
            {
                message = "Object was previously disposed.";
                throw new ObjectDisposedException(message);
            }

            // Connect on an open port throws here; callers are expected to use Reconnect, which
            // closes the port first.
            if (Connected)
            {
                message = "Connect cannot be called when socket is connected. Call Reconnect().";
                throw new InvalidOperationException(message);
            }

            // Connected was just checked false, so a successful open changes it and raises the
            // Connected notification at the end.
            bool wasConnected = Connected;

            // To overcome a bug in Windows when connecting with a UDP socket that has not been closed
            if (Socket != null)
            {
                // A leftover Socket is closed and disposed before a new one is built. Clearing it
                // through the property is allowed because Connected is false here.
                message = ": The socket was not disposed for the remote host at " + RemoteIpAddress + ":" + RemotePort.ToString() + ". ";
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + message);
                Socket.Close();
                Socket.Dispose();
                Socket = null;
            }

            // Only TCP gets a stream socket. UDP, RTP and any other value get a UDP datagram
            // socket, so RTP runs over UDP here.
            if (NetworkProtocol == NetworkProtocolType.TCP)
            {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Linger on with 1 second: closing a TCP socket waits up to one second for unsent
                // data to go out.
                Socket.LingerState = new LingerOption(true, 1);
            }
            else
            {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            }

            // Params that should not be changed when connected.

            Socket.SendBufferSize = SendBufferSize;

            // Copied from the Blocking setting, which also makes Write use the asynchronous path
            // when it is false.
            Socket.Blocking = Blocking;

            // Zero timeouts, the defaults, mean synchronous socket calls wait indefinitely.
            Socket.SendTimeout = SendTimeOut;
            Socket.SendBufferSize = SendBufferSize;

            Socket.ReceiveTimeout = ReceiveTimeOut;
            Socket.ReceiveBufferSize = ReceiveBufferSize;

            string multicastTag = string.Empty;
            // Checks if this is a multicast address
            if (IsMulticastIpAddress(RemoteEndPoint.Address))
            {
                multicastTag = "multicast ";

                // Sets the IP don't-fragment flag on every packet sent to the multicast group.
                Socket.DontFragment = true;
                string multicastString = string.Empty;
                try
                {
                    Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, MulticastTimeToLive);
                    multicastString = "MTTL: " + multicastTimeToLive.ToString();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + ex.ToString());
                }

                if (MulticastAdapterIndex >= 0)
                {
                    try
                    {
                        // The IPv4 MulticastInterface option takes an interface index in network
                        // byte order; on a little-endian host, index 3 becomes 0x03000000.
                        int index = IPAddress.HostToNetworkOrder(MulticastAdapterIndex);
                        Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, index);
                        if (!string.IsNullOrEmpty(multicastString))
                        {
                            multicastString += ", ";
                        }
                        multicastString += "MAI: " + MulticastAdapterIndex.ToString();
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + ex.ToString());
                    }
                }

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.LogMessageIds.CRITICAL_LogImportant, className + methodName + ": " + RemoteEndPoint.ToString() + ": " + multicastString);
            }

            // Loopback sockets bind locally to the configured endpoint instead of connecting to a
            // remote host.
            if (Loopback)
            {
                // Make sure the endpoint is a local address. If not, set the endpoint IP to IPAddress.Any.
                if (RemoteEndPoint == null || !IsLoopbackIpAddress(RemoteEndPoint.Address, true))
                {
                    message = ": Remote endpoint is not a local address: " + RemoteEndPoint.ToString() + ".";
                    // Bind to any address.
                    RemoteEndPoint = new NetworkDeviceEndPoint(IPAddress.Any, this.RemotePort);
                    message += " Setting to IPAddress.Any: " + RemoteEndPoint.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + message);
                }

                // The configured endpoint serves as the local bind address here, and
                // sendSynchronously later sends to that same endpoint with SendTo.
                Socket.Bind(RemoteEndPoint);
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.INFORMATION_LogGeneral, className + methodName + ": ThreadId: " + Thread.CurrentThread.ManagedThreadId.ToString());

                // Block until timeout or connection. Connecting with infinite time results in a blocking connect.
                if (connectDone == null)
                {
                    connectDone = new ManualResetEvent(false);
                }
                stopwatch.Restart();
                // The state array must hold exactly the socket and the event in that order,
                // because connectCallback rejects any other layout.
                Socket.BeginConnect(RemoteEndPoint, new AsyncCallback(connectCallback), new object[] { Socket, connectDone });
                // Blocks up to SocketTimeOut milliseconds. The wait result is ignored; success is
                // decided only by the Connected check that follows.
                waitForResetEventAsyncConnectDone(this.SocketTimeOut);
            }

            if (!Connected)
            {
                // For example, the default 3000 ms gives 3.0f, which formats as "3.00" in the
                // message. The port is closed before TimeoutException is thrown, so a later
                // Connect starts clean.
                float seconds = (float)(SocketTimeOut / 1000.0);
                string socketMessage = "The connection attempt failed because the connected party did not properly respond after " + seconds.ToString("f02") + " seconds.";
                Close(socketMessage);

                message = "Failed to create a " + NetworkProtocol.ToString() + " network connection to the remote host at " + RemoteIpAddress + ":" + RemotePort.ToString() + ". " + socketMessage;
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.INFORMATION_LogGeneral, className + methodName + ": " + message);
                throw new TimeoutException(message);
            }

            // Join the multicast group
            if (IsMulticastIpAddress(RemoteEndPoint.Address))
            {
                // The group is joined after connecting so that LocalEndPoint holds the local
                // address used as the membership interface; a failure is only logged.
                try
                {
                    // The cast assumes an IPv4 IPEndPoint, which holds because every socket here
                    // is created with AddressFamily.InterNetwork.
                    var multicastOption = new MulticastOption(RemoteEndPoint.Address, ((IPEndPoint)Socket.LocalEndPoint).Address);
                    Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, multicastOption);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + ex.ToString());
                }
            }

            message = ": Successfully created a " + multicastTag + NetworkProtocol.ToString() + " network connection to the remote host at " + RemoteIpAddress + ":" + RemotePort.ToString() + ". ";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.INFORMATION_LogGeneral, className + methodName + message);

            // Don't call OnXxxxOpened() events. That will be done at the level of InterfacePort.            
            if (wasConnected != Connected)
            {
                // Only the Connected property change is raised here; the opened events are left to
                // the base port.
                OnPropertyChanged("Connected");
            }
        }

        /// <summary>
        /// Close existing connection
        /// </summary>
        /// <param name="reason"></param>
        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Nothing is done on a disposed object, because Dispose has already released the
            // socket.
            if (Disposed)
            {
                return;
            }

            bool wasConnected = Connected;

            // Times the close; the elapsed milliseconds are logged below only when nonzero.
            stopwatch.Restart();
            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.INFORMATION_LogGeneral, className + methodName + ": ThreadId: " + Thread.CurrentThread.ManagedThreadId.ToString());
                if (Socket != null)
                {
                    // Only a connected TCP socket is shut down in both directions; UDP has no
                    // connection to shut down.
                    if (Socket.Connected && (NetworkProtocol == NetworkProtocolType.TCP))
                    {
                        Socket.Shutdown(SocketShutdown.Both);
                    }
                    // Close with a 50 ms timeout to let queued data drain, then release the
                    // handle.
                    Socket.Close(50);
                    Socket.Dispose();
                }
                // Cleared through the field because the Socket setter throws while Connected is
                // still true. Afterwards Connected reads false because the socket is null.
                socket = null;
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so CloseConnection does not throw; if it
                // came from Close or Dispose, the field keeps the old socket.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogMessageIds.ERROR_LogError, className + methodName + ": " + ex.Message + ": " + ToString());
            }

            // Don't call OnXxxxClosed() events. That will be done at the level of InterfacePort.
            if (wasConnected)
            {
                if (string.IsNullOrEmpty(reason))
                {
                    reason = className + methodName + ": Closed connection to remote end point: reason empty.";
                }
                // After a successful close Connected is false, because the socket field is null;
                // true here means the close threw before the field was cleared.
                if (Connected)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogMessageIds.ERROR_LogError, className + methodName + ": close failed");
                }
            }

            stopwatch.Stop();
            if (stopwatch.ElapsedMilliseconds > 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.LogMessageIds.APPMARKER_LogApplicationMarker, className + methodName + ": " + stopwatch.ElapsedMilliseconds.ToString() + ": " + RemoteIpAddress + ":" + RemotePort.ToString());
            }
            if (wasConnected != Connected)
            {
                // Connected is only notified when the close really changed it.
                OnPropertyChanged("Connected");
            }
        }



        protected override void AssertConnection()
        {
            string methodName = "::AssertConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Throws when the port cannot carry data. A missing socket gives a SocketException
            // with the default error code.
            if (Socket == null)
            {
                throw new SocketException();
            }

            // Non-loopback sockets must report connected, and loopback sockets must be bound;
            // either failure throws NotConnected.
            if (Loopback == false && Socket.Connected == false)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }

            if (Loopback == true && Socket.IsBound == false)
            {
                throw new SocketException((int)SocketError.NotConnected);
            }
        }



        /// <summary>
        /// Determines whether [is local IP address] [the specified host].
        /// </summary>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        protected bool IsLocalIpAddress(string host)
        {
            string methodName = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            try
            {
                // Get host IP addresses
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);
                // Get local IP addresses
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // Test if any host IP equals to any local IP or to localhost
                foreach (IPAddress hostIP in hostIPs)
                {
                    // Is localhost
                    if (IPAddress.IsLoopback(hostIP))
                    {
                        // The first resolved address that is loopback, or equal to any local
                        // address, returns true at once.
                        return true;
                    }

                    // Is local address
                    foreach (IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A DNS failure or any other exception is logged and the method falls through to
                // false.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Determines whether is multicasat IP addresss
        /// </summary>
        /// <param name="ipAddress">IPv4 address object</param>
        /// <returns></returns>
        public static bool IsMulticastIpAddress(IPAddress ipAddress)
        {
            string methodName = "::IsMulticastIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Works on raw bytes; only addresses shorter than four bytes are rejected, so for any
            // longer address only the first byte is tested.
            byte[] address = ipAddress.GetAddressBytes();

            // Check length and IPv6
            if (address == null || address.Length < 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogMessageIds.ERROR_LogError, className + methodName + ": address == null || address.Length < 4");
                return false;
            }

            // 224.0.0.0 to 239.255.255.255 is the reserved class D range
            if (address[0] > 223 && address[0] < 240)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check whether the IP address is a local address. Returns true if this is a
        /// loopback address or any local address of this PC.
        /// </summary>
        /// <param name="ipAddress">IPv4 address object</param>
        /// <param name="includeLocalIps">option to include all local IP addresses as true loopbacks</param>
        /// <returns></returns>
        public static bool IsLoopbackIpAddress(IPAddress ipAddress, bool includeLocalIps = true)
        {
            string methodName = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Checks run cheapest first: loopback, then the wildcard, then a DNS lookup of this
            // machine's addresses only when includeLocalIps is true.
            try
            {
                // Is localhost
                if (IPAddress.IsLoopback(ipAddress))
                {
                    return true;
                }

                // Is a wildcard address for the local machine.
                if (ipAddress == IPAddress.Any)
                {
                    return true;
                }

                if (!includeLocalIps)
                {
                    return false;
                }

                // Each call resolves this machine's host name, so the result follows the current
                // adapter configuration.
                IPAddress[] localIps = Dns.GetHostAddresses(Dns.GetHostName());
                // Test if any host IP equals to any local IP or to localhost
                foreach (IPAddress localIp in localIps)
                {
                    // Is local address
                    if (ipAddress.Equals(localIp))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a DNS failure or a null address, is logged and returns
                // false.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + ex.ToString());
            }

            return false;
        }

        /// <summary>
        /// Checks to see if the IP address is an APIPA address.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static bool IsApipaIpAddress(IPAddress ipAddress)
        {
            string methodName = "::IsApipaIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // The same length check as IsMulticastIpAddress; only the first two bytes are
            // examined.
            byte[] address = ipAddress.GetAddressBytes();

            // Check length and IPv6
            if (address == null || address.Length < 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogMessageIds.ERROR_LogError, className + methodName + ": address == null || address.Length < 4");
                return false;
            }

            // 169.254.0.0 thru 169.254.255.255 is the APIPA address range
            if (address[0] == 169 && address[1] == 254)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Parses an XML node within the parent XmlNodeList.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            string theString = string.Empty;
            // Dispatches on the current element name; any name not listed here goes to the base
            // parser.
            string name = reader.Name;

            switch (name)
            {
                case XML_Blocking:
                    theString = GetXmlText(reader);
                    // bool.Parse throws FormatException for text other than "True" or "False" in
                    // any case. Like the other socket settings, the setter throws if the port is
                    // connected while parsing.
                    Blocking = bool.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_RemoteIpAddress:
                    // Goes through the RemoteIpAddress setter, which writes into the existing
                    // endpoint object, or only logs a warning if there is none.
                    RemoteIpAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + RemoteIpAddress);
                    break;

                case XML_RemotePort:
                    theString = GetXmlText(reader);
                    // int.Parse throws on empty or non-numeric text, so a malformed element aborts
                    // parsing with an exception.
                    RemotePort = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_NetworkProtocol:
                    theString = GetXmlText(reader);
                    // Enum.Parse accepts the names written by WriteXml and also numeric strings;
                    // it is case-sensitive and throws ArgumentException on an unknown name.
                    NetworkProtocol = (NetworkProtocolType)Enum.Parse(typeof(NetworkProtocolType), theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_SendBufferSize:
                // "Buffer" is also accepted as a name for the send buffer size.
                case "Buffer":
                    theString = GetXmlText(reader);
                    SendBufferSize = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_SendTimeOut:
                    theString = GetXmlText(reader);
                    SendTimeOut = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_SocketTimeOut:
                // "SocketTimeout", with a lowercase o, is also accepted as a name for the socket
                // timeout.
                case "SocketTimeout":
                    theString = GetXmlText(reader);
                    SocketTimeOut = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_ReceiveBufferSize:
                    theString = GetXmlText(reader);
                    ReceiveBufferSize = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_ReceiveTimeOut:
                    theString = GetXmlText(reader);
                    ReceiveTimeOut = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_MulticastTimeToLive:
                    theString = GetXmlText(reader);
                    MulticastTimeToLive = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                case XML_MulticastAdapterIndex:
                    theString = GetXmlText(reader);
                    MulticastAdapterIndex = int.Parse(theString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + reader.Name + ": " + theString);
                    break;

                default:
                    // All elements not handled above, including base port settings, are delegated
                    // to the base class.
                    base.ParseXml(reader);
                    break;
            }
        }



        /// <summary>
        /// Public method ToHashtable.
        /// </summary>
        /// <param name="hashtable"></param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Hashtable.Add throws ArgumentException on a duplicate key, so the base must not have
            // added any of these key names.
            base.ToHashtable(hashtable);

            hashtable.Add(XML_RemoteIpAddress, this.RemoteIpAddress);
            hashtable.Add(XML_RemotePort, this.RemotePort);
            // The protocol is stored as its integer value, while FromHashtable expects numeric
            // entries as boxed doubles and converts them back.
            hashtable.Add(XML_NetworkProtocol, (int)this.NetworkProtocol);

            hashtable.Add(XML_SocketTimeOut, this.SocketTimeOut);
            hashtable.Add(XML_SendBufferSize, this.SendBufferSize);
            hashtable.Add(XML_SendTimeOut, this.SendTimeOut);
            hashtable.Add(XML_ReceiveTimeOut, this.ReceiveTimeOut);
            hashtable.Add(XML_ReceiveBufferSize, this.ReceiveBufferSize);

            hashtable.Add(XML_MulticastTimeToLive, this.MulticastTimeToLive);
            hashtable.Add(XML_MulticastAdapterIndex, this.MulticastAdapterIndex);
            hashtable.Add(XML_Blocking, this.Blocking);
        }

        /// <summary>
        /// Public method FromHashtable.
        /// </summary>
        /// <param name="entry"></param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Keys must be strings, and the same aliases as ParseXml are accepted.
            string key = (string)entry.Key;

            switch (key)
            {
                case XML_Blocking:
                    // The value must be a boxed bool, or the unboxing cast throws
                    // InvalidCastException.
                    Blocking = (bool)entry.Value;
                    break;

                case XML_RemoteIpAddress:
                    RemoteIpAddress = (string)entry.Value;
                    break;

                case XML_RemotePort:
                    // Numbers are expected as boxed doubles; for example 3000.0 unboxes and
                    // truncates to 3000. A boxed int would fail the double unboxing cast.
                    RemotePort = (int)(double)entry.Value;
                    break;

                case XML_NetworkProtocol:
                    // The double is narrowed to int and then cast to the enum, so 1.0 becomes the
                    // enum member whose value is 1.
                    NetworkProtocol = (NetworkProtocolType)(int)(double)entry.Value;
                    break;

                case XML_SocketTimeOut:
                case "SocketTimeout":
                    SocketTimeOut = (int)(double)entry.Value;
                    break;

                case XML_SendBufferSize:
                case "Buffer":
                    SendBufferSize = (int)(double)entry.Value;
                    break;

                case XML_SendTimeOut:
                    SendTimeOut = (int)(double)entry.Value;
                    break;

                case XML_ReceiveBufferSize:
                    ReceiveBufferSize = (int)(double)entry.Value;
                    break;

                case XML_ReceiveTimeOut:
                    ReceiveTimeOut = (int)(double)entry.Value;
                    break;

                case XML_MulticastTimeToLive:
                    MulticastTimeToLive = (int)(double)entry.Value;
                    break;

                case XML_MulticastAdapterIndex:
                    MulticastAdapterIndex = (int)(double)entry.Value;
                    break;


                default:
                    // Unrecognized keys are handed to the base.
                    base.FromHashtable(entry);
                    break;
            }
        }



        private void setRemoteEndPoint(NetworkDeviceEndPoint value)
        {
            string methodName = "::setRemoteEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Guarantees an endpoint object to copy into, so the address and port setters below
            // don't hit their null-endpoint warning.
            if (remoteEndPoint == null)
            {
                remoteEndPoint = new NetworkDeviceEndPoint();
            }

            string ipAddress = string.Empty;
            int port = 0;
            // A null endpoint clears the configuration to an empty address and port 0, which
            // OpenConnection rejects because of the empty address.
            if (value != null)
            {
                ipAddress = value.AddressString;
                port = value.Port;
            }

            // When connected, the port is closed first so that the two setters below take their
            // disconnected branch and only store values; Connect then runs once with both changes.
            if (Connected)
            {
                Close(className + methodName);
                // Kept only for the failure log, and it is the same object that the setters below
                // modify.
                NetworkDeviceEndPoint old = remoteEndPoint;
                // Set the value properties without committing the connect.
                RemoteIpAddress = ipAddress;
                RemotePort = port;
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Failed to connect to new RemoteEndPoint: " + value.ToString() + ", old value: " + old.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                // Set the value properties without committing the connect.
                RemoteIpAddress = ipAddress;
                RemotePort = port;
            }
        }

        private void setRemoteIpAddress(string value)
        {
            string methodName = "::setRemoteIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Writes the new address into the endpoint object; a missing endpoint only logs a
            // warning.
            if (RemoteEndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": networkDeviceEndPoint == null");
            }
            else
            {
                if (Connected)
                {
                    // Close comes before the address changes, so the reconnect uses the new
                    // address. A failed reconnect leaves the port closed and is only logged.
                    Close(className + methodName);
                    string old = RemoteEndPoint.AddressString;
                    RemoteEndPoint.AddressString = value;
                    try
                    {
                        Connect();
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Failed to connect to new RemoteIpAddress: " + value + ", old value: " + old + ", because " + ex.ToString());
                    }
                }
                else
                {
                    RemoteEndPoint.AddressString = value;
                }
            }
        }

        private void setRemotePort(int value)
        {
            string methodName = "::setRemotePort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + value.ToString());

            // Same pattern as setRemoteIpAddress: when connected, close, store the new port and
            // reconnect; when not, only store it.
            if (RemoteEndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": networkDeviceEndPoint == null");
            }
            else
            {
                if (Connected)
                {
                    Close(className + methodName);
                    int old = RemoteEndPoint.Port;
                    RemoteEndPoint.Port = value;
                    try
                    {
                        Connect();
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Failed to connect to new RemotePort: " + value.ToString() + ", old value: " + old.ToString() + ", because " + ex.ToString());
                    }
                }
                else
                {
                    RemoteEndPoint.Port = value;
                }
            }
        }

        private void setNetworkProtocol(NetworkProtocolType value)
        {
            string methodName = "::setNetworkProtocol";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName + ": " + value.ToString());

            // Statistics follow the transport actually used: RTP is counted as UDP because
            // OpenConnection gives it a datagram socket.
            switch (value)
            {
                case NetworkProtocolType.RTP: DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.UDP; break;
                case NetworkProtocolType.TCP: DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.TCP; break;
                case NetworkProtocolType.UDP: DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.UDP; break;
                case NetworkProtocolType.unknown: DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.unknown; break;
                default: DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.unknown; break;
            }

            // A live connection is closed and reopened with the new protocol. Reconnect errors are
            // logged, so the new value stays stored even if the port ends up closed.
            if (Connected)
            {
                Close(className + methodName);
                NetworkProtocolType old = networkProtocol;
                networkProtocol = value;
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Failed to connect to new NetworkProtocol: " + value.ToString() + ", old value: " + old.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                networkProtocol = value;
            }
        }

        private void setMulticastAdapterIndex(int value)
        {
            string methodName = "::setMulticastAdapterIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Only a non-negative index forces a reconnect. Setting -1 while connected just stores
            // it, and it takes effect at the next open, when the interface option is skipped.
            if (Connected && (value >= 0))
            {
                Close(className + methodName);
                int old = multicastAdapterIndex;
                multicastAdapterIndex = value;
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Failed to connect to new MulticastAdapterIndex: " + value.ToString() + ", old value: " + old.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                multicastAdapterIndex = value;
            }
        }



        private void waitForResetEventAsyncConnectDone(int millisecondsTimeOut)
        {
            string methodName = "::waitForResetEventAsyncConnectDone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            if (connectDone == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "connectDone == null");
                return;
            }

            // Returns on the signal or on timeout. The event is then disposed and the field
            // cleared, so a late connect callback finds a closed handle and skips Set.
            connectDone.WaitOne(millisecondsTimeOut, true);
            if (connectDone != null)
            {
                connectDone.Dispose();
                connectDone = null;
            }
        }

        private void connectCallback(IAsyncResult ar)
        {
            string methodName = "::connectCallback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            try
            {
                // Every failure in this callback is caught below and logged, because an exception
                // escaping a thread-pool callback would end the process.
                if (ar == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "ar == null");
                    throw new ArgumentNullException(className + methodName + ": " + "ar == null");
                }
                // Retrieve the socket from the async state object.
                object[] asyncState = ar.AsyncState as object[];
                // Expects exactly [Socket, ManualResetEvent] as built in OpenConnection.
                if (asyncState == null || asyncState.Length != 2)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "asyncState == null || asyncState.Length != 2");
                    throw new ArgumentNullException(className + methodName + ": " + "asyncState == null || asyncState.Length != 2");
                }

                Socket socket = asyncState[0] as Socket;
                if (socket != null)
                {
                    // EndConnect is called only when the socket already reports connected.
                    if (socket.Connected)
                    {
                        socket.EndConnect(ar);
                    }
                }

                // Signal the main thread to continue.
                ManualResetEvent connectDone = asyncState[1] as ManualResetEvent;
                if (connectDone != null)
                {
                    if (connectDone.SafeWaitHandle != null)
                    {
                        // Set is called only while the handle is still open, because the waiting
                        // thread disposes the event once its wait returns or times out.
                        if (connectDone.SafeWaitHandle.IsClosed == false)
                        {
                            // Call the handle so that if the main thread times out the handler doesn't disappear.
                            connectDone.Set();
                        }
                    }
                }
                // Stops the stopwatch that OpenConnection restarted, so the log shows the
                // milliseconds the connect took.
                stopwatch.Stop();
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.INFORMATION_LogGeneral, className + methodName + ": " + stopwatch.ElapsedMilliseconds.ToString());
            }
            catch (Exception ex)
            {
                string exMessage = ": Failed to create network connection: " + Environment.NewLine + ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogMessageIds.ERROR_LogError, className + methodName + exMessage);
            }
        }



        private int sendSynchronously(byte[] buffer, int offset, int count)
        {
            string methodName = "::sendSynchronously";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            // Starts as count, so only the catch blocks and the null-socket return change the
            // result when no send happens.
            int bytes = count;

            // Use an explicit lock inside this interface driver so that send/receive synchronization
            // to prevent socket buffer overrun or collisions does not depend on the application.
            lock (SendLock)
            {
                try
                {
                    // Validation of parameters
                    if (buffer == null)
                    {
                        throw new ArgumentNullException("buffer == null");
                    }

                    // An invalid count throws here and is caught by the general handler below, so
                    // the call returns 0 instead of failing.
                    if (count < 1)
                    {
                        throw new ArgumentOutOfRangeException("count < 1");
                    }

                    if (Socket == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LogMessageIds.ERROR_LogError, className + methodName + ": Socket == null");
                        // Returns -1 without sending when there is no socket.
                        return -1;
                    }

                    if (Loopback)
                    {
                        // A loopback socket is bound, not connected, so each datagram is addressed
                        // explicitly to the configured endpoint.
                        bytes = Socket.SendTo(buffer, offset, count, SocketFlags.None, RemoteEndPoint);
                    }
                    else
                    {
                        bytes = Socket.Send(buffer, offset, count, SocketFlags.None);
                    }

                    // A short send is treated as a failure: the generic exception is caught below
                    // and 0 is returned, so Write counts all of count as lost.
                    if (bytes != count)
                    {
                        throw new Exception("bytes != count");
                    }
                }
                catch (SocketException se)
                {
                    bytes = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + se.ToString());
                    // Socket errors are logged and rethrown to Write's caller, unlike other
                    // exceptions, which end in a return of 0.
                    throw se;
                }
                catch (Exception ex)
                {
                    bytes = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + ex.ToString());
                }
            }

            return bytes;
        }



        private void asyncBeginSend(byte[] buffer, int offset, int size)
        {
            string methodName = "::asyncBeginSend";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            try
            {
                if (sendDone == null)
                {
                    sendDone = new ManualResetEvent(false);
                }
                // TxBytes is zeroed before the send starts; onAsyncDataSend stores its result in
                // the state array, not in TxBytes.
                TxBytes = 0;
                SocketError errorCode;
                // State layout [socket, event, boxed TxBytes, requested size] must stay in this
                // order and length, because onAsyncDataSend rejects anything but four entries.
                Socket.BeginSend(buffer, offset, size, SocketFlags.None, out errorCode, asyncSendCallback, new object[] { Socket, sendDone, TxBytes, size });
                // Waits up to SendTimeOut milliseconds. With the default 0 the wait returns at
                // once and disposes the event, so the callback skips Set and only records the
                // loss.
                waitForResetEventAsyncSendDone(SendTimeOut);
            }
            catch (Exception ex)
            {
                // Covers a missing socket or a BeginSend failure, so the whole requested size
                // counts as lost.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Exception caught - " + ex.Message);
                TxBytes = 0;
                TxLostBytes += size;
            }
        }

        private void waitForResetEventAsyncSendDone(int millisecondsTimeOut)
        {
            string methodName = "::waitForResetEventAsyncSendDone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            if (sendDone == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "sendDone == null");
                return;
            }

            // The wait result is ignored; the byte accounting happens in onAsyncDataSend either
            // way.
            sendDone.WaitOne(millisecondsTimeOut, false);
            if (sendDone != null)
            {
                sendDone.Dispose();
                sendDone = null;
            }
        }

        private void onAsyncDataSend(IAsyncResult ar)
        {
            string methodName = "::onAsyncDataSend";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            if (ar == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "IAsyncResult ar is null");
                throw new ArgumentNullException(className + methodName + ": " + "ar == null");
            }

            // Any other state shape throws inside this callback; asyncBeginSend always builds a
            // four-entry array.
            object[] asyncState = ar.AsyncState as object[];
            if (asyncState == null || asyncState.Length != 4)
            {
                throw new ArgumentNullException(className + methodName + ": " + "asyncState == null || asyncState.Length != 4");
            }

            Socket socket = asyncState[0] as Socket;
            if (socket == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "socket == null");
                throw new ArgumentNullException(className + methodName + ": " + "socket == null");
            }
            // EndSend's result is stored only in the state array. TxBytes is not updated here; the
            // loss is computed against the bytes EndSend reports, and a failed send counts as 0.
            int sent = 0;
            try
            {
                sent = socket.EndSend(ar);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Exception caught - " + ex.Message);
            }
            asyncState[2] = sent;
            // For example, size 100 with EndSend reporting 60 adds 40 to TxLostBytes; an EndSend
            // exception leaves sent at 0 and adds all 100.
            int count = (int)asyncState[3];
            TxLostBytes += count - sent;
            // Signal the main thread to continue.
            ManualResetEvent sendDone = asyncState[1] as ManualResetEvent;
            if (sendDone != null)
            {
                if (sendDone.SafeWaitHandle != null)
                {
                    // Set is called only while the handle is still open, since
                    // waitForResetEventAsyncSendDone disposes the event once its wait ends.
                    if (sendDone.SafeWaitHandle.IsClosed == false)
                    {
                        // Call the handle so that if the main thread times out the handler doesn't disappear.
                        sendDone.Set();
                    }
                }
            }
        }



        private void asynBeginReceive()
        {
            string methodName = "::asynBeginReceive";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

            try
            {
                // Each receive gets a fresh AsyncReceiveBuffer, so a completed callback's buffer
                // is never reused by the next receive.
                RxBytes = 0;
                AsyncReceiveBuffer asyncReceiveBuffer = new AsyncReceiveBuffer(Socket);
                // Reads up to BufferSize bytes; a BeginReceive failure, such as a null Socket, is
                // only logged and RxBytes stays 0.
                Socket.BeginReceive(asyncReceiveBuffer.Buffer, 0, asyncReceiveBuffer.BufferSize, SocketFlags.None, asyncReceiveCallback, asyncReceiveBuffer);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Exception caught - " + ex.Message);
                RxBytes = 0;
            }
        }

        private void onAsynDataReceive(IAsyncResult ar)
        {
            // The whole callback holds ReceiveLock, so receive completions are handled one at a
            // time.
            lock (ReceiveLock)
            {
                string methodName = "::onAsynDataReceive";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LogMessageIds.TRACE_LogAlways, className + methodName);

                if (ar == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "IAsyncResult ar is null");
                    return;
                }

                // Each check returns without calling EndReceive or starting another receive, which
                // ends the receive chain.
                if ((ar.AsyncState is AsyncReceiveBuffer) == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "(ar.AsyncState is AsyncReceiveBuffer) == false");
                    return;
                }

                AsyncReceiveBuffer asyncReceiveBuffer = (AsyncReceiveBuffer)ar.AsyncState;
                if (asyncReceiveBuffer == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "AsyncReceiveBuffer object is null.");
                    return;
                }

                if (asyncReceiveBuffer.Buffer.Length == 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "AsyncReceiveBuffer.Buffer.Length <= 0.");
                    return;
                }

                if (asyncReceiveBuffer.WorkSocket == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": " + "asyncReceiveBuffer.WorkSocket is null");
                    return;
                }

                if (asyncReceiveBuffer.WorkSocket.Connected == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.INFORMATION_LogGeneral, className + methodName + ": " + "asyncReceiveBuffer.WorkSocket.Connected is false");
                    return;
                }

                // Both the captured socket and the port's current socket must report connected
                // before the receive is completed.
                if (!Connected)
                {
                    string message = ": Received message when not connected.";
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.LogMessageIds.INFORMATION_LogGeneral, className + methodName + message);
                    return;
                }
                try
                {
                    // RxBytes gets this read's byte count, and the next receive is started at once
                    // to keep the chain going; an exception from either call is logged and ends
                    // the chain.
                    RxBytes = asyncReceiveBuffer.WorkSocket.EndReceive(ar);

                    asynBeginReceive();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LogMessageIds.WARNING_LogWarning, className + methodName + ": Exception caught - " + ex.Message);
                    return;
                }
            }
        }
    }
}
