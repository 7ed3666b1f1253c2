using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Utilities;
using CommonLibrary.Protocol;
using CommonLibrary.Servers;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// The base constructor calls InitializeProperties before this class's constructor body runs,
    /// so the lists, the lock and the default endpoint exist as soon as construction reaches this
    /// class. IsRunning from the base is the requested state and turns true as soon as
    /// StartListening returns. IsListening reports whether a socket is actually bound, which for
    /// TCP happens later, on the accept task.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NetworkDeviceServer : InformationServer
    {
        /// <summary>
        /// Prefix of every trace message in this class; InitializeProperties also uses it as the
        /// XML element name that closes this class's section.
        /// </summary>
        private const string className = nameof(NetworkDeviceServer);

        /// <summary>
        /// These names serve both as XML element names in WriteXml and ParseXml and as keys in
        /// ToHashtable and FromHashtable, so renaming one changes both the settings file and the
        /// hashtable form.
        /// </summary>
        private const string XML_IpAddress = "IpAddr";
        /// <summary>
        /// Protected, unlike its neighbours, so that derived classes can refer to the port element
        /// by the same name.
        /// </summary>
        protected const string XML_Port = "Port";
        private const string XML_NetworkProtocol = "Prtcl";
        private const string XML_AllowSameIpMultipleConnections = "AllowSameIpMultiple";
        private const string XML_Encoding = "Encoding";
        private const string XML_Description = "Description";

        /// <summary>
        /// Raised from the per-client TCP read tasks and from the UDP receive callback, not from
        /// the thread that called Start, so handlers run on those background threads.
        /// </summary>
        public event EventHandler<ClientDataReceivedEventArgs> ClientDataReceived; // interface element
        /// <summary>
        /// Raised by the accept task once the new client is in the lists. The lock has been
        /// released by then, and the client's read task has not started yet.
        /// </summary>
        public event EventHandler<IPEndPointEventArgs> ClientAdded;
        /// <summary>
        /// Raised by RemoveClient after the lock is released. It carries the endpoint that was
        /// passed to RemoveClient, which can be an endpoint rebuilt from text when the socket was
        /// already gone.
        /// </summary>
        public event EventHandler<IPEndPointEventArgs> ClientRemoved;

        /// <summary>
        /// Null means no recent UDP traffic. The first datagram after a quiet spell creates it and
        /// timer_Elapsed disposes it. The receive callback and timer_Elapsed touch it under
        /// timerLock.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Created by its field initializer, unlike the other fields, so it exists before the base
        /// constructor runs InitializeProperties.
        /// </summary>
        private readonly object timerLock = new object();
        /// <summary>
        /// Local interface used to join a multicast group. When it is null at start,
        /// startUdpListener fills it with the first non-loopback IPv4 address of the host, and that
        /// choice stays for later starts.
        /// </summary>
        private IPAddress primaryNicIpAddress;
        /// <summary>
        /// True only while a socket is bound and receiving. startUdpListener and the accept task
        /// set it after binding. StopListening, Dispose, the accept task's finally and a failing
        /// UDP receive clear it.
        /// </summary>
        private bool isListening;
        /// <summary>
        /// One statistics object per TCP client, at the same index as that client in
        /// tcpListenerClientList and its address in tcpListenerClients. Lookups through
        /// getTcpListenerClientIndex return an index into this list, so the alignment must hold.
        /// </summary>
        private List<IDataTranscieverStatistics> dataStats;
        /// <summary>
        /// Non-null only in UDP mode, from a successful start until StopListening, Dispose or a
        /// failing receive clears it. The receive callback tests it to decide whether to keep
        /// receiving.
        /// </summary>
        private UdpClient udpClient;
        /// <summary>
        /// Assigned on the accept task, not in StartListening, so it stays null until the bind
        /// succeeds. StopListening stops it to unblock AcceptTcpClient.
        /// </summary>
        private TcpListener tcpListener;
        /// <summary>
        /// Accepted TCP sockets in arrival order. The accept, send and remove paths change it under
        /// tcpListenerClientListLock.
        /// </summary>
        private List<TcpClient> tcpListenerClientList;
        /// <summary>
        /// Remote address text of each client, without the port, at the same index as its socket;
        /// exposed read-only as TcpListenerClients.
        /// </summary>
        private List<string> tcpListenerClients;
        /// <summary>
        /// Guards the three index-aligned lists. It also serialises every TCP write, because
        /// sendStreamData(byte[], TcpClient) writes inside it.
        /// </summary>
        private object tcpListenerClientListLock;
        /// <summary>
        /// The accept task. StopListening waits on it for a bounded time and Dispose disposes it.
        /// </summary>
        private Task taskTcpListener;
        /// <summary>
        /// One read task per accepted client. listen appends to it and
        /// disposeTcpClientListenerTasks waits on, disposes and empties it.
        /// </summary>
        private List<Task> tcpClientListenerTasks;
        /// <summary>
        /// Recreated on each TCP start. Cancelling it ends the accept task, and also the client
        /// read tasks, because they check the same token field between polls. The UDP path never
        /// reads it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationTokenSourceToken;
        /// <summary>
        /// Starts as unknown. setNetworkProtocol is the only place that writes it after
        /// construction, and it restarts a running listener around the write.
        /// </summary>
        private NetworkProtocolType networkProtocol;
        /// <summary>
        /// The endpoint object that is held. setEndPoint copies address and port into it instead of
        /// storing the object passed in, and IpAddress and Port read and write through it.
        /// </summary>
        private NetworkDeviceEndPoint endPoint;

        /// <summary>
        /// Assigning an object that differs from the held one copies its address and port through
        /// setEndPoint. The getter keeps returning the held instance, so the caller's object is not
        /// kept. The EndPoint change is raised in addition to any IpAddress and Port changes that
        /// the copy raises.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint EndPoint
        {
            get { return endPoint; }
            set
            {
                if (endPoint != value)
                {
                    setEndPoint(value);
                    OnPropertyChanged(nameof(EndPoint));
                }
            }
        }

        /// <summary>
        /// Text form of the endpoint's address, and the value that is persisted. An equal string is
        /// ignored. A new one goes through setIpAddress, which restarts a running listener. With no
        /// EndPoint it reads as an empty string and a set is dropped with a warning.
        /// </summary>
        [XmlElement(XML_IpAddress, IsNullable = false)]
        public virtual string IpAddress
        {
            get
            {
                if (EndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::" + nameof(IpAddress) + ".get: " + Description + " " + nameof(EndPoint) + " == null");
                    return string.Empty;
                }
                return EndPoint.AddressString;
            }
            set
            {
                if (EndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::" + nameof(IpAddress) + ".set: " + Description + " " + nameof(EndPoint) + " == null");
                }
                else if (EndPoint.AddressString != value)
                {
                    setIpAddress(value);
                    OnPropertyChanged(nameof(IpAddress));
                }
            }
        }

        /// <summary>
        /// Reads through to EndPoint.Port. An equal value is ignored. A new one goes through
        /// setPort, which stops and restarts a running listener on the new port.
        /// </summary>
        [XmlElement(XML_Port, IsNullable=false)]
        public virtual int Port
        {
            get
            {
                if (EndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::" + nameof(Port) + ".get: " + Description + " " + nameof(EndPoint) + " == null");
                    return -1;
                }
                return EndPoint.Port;
            }
            set
            {
                if (EndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::" + nameof(Port) + ".set: " + Description + " " + nameof(EndPoint) + " == null");
                }
                else if (EndPoint.Port != value)
                {
                    setPort(value);
                    OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// A change while running goes through setNetworkProtocol: the listener is stopped, the
        /// protocol switched and the listener started again. Switching from TCP to UDP therefore
        /// ends the accept task, whose finally closes every client, before the UdpClient binds.
        /// </summary>
        [XmlElement(XML_NetworkProtocol, IsNullable=false)]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get { return networkProtocol; }
            set
            {
                if (networkProtocol != value)
                {
                    setNetworkProtocol(value);
                    OnPropertyChanged(nameof(NetworkProtocol));
                }
            }
        }

        /// <summary>
        /// The private setter raises a change only on a real transition. It is set from the accept
        /// task and from the UDP callback, so this notification can arrive on those threads.
        /// </summary>
        [XmlIgnore]
        public bool IsListening
        {
            get { return isListening; }
            private set
            {
                if (isListening != value)
                {
                    isListening = value;
                    OnPropertyChanged(nameof(IsListening));
                }
            }
        }

        /// <summary>
        /// Plain auto-property with default true. A change takes effect at the next accepted client
        /// or the next RemoveClient call; the listener is not restarted.
        /// </summary>
        [XmlElement(XML_AllowSameIpMultipleConnections, IsNullable = false)]
        public bool AllowSameIpMultipleConnections { get; set; }

        /// <summary>
        /// AsReadOnly wraps the live list instead of copying it, so the returned view follows later
        /// additions and removals.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<string> TcpListenerClients { get { return tcpListenerClients.AsReadOnly(); } }

        /// <summary>
        /// Used by every string overload of SendStreamData. It is persisted by WebName, for example
        /// utf-8, which Encoding.GetEncoding turns back into an encoding in ParseXml and
        /// FromHashtable.
        /// </summary>
        [XmlElement(XML_Encoding, IsNullable = false)]
        public System.Text.Encoding Encoding { get; set; }

        /// <summary>
        /// Live read-only view of dataStats, one entry per TCP client at the same index as
        /// TcpListenerClients.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<IDataTranscieverStatistics> DataStats { get { return dataStats.AsReadOnly(); } }

        /// <summary>
        /// Free text that follows the class prefix in almost every trace line. It defaults to the
        /// class name set in InitializeProperties.
        /// </summary>
        [XmlElement(XML_Description, IsNullable = false)]
        public string Description { get; set; }

        [XmlIgnore]
        public virtual string EndpointDescription
        {
            // The text depends on which socket exists. It is the TCP listener's bound local
            // endpoint once the accept task has bound it; otherwise the configured EndPoint when a
            // UdpClient exists; otherwise the literal "endpoint". In each case a comma and
            // Description follow.
            get
            {
                if (tcpListener != null)
                {
                    return tcpListener.LocalEndpoint + "," + Description;
                }
                else if (udpClient != null)
                {
                    return EndPoint.ToString() + "," + Description;
                }
                return "endpoint," + Description;
            }
        }

        /// <summary>
        /// use if multiple network interfaces are set up. udpClient will listen to IPAddress.Any as default.
        /// use this PrimaryNicIpAddress to force udp over a specific network interface card.
        /// </summary>
        public IPAddress PrimaryNicIpAddress
        {
            get { return primaryNicIpAddress; }
            set
            {
                if (primaryNicIpAddress != value)
                {
                    // Read only when a multicast group is joined in startUdpListener. The setter
                    // does not restart anything, so a new value takes effect at the next start.
                    primaryNicIpAddress = value;
                    OnPropertyChanged(nameof(PrimaryNicIpAddress));
                }
            }
        }

        /// <summary>
        /// By the time this body runs the base constructor has already run InitializeProperties.
        /// The server is fully defaulted but stopped, and NetworkProtocol is unknown until it is
        /// set.
        /// </summary>
        public NetworkDeviceServer() : base()
        {
            string callSign = "::" + nameof(NetworkDeviceServer);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);
        }

        /// <summary>
        /// Dispose sets tcpListener to null without calling Stop on it, and it runs after
        /// base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            string callSign = "::" + nameof(Dispose);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // base.Dispose calls Stop, which reaches the StopListening override and shuts the
            // sockets and the accept task down first. The steps below release whatever that left.
            // Each is guarded by a null check and clears its field, so a second Dispose finds
            // nothing left to release.
            base.Dispose();

            if (udpClient != null)
            {
                udpClient.Close();
                udpClient = null;
            }

            if (tcpListener != null)
            {
                tcpListener = null;
            }

            // These two run without tcpListenerClientListLock. closeTcpListenerClients empties all
            // three lists, and disposeTcpClientListenerTasks cancels the token source before
            // waiting on and disposing each client task.
            closeTcpListenerClients();
            disposeTcpClientListenerTasks();

            // Task.Dispose throws InvalidOperationException for a task that has not finished, so
            // this step depends on StopListening having let the accept task complete.
            if (taskTcpListener != null)
            {
                taskTcpListener.Dispose();
                taskTcpListener = null;
            }

            // Disposed after the client tasks, which check its token, have been waited on.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }

            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            // Raises an IsListening change if the server was still marked as listening.
            IsListening = false;
        }

        public void SendStreamData(string data)
        {
            string callSign = "::" + nameof(SendStreamData) + "(" + nameof(String) + ")";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // Returns silently while not listening, so text sent before the accept task has bound
            // the TCP socket is dropped.
            if (!IsListening)
            {
                return;
            }

            // http://support.microsoft.com/default.aspx?scid=kb;EN-US;q313675
            byte[] bytes = Encoding.GetBytes(data);

            // The one-argument byte overload is the broadcast: it writes to every client in
            // tcpListenerClientList. Under UDP no clients are ever added to that list, so nothing
            // is sent.
            sendStreamData(bytes);
        }

        public void SendStreamData(string data, IPEndPoint endPoint)
        {
            string callSign = "::" + nameof(SendStreamData) + "(" + nameof(String) + ", " + nameof(TcpClient) + ")";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (!IsListening)
            {
                return;
            }

            // http://support.microsoft.com/default.aspx?scid=kb;EN-US;q313675
            byte[] bytes = Encoding.GetBytes(data);

            // Passes the bytes to the overload that chooses between UDP and TCP by
            // NetworkProtocol.
            SendStreamData(bytes, endPoint);
        }

        public void SendStreamData(byte[] data, IPEndPoint endPoint)
        {
            string callSign = "::" + nameof(SendStreamData) + "(" + nameof(String) + ", " + nameof(IPEndPoint) + ")";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // Unlike the string overloads, this one leaves a warning trace when called while not
            // listening.
            if (!IsListening)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": not listening");
                return;
            }

            // UDP needs no client lookup: the datagram goes straight to endPoint through BeginSend
            // on udpClient.
            if (NetworkProtocol == NetworkProtocolType.UDP)
            {
                sendStreamData(data, endPoint);
            }
            else
            {
                // tmpEx carries an unexpected failure out of the lock. found records that a client
                // was dropped, so that one TcpListenerClients change can be raised. contained
                // records that a client with this endpoint existed, even if the write to it then
                // failed.
                Exception tmpEx = null;
                bool found = false;
                bool contained = false;
                lock(tcpListenerClientListLock)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));


                    // No connected clients means there is nothing to send, and the method returns
                    // quietly.
                    if (tcpListenerClientList == null || tcpListenerClientList.Count <= 0)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                        return;
                    }

                    try
                    {
                        // Clients are searched from the end so that removing a failing client does
                        // not skip any entries.
                        for (int i = tcpListenerClientList.Count - 1; i >= 0; i--)
                        {
                            try
                            {
                                IPEndPoint ipEndPoint = tcpListenerClientList[i].Client.RemoteEndPoint as IPEndPoint;
                                // This compares address and port, so a caller's endpoint matches
                                // any endpoint object with the same values.
                                if (ipEndPoint != null && ipEndPoint.Equals(endPoint))
                                {
                                    contained = true;
                                    // A write failure comes back as InvalidOperationException and
                                    // is handled by the catch below. In that case the break is
                                    // skipped, so the backward scan goes on over the remaining
                                    // clients.
                                    sendStreamData(data, tcpListenerClientList[i]);
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + ex.Message);
                                    // A failed send removes the client from both lists and its
                                    // dataStats entry by index.
                                    tcpListenerClientList.RemoveAt(i);
                                    // The name list is trimmed at the same index as the socket
                                    // list, keeping the two aligned for the next index lookup.
                                    tcpListenerClients.RemoveAt(i);
                                    if (i < dataStats.Count) dataStats.RemoveAt(i);
                                    found = true;
                                }
                                catch(Exception ex2)
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + ex2.Message);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " exception: " + ex.Message);
                        tmpEx = ex;
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                }
                if (tmpEx != null)
                {
                    // The failure is rethrown after the lock is released, so other threads waiting
                    // on the lock are not held up by the exception.
                    throw tmpEx;
                }
                // When no client matched, the method only logs a warning. For example, sending to
                // a client that has already disconnected and been pruned leaves contained false
                // and returns without error.
                if (!contained)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " TcpClient not found: " + endPoint.ToString());
                }
                // Raised after the lock has been released, so handlers can read TcpListenerClients
                // or send again without waiting on the lock.
                if (found)
                {
                    OnPropertyChanged(nameof(TcpListenerClients));
                }
            }
        }

        public override string ToString()
        {
            string callSign = "::" + nameof(ToString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // info is the listener's bound local endpoint once TCP is up, otherwise only the
            // configured port number. For example, a stopped server on port 4001 in single-connect
            // mode with no clients yields "4001," followed by the shortened encoding name and
            // ",single-connect".
            string info = string.Empty;

            if (tcpListener != null && tcpListener.LocalEndpoint != null)
            {
                info = tcpListener.LocalEndpoint.ToString();
            }
            else
            {
                info += Port.ToString();
            }

            string encodingName = Encoding.ToString();
            // This keeps only the text after the last '.', which shortens the encoding's type name
            // for display.
            if(encodingName.Contains('.'))
            {
                encodingName = encodingName.Substring(encodingName.LastIndexOf('.') + 1);
            }
            string mltpl = "multi-connect";
            if (!AllowSameIpMultipleConnections)
            {
                mltpl = "single-connect";
            }
            // Each connected client's address is appended after a comma. Only the address appears,
            // without the port, because tcpListenerClients stores address text.
            string clients = string.Empty;
            foreach (var client in tcpListenerClients)
            {
                clients += "," + client;
            }

            return info + "," + encodingName + "," + mltpl + clients;
        }

        public override void WriteXml(XmlWriter writer)
        {
            string callSign = "::" + nameof(WriteXml);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // The base writes nothing of its own, so these elements are the whole section. The end
            // element is written by the caller, for example SaveOptionSettings.
            base.WriteXml(writer);

            // Port is written as decimal text, NetworkProtocol as its enum name, the flag as True
            // or False and Encoding by WebName. ParseXml reads each of these forms back.
            WriteString(writer, XML_IpAddress, IpAddress);
            WriteString(writer, XML_Port, Port.ToString());
            WriteString(writer, XML_NetworkProtocol, NetworkProtocol.ToString());
            WriteString(writer, XML_AllowSameIpMultipleConnections, AllowSameIpMultipleConnections.ToString());
            WriteString(writer, XML_Encoding, Encoding.WebName);
            WriteString(writer, XML_Description, Description.ToString());
        }

        protected override void InitializeProperties()
        {
            // This override does not call base.InitializeProperties. The end element name set
            // below is therefore the fixed name of this class rather than the runtime type name,
            // and the base's SaveOptionSettings writes its root element under that same name.
            string callSign = "::" + nameof(InitializeProperties);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // The element name of this class marks the end of its XML section when reading.
            ReadXmlEndElementName = className;
            // The default description is the class name, so traces can tell servers apart only
            // after Description has been set.
            Description = ReadXmlEndElementName;
            tcpClientListenerTasks = new List<Task>();
            udpClient = null;
            AllowSameIpMultipleConnections = true;
            tcpListenerClients = new List<string>();
            tcpListenerClientList = new List<TcpClient>();
            // The lock is created here, during the base constructor, before any task or send can
            // use it.
            tcpListenerClientListLock = new Object();

            // Assigned through the EndPoint setter. endPoint is still null, so setEndPoint creates
            // a fresh instance and copies the new object's address and port into it. IsRunning is
            // false at this point, so no restart is attempted.
            EndPoint = new NetworkDeviceEndPoint();
            // The default address is any local address, so an unconfigured server listens on every
            // interface.
            IpAddress = IPAddress.Any.ToString();
            // Goes through the setter. IsRunning is false, so setNetworkProtocol only stores the
            // value.
            NetworkProtocol = NetworkProtocolType.unknown;
            dataStats = new List<IDataTranscieverStatistics>();
            // The system default ANSI code page is used unless the Encoding setting overrides it.
            Encoding = System.Text.Encoding.Default;

            // Set through fields, not properties, so no change notifications are raised for these
            // defaults.
            isListening = false;
            primaryNicIpAddress = null;
            timer = null;
        }

        protected override void StartListening()
        {
            string callSign = "::" + nameof(StartListening);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // A second Start while running returns here without checking the settings again.
            if (IsRunning)
            {
                return;
            }

            // Use of parse intentionally blows an exception
            if (IpAddress != IPAddress.Any.ToString())
            {
                IPAddress.Parse(IpAddress);
            }
            // The port must be within 0..65535. The -1 returned when no EndPoint exists is
            // rejected here.
            if ((Port < IPEndPoint.MinPort) || (Port > IPEndPoint.MaxPort))
            {
                throw new ArgumentOutOfRangeException(nameof(Port) + ": " + Port.ToString());
            }

            // base.StartListening sets IsRunning only if the protocol start returned without
            // throwing. A UDP bind error therefore leaves IsRunning false. A TCP bind error
            // happens later on the accept task and does not.
            if (NetworkProtocol == NetworkProtocolType.UDP)
            {
                startUdpListener();
                base.StartListening();
            }
            else if (NetworkProtocol == NetworkProtocolType.TCP)
            {
                startTcpListener();
                base.StartListening();
            }
            else
            {
                // Only UDP and TCP can be started. The default protocol is unknown, so a server
                // that has not been configured throws.
                throw new NotSupportedException();
            }
        }

        private void startUdpListener()
        {
            string callSign = "::" + nameof(startUdpListener);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // StartListening has already returned early when the server is running, so on that
            // path this test always passes.
            if (IsRunning)
            {
                return;
            }

            // Multicast needs a local interface to join on. If none is configured, the first
            // non-loopback IPv4 address of the host is used. If the host has none, udpClient stays
            // null and the listener reports that it failed to start.
            if (InterfaceSocket.IsMulticastIpAddress(EndPoint.Address))
            {
                // Dns.GetHostEntry can throw. That exception leaves through StartListening before
                // IsRunning is set.
                if (PrimaryNicIpAddress == null)
                {
                    // find the computer's non-loopback ip address
                    string host = Dns.GetHostName();
                    IPHostEntry entry = Dns.GetHostEntry(host);
                    foreach (IPAddress ip in entry.AddressList)
                    {
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            if (InterfaceSocket.IsLoopbackIpAddress(ip, false))
                            {
                                continue;
                            }
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 8, className + callSign + ": " + Description + " choosing default NIC address: " + ip.ToString());
                            // Going through the property raises PrimaryNicIpAddress, and the
                            // chosen address is kept for later starts.
                            PrimaryNicIpAddress = ip;
                            break;
                        }
                    }
                }

                // The socket binds to any local address on the configured port and then joins the
                // group on the chosen interface; the group address itself is never bound.
                if (PrimaryNicIpAddress != null)
                {
                    // probably need the following two lines in a more complex environment
                    IPEndPoint localEndpoint = new IPEndPoint(IPAddress.Any, EndPoint.Port);
                    udpClient = new UdpClient(localEndpoint);
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + nameof(UdpClient.JoinMulticastGroup) + ": " + EndPoint.ToString() + ", local adapter: " + PrimaryNicIpAddress.ToString());
                    udpClient.JoinMulticastGroup(EndPoint.Address, PrimaryNicIpAddress);
                }
            }
            else
            {
                // Unicast binds directly to the configured endpoint. With the default address this
                // binds every interface. A port already in use makes this constructor throw
                // SocketException, which leaves through StartListening.
                udpClient = new UdpClient(EndPoint);
            }

            // udpClient can be null here only in the multicast branch, when no interface address
            // was found.
            if (udpClient == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " UDP server failed to start on " + EndPoint.ToString());
                IsListening = false;
            }
            else
            {
                // Calls the EndReceive method, which returns the UDP datagram
                // and the IP address and port number of the host that sent the datagram.
                udpClient.BeginReceive(new AsyncCallback(udpClientDataReceived), null);
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " UDP server has started on " + EndPoint.ToString() + ". Waiting for a connection...");
                // Set on the caller's thread, so IsListening is already true when StartListening
                // returns for UDP.
                IsListening = true;
            }
        }

        private void startTcpListener()
        {
            string callSign = "::" + nameof(startTcpListener);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (IsRunning)
            {
                return;
            }

            // A fresh token source is made for each start, because one that has been cancelled
            // cannot be reset. The old one is disposed first.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Dispose();
            }
            // The token is copied into a field because the accept task and every client read task
            // check the field, not the source.
            cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSourceToken = cancellationTokenSource.Token;

            // Accepting runs on its own task because AcceptTcpClient blocks. StopListening ends
            // the wait by stopping tcpListener, which makes the accept throw SocketException.
            taskTcpListener = Task.Factory.StartNew(() =>
            {
                // StartNew also receives the token. If the source is cancelled before the task is
                // scheduled, neither the body nor its finally runs.
                try
                {
                    Debugging.TRACE_EVENT(TraceEventType.Start, 256, className + callSign + ": taskTcpListener starting");

                    bool localListenStarted = false;

                    // The bind is retried every 10 s until Start succeeds or the token is
                    // cancelled. During the retries IsRunning is already true while IsListening
                    // stays false. A StopListening that arrives during the sleep waits at most 5
                    // s, so it can return before this task notices the cancellation.
                    while (!localListenStarted)
                    {
                        try
                        {
                            // This binds to any local address on the configured port. The
                            // IpAddress setting is not used for TCP binding.
                            tcpListener = new TcpListener(IPAddress.Any, Port);
                            tcpListener.Start();
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " TCP server has started on " + tcpListener.LocalEndpoint.ToString() + ". Waiting for a connection...");

                            localListenStarted = true;
                            IsListening = true;
                        }
                        catch (Exception ex)
                        {
                            // A listener that was created but failed to start is stopped and
                            // dropped, so the next pass builds a new one.
                            if (tcpListener != null)
                            {
                                tcpListener.Stop();
                                tcpListener = null;
                            }
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + ex.ToString());
                            // XP needs a rest of 5 seconds between calls to start
                            Thread.Sleep(10000);
                            if (checkForCancellation(cancellationTokenSourceToken))
                            {
                                return;
                            }
                        }
                    }

                    // Enter the listening loop.
                    while (true)
                    {
                        // Checked at the top of every pass, so a stop that arrives between clients
                        // ends the loop before the next accept.
                        if (checkForCancellation(cancellationTokenSourceToken))
                        {
                            return;
                        }

                        // Perform a blocking call to accept requests.
                        // You could also user server.AcceptSocket() here.

                        TcpClient client = null;
                        try
                        {
                            client = tcpListener.AcceptTcpClient(); // exception thrown when server stopped
                        }
                        catch (SocketException ex)
                        {
                            // 10004 = tcpListener server stopped, Exception is blown when server stopped while
                            // blocking on AcceptClient()
                            // 10035 = no messages are queued for packet to udp multicast server manager
                            // 10060 = operation timed out waiting for accept
                            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + ex.Message);
                            // If the accept failed because of a cancelled stop, this throws, and
                            // the catch below logs it as cancellation. Otherwise the task just
                            // returns. Either way the finally block closes all clients.
                            cancellationTokenSourceToken.ThrowIfCancellationRequested();
                            // Any exception other than SocketException, thrown at the accept or
                            // later in the pass, ends the loop through the general catch below
                            // instead.
                            return;
                        }

                        if (client == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " client == null");
                            return;
                        }

                        // Checked again after the accept, so a client accepted just as the server
                        // stops is not added to the lists.
                        if (checkForCancellation(cancellationTokenSourceToken))
                        {
                            return;
                        }
                        // Stale clients are pruned before the new one is added. This keeps the
                        // index-aligned lists limited to live sockets.
                        bool needClientListNotifcation = this.updateClientList();
                        // In single-connect mode, an earlier client from the same address, or the
                        // same loopback port, is closed and dropped before the new one is added.
                        if (!AllowSameIpMultipleConnections)
                        {
                            // The new client is not in the list yet, so only earlier connections
                            // can match. Example with AllowSameIpMultipleConnections false:
                            // clients from address A on ports 4000 and 4100 exist and a new one
                            // arrives from A:4200. Both earlier clients are closed and removed,
                            // and ClientRemoved fires once, carrying A:4200.
                            if(removeClient(client))
                            {
                                needClientListNotifcation = true;
                            }
                        }

                        DataTranscieverStatistics dataTranscieverStatistics;
                        lock (tcpListenerClientListLock)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));

                            // add to queue under lock
                            try
                            {
                                // tcpListenerClientList, tcpListenerClients and dataStats are
                                // appended together under the lock so that they stay
                                // index-aligned. Lookups by index depend on this.
                                tcpListenerClientList.Add(client);
                                // Only the address is kept, so two clients from one host appear as
                                // the same string. The cast takes the socket's remote endpoint as
                                // an IP endpoint.
                                tcpListenerClients.Add(((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString());

                                dataTranscieverStatistics = new DataTranscieverStatistics();
                                dataTranscieverStatistics.PropertyChanged += dataTranscieverStatistics_PropertyChanged;
                                dataStats.Add(dataTranscieverStatistics);

                                // The DataStats change is raised inside the lock, so its handlers
                                // run while the lock is held.
                                OnPropertyChanged(nameof(DataStats));
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + ex.Message);
                            }

                            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                        }
                        // client count changed
                        needClientListNotifcation = true;
                        // The message names the client's full remote endpoint, unlike
                        // tcpListenerClients, which keeps only the address.
                        string info = Description + " " + "adding tcp client: " + client.Client.RemoteEndPoint.ToString() + ", EndPoint: " + EndPoint.ToString() + ", client count: " + tcpListenerClientList.Count.ToString();
                        if(this.EventLogger != null)
                        {
                            this.EventLogger.WriteLine(info);
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + info);

                        if (needClientListNotifcation)
                        {
                            // client count changed
                            OnPropertyChanged(nameof(TcpListenerClients));
                            logTcpClients();
                        }

                        // ClientAdded is raised before listen starts the client's read task, so
                        // data from this client is not read until every handler has returned. A
                        // handler can already send to the client, because the client is in the
                        // lists.
                        OnClientAdded((IPEndPoint)client.Client.RemoteEndPoint);

                        // listen only starts a task and returns at once, so the loop goes back to
                        // accept the next client.
                        listen(client);
                    }
                }
                catch (OperationCanceledException e)
                {
                    // Reached when the accept's SocketException followed a cancelled stop, because
                    // ThrowIfCancellationRequested rethrows as cancellation.
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + e.Message);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + ex.Message);
                }
                finally
                {
                    // clean up client tasks
                    bool needClientListNotifcation = false;
                    // The finally runs on every exit from the accept loop: stop, cancellation,
                    // accept error or unexpected exception. It tears down all clients and their
                    // read tasks under the lock before clearing IsListening. It also cancels the
                    // shared token source through disposeTcpClientListenerTasks, even when the
                    // loop ended for a reason other than a stop.
                    lock(tcpListenerClientListLock)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));
                        try
                        {
                            needClientListNotifcation = closeTcpListenerClients();
                            disposeTcpClientListenerTasks();
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + ex.Message);
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                    }
                    if (needClientListNotifcation)
                    {
                        OnPropertyChanged(nameof(TcpListenerClients));
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + callSign + ": " + Description + " taskTcpListener stopped");
                    IsListening = false;
                }

            }, cancellationTokenSourceToken);
        }

        protected bool RemoveClient(IPEndPoint remoteIpEndPoint)
        {
            string callSign = "::" + nameof(RemoveClient);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // A null endpoint removes nothing and raises no event.
            if (remoteIpEndPoint == null)
            {
                return false;
            }

            // find the tcp client
            bool needClientListNotifcation = false;
            lock(tcpListenerClientListLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));
                try
                {
                    // The loop runs backwards so that RemoveAt does not shift the indexes still to
                    // be visited. Every match is removed, not just the first.
                    for (int i = tcpListenerClientList.Count - 1; i >= 0 ; i--)
                    {
                        var ipAddress = ((IPEndPoint)tcpListenerClientList[i].Client.RemoteEndPoint).Address;
                        var remoteAddress = remoteIpEndPoint.Address;

                        // Addresses are compared by their text form, so an address of one family
                        // never matches one of another.
                        if (ipAddress.ToString() == remoteAddress.ToString())
                        {
                            if (AllowSameIpMultipleConnections || ipAddress.ToString() == "127.0.0.1")
                            {
                                var myPort = ((IPEndPoint)tcpListenerClientList[i].Client.RemoteEndPoint).Port;
                                if (myPort != remoteIpEndPoint.Port)
                                {
                                    continue;
                                }
                            }

                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " removing client: " + tcpListenerClientList[i].Client.RemoteEndPoint.ToString());

                            // Each of the three lists is bounds-checked separately. If earlier
                            // failures left them out of step, the removal still goes ahead instead
                            // of throwing.
                            if (i < tcpListenerClientList.Count)
                            {
                                // The socket is closed before it is dropped, which also makes its
                                // read task see a dead connection and end.
                                tcpListenerClientList[i].Close();
                                tcpListenerClientList.RemoveAt(i);
                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " index >= this." + nameof(tcpListenerClientList) + ".Count");
                            }

                            if (i < tcpListenerClients.Count)
                            {
                                tcpListenerClients.RemoveAt(i);
                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " index >= this." + nameof(tcpListenerClients) + ".Count");
                            }

                            if (i < dataStats.Count)
                            {
                                dataStats.RemoveAt(i);
                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " index >= this." + nameof(dataStats) + ".Count");
                            }

                            needClientListNotifcation = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + ex.Message);
                }
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
            }
            // RemoveClient does not raise the TcpListenerClients change itself. A true result
            // tells callers to raise it, as the accept loop and the client read tasks do.
            if (needClientListNotifcation)
            {
                if (this.EventLogger != null)
                {
                    this.EventLogger.WriteLine("removing tcp client: " + remoteIpEndPoint.ToString());
                }
                logTcpClients();

                // ClientRemoved is raised outside the lock, so handlers can call back into the
                // server without deadlocking.
                OnClientRemoved(remoteIpEndPoint);
            }

            return needClientListNotifcation;
        }

        protected override void StopListening()
        {
            string callSign = "::" + nameof(StopListening);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // A server that is already stopped returns at once, so Stop can be called repeatedly.
            if (!IsRunning)
            {
                return;
            }

            // IsRunning goes false before any socket is closed. A setter that calls StartListening
            // right after this therefore sees a stopped server and runs the full start.
            base.StopListening();

            // Closing the UdpClient completes the pending BeginReceive. The callback then either
            // finds udpClient null and returns without re-arming, or EndReceive throws and its
            // catch clears IsListening.
            if (udpClient != null)
            {
                udpClient.Close();
                udpClient = null;
            }

            // Stopping tcpListener makes the blocking AcceptTcpClient throw, which is how the
            // accept task wakes up and leaves its loop.
            if (tcpListener != null)
            {
                tcpListener.Stop();
                tcpListener = null;
            }

            if (cancellationTokenSource != null)
            {
                // Cancelling also reaches every client read task, since they check the same token
                // between their 10 ms polls.
                cancellationTokenSource.Cancel();
                // give a little chance for cancellation to happen
                Thread.Sleep(10);
            }
            if (taskTcpListener != null)
            {
                int attempts = 0;
                // Waits up to 5 × 1000 ms for the accept task to finish. A faulted or cancelled
                // task also ends the wait.
                while (!taskTcpListener.IsCompleted && !taskTcpListener.IsCanceled && !taskTcpListener.IsFaulted && attempts < 5)
                {
                    try
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " taskTcpListenerStart.IsCompleted == false, waiting 1000 msec...");
                        taskTcpListener.Wait(1000); // wait
                        attempts++;
                    }
                    catch (AggregateException e)
                    {
                        // When Wait throws, attempts is not incremented. A task that threw is then
                        // faulted or cancelled, so the while condition ends the wait.
                        foreach (var v in e.InnerExceptions)
                        {
                            // A cancelled task is recognised by its message text; any other inner
                            // exception is traced as a warning.
                            if (v.Message == "A task was canceled.")
                            {
                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + v.Message);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " EndPoint: " + EndPoint.ToString() + ", Exception: " + e.Message);
                    }
                }
            }

            // Cleared here as well as in the accept task's finally, so IsListening is false when
            // StopListening returns even if that task is still finishing.
            IsListening = false;
        }

        protected virtual void AddMessageToTransmitQueue(IDeviceMessage deviceMessage, bool localEndpointsOnly = false)
        {
            string callSign = "::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // A null message throws before anything is written.
            if (deviceMessage == null)
            {
                throw new ArgumentNullException(className + callSign);
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + callSign + ": " + Description + " adding command to  queue: " + deviceMessage.ToString() + ": " + deviceMessage.Message);

            // No queue is kept: the message's Data is written at once to the TCP clients through
            // the broadcast. localEndpointsOnly limits the write to loopback clients. No
            // IsListening check is made on this path.
            sendStreamData(deviceMessage.Data, localEndpointsOnly);
        }

        protected virtual void AddMessageToTransmitQueue(IDeviceMessage deviceMessage, object sender)
        {
            string methodMame = "::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodMame);

            if (deviceMessage == null)
            {
                throw new ArgumentNullException(className + methodMame);
            }

            // sender must be an IPEndPoint. The call then resolves to sendStreamData(byte[],
            // EndPoint), which uses BeginSend under UDP and otherwise writes to the first TCP
            // client with that exact address and port.
            if (!(sender is IPEndPoint))
            {
                throw new ArgumentException(className + methodMame);
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodMame + ": " + Description + " adding command to  queue: " + deviceMessage.ToString() + ": " + deviceMessage.Message);

            sendStreamData(deviceMessage.Data, (sender as IPEndPoint));
        }

        protected virtual void AddMessageToTransmitQueue(IDeviceMessage deviceMessage, List<EndPoint> endPoints)
        {
            string callSign = "::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (deviceMessage == null)
            {
                throw new ArgumentNullException(className + callSign);
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + callSign + ": " + Description + " adding command to  queue: " + deviceMessage.ToString() + ": " + deviceMessage.Message);

            // Each endpoint in the list is matched separately against the TCP clients. Under UDP
            // nothing is sent, because the list method only walks the TCP client list.
            sendStreamData(deviceMessage.Data, endPoints);
        }

        protected void ClearTransmitQueue()
        {
            string callSign = "::" + nameof(ClearTransmitQueue);
            // Only writes a trace. Every send in this class writes immediately, so no stored queue
            // exists to clear.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);
        }

        protected virtual void OnClientDataReceived(ClientDataReceivedEventArgs e)
        {
            string callSign = "::" + nameof(OnClientDataReceived);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // Handlers run on the caller's thread: a client read task for TCP, or the receive
            // callback for UDP. Under UDP the next BeginReceive is issued only after they return,
            // so a slow handler delays further datagrams.
            if (ClientDataReceived != null)
            {
                ClientDataReceived(this, e);
            }
        }

        protected virtual void OnClientAdded(IPEndPoint ipEndPoint)
        {
            string callSign = "::" + nameof(OnClientAdded);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (ClientAdded != null)
            {
                IPEndPointEventArgs ipEndPointEventArgs = new IPEndPointEventArgs(ipEndPoint);
                ClientAdded(this, ipEndPointEventArgs);
            }
        }

        protected virtual void OnClientRemoved(IPEndPoint ipEndPoint)
        {
            string callSign = "::" + nameof(OnClientRemoved);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (ClientRemoved != null)
            {
                IPEndPointEventArgs ipEndPointEventArgs = new IPEndPointEventArgs(ipEndPoint);
                ClientRemoved(this, ipEndPointEventArgs);
            }
        }

        protected override void ParseXml(XmlReader reader)
        {
            string callSign = "::" + nameof(ParseXml);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            string xmlText = string.Empty;
            // Dispatches on the current element name. Unknown names go to the base, which traces a
            // warning and reads nothing.
            switch (reader.Name)
            {
                case XML_IpAddress:
                    {
                        // Setting IpAddress or Port here while the server is running restarts the
                        // listener, as any other assignment would.
                        IpAddress = GetXmlText(reader);
                        xmlText = IpAddress;
                        Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + callSign + ": " + reader.Name + ": " + xmlText);
                        break;
                    }
                case XML_Port:
                    {
                        xmlText = GetXmlText(reader);
                        // int.Parse throws FormatException on text that is not a whole number, and
                        // the port range is checked only at the next start.
                        Port = int.Parse(xmlText);
                        Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + callSign + ": " + reader.Name + ": " + xmlText);
                        break;
                    }
                case XML_NetworkProtocol:
                    {
                        xmlText = GetXmlText(reader);
                        // Enum.Parse accepts the name that WriteXml writes, such as TCP, and also
                        // a numeric string. The match is case-sensitive.
                        NetworkProtocol = (NetworkProtocolType)Enum.Parse(typeof(NetworkProtocolType), xmlText);
                        Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + callSign + ": " + reader.Name + ": " + xmlText);
                        break;
                    }
                case XML_AllowSameIpMultipleConnections:
                    {
                        xmlText = GetXmlText(reader);
                        // bool.Parse accepts True or False in any letter case, which matches what
                        // bool.ToString writes in WriteXml.
                        AllowSameIpMultipleConnections = bool.Parse(xmlText);
                        Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + callSign + ": " + reader.Name + ": " + xmlText);
                        break;
                    }
                case XML_Encoding:
                    {
                        xmlText = GetXmlText(reader);
                        if (string.IsNullOrEmpty(xmlText))
                        {
                            // An empty Encoding element falls back to the system default, the same
                            // default used at initialisation.
                            Encoding = System.Text.Encoding.Default;
                        }
                        else
                        {
                            // GetEncoding takes the WebName written by WriteXml, for example
                            // utf-8, and throws ArgumentException for an unknown name.
                            Encoding = System.Text.Encoding.GetEncoding(xmlText);
                            Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + callSign + ": " + reader.Name + ": " + xmlText);
                        }
                        break;
                    }
                case XML_Description:
                    {
                        xmlText = GetXmlText(reader);
                        Description = xmlText;
                        Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + callSign + ": " + reader.Name + ": " + xmlText);
                        break;
                    }
                default:
                    {
                        // look for base class's settings
                        base.ParseXml(reader);
                        break;
                    }
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string callSign = "::" + nameof(ToHashtable);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // this will serialize CommonLibrary base object properties
            base.ToHashtable(hashtable);

            // Hashtable.Add throws ArgumentException on a duplicate key, so a derived class adding
            // its own entries must use keys other than these.
            hashtable.Add(XML_IpAddress, IpAddress);
            hashtable.Add(XML_Port, Port);
            hashtable.Add(XML_NetworkProtocol, NetworkProtocol);
            hashtable.Add(XML_AllowSameIpMultipleConnections, AllowSameIpMultipleConnections);
            hashtable.Add(XML_Encoding, Encoding.WebName);
            hashtable.Add(XML_Description, Description.ToString());
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string callSign = "::" + nameof(FromHashtable);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // The key is cast to string, so a non-string key throws InvalidCastException before
            // the switch.
            string key = (string)entry.Key;

            switch (key)
            {
                case XML_IpAddress:
                    {
                        // Goes through the IpAddress setter, with the same restart behaviour as an
                        // assignment from code.
                        IpAddress = (string)entry.Value;
                        break;
                    }
                case XML_Port:
                    {
                        // Hashtable values arrive as doubles, such as values read from JSON. They
                        // are converted back to int, so 4001.0 becomes port 4001.
                        Port = (int)(double)entry.Value;
                        break;
                    }
                case XML_NetworkProtocol:
                    {
                        // The protocol is stored as its numeric enum value, also as a double.
                        NetworkProtocol = (NetworkProtocolType)(int)(double)entry.Value;
                        break;
                    }
                case XML_AllowSameIpMultipleConnections:
                    {
                        // Unboxed directly, so the value must already be a boxed bool.
                        AllowSameIpMultipleConnections = (bool)entry.Value;
                        break;
                    }
                case XML_Encoding:
                    {
                        string encodingName = (string)entry.Value;
                        // An empty or null name falls back to the system default, as ParseXml
                        // does.
                        if (string.IsNullOrEmpty(encodingName))
                        {
                            Encoding = System.Text.Encoding.Default;
                        }
                        else
                        {
                            Encoding = System.Text.Encoding.GetEncoding(encodingName);
                        }
                        break;
                    }
                case XML_Description:
                    {
                        Description = (string)entry.Value;
                        break;
                    }
                default:
                    {
                        // look for base class's settings
                        base.FromHashtable(entry);
                        break;
                    }
            }
        }

        private bool removeClient(TcpClient client)
        {
            string callSign = "::" + nameof(removeClient);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // A null client or socket gives false without touching the lists.
            if (client == null)
            {
                return false;
            }
            if (client.Client == null)
            {
                return false;
            }

            // Matches by the socket's RemoteEndPoint. Reading it can throw once the socket is
            // disposed, and the caller in listen catches that and falls back to removal from text.
            return RemoveClient((IPEndPoint)client.Client.RemoteEndPoint);
        }

        private void listen(TcpClient client)
        {
            // Each accepted TCP client gets its own long-running task that polls for data, reads
            // whatever is available and raises ClientDataReceived. The task is added to
            // tcpClientListenerTasks so disposeTcpClientListenerTasks can wait on it and dispose
            // it later. Without that list, finished tasks would never be disposed.
            string callSign = "::" + nameof(listen);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            string clientEndPoint;
            try
            {
                // RemoteEndPoint is read before the null check on client, so a null client throws
                // here and is caught below, not by the check that follows. The text is also kept
                // as a fallback key for removal after the socket is gone.
                clientEndPoint = client.Client.RemoteEndPoint.ToString();
                // Check if it's null, causes Exception: Unhandled Exception: System.NullReferenceException: Object reference not set to an instance of an object.
                if ((client == null) || !client.Connected)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " client not connected: " + clientEndPoint);
                    return;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + ex.Message);
                return;
            }

            // ms: http://msdn.microsoft.com/en-us/library/ff963547.aspx
            // Diagnosing Memory Leaks in Tasks/Futures
            // If the task is not Task.Wait()/Task.Cancel(), or wait for garbage collection if the comming
            // tasks are properly disposed, the memory will accumulate till crash.
            // http://msdn.microsoft.com/en-us/magazine/jj731528.aspx
            // Busy checking, a.k.a. polling http://msdn.microsoft.com/en-us/library/windows/desktop/ms681381.aspx
            var task = Task.Factory.StartNew(() =>
            {
                // guid holds the endpoint text captured at task start, for traces and for the
                // fallback removal. It stays "unknown" if reading the endpoint fails.
                string guid = "unknown";
                try
                {
                    guid = client.Client.RemoteEndPoint.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Start, 256, className + callSign + ": " + Description + " taskTcpClientListener started: " + guid);

                    while (true)
                    {
                        if (client == null)
                        {
                            return;
                        }

                        // A socket that reports not connected ends the task after its client is
                        // removed. If that removal throws, the text form "address:port" is split
                        // on ':' and the client is removed by that rebuilt endpoint.
                        if (!client.Connected)
                        {
                            try
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " client not connected: " + guid);

                                if (removeClient(client))
                                {
                                    OnPropertyChanged(nameof(TcpListenerClients));
                                }
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + ex.Message);
                                // try remove from the string
                                try
                                {
                                    string[] splitString = guid.Split(':');
                                    RemoveClient(new NetworkDeviceEndPoint(splitString[0], int.Parse(splitString[1])));
                                }
                                catch (Exception ex2)
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + ex2.Message);
                                }
                            }

                            return;
                        }

                        // Checked once per outer pass, before a read, so a stop that arrives while
                        // data is flowing ends the task at the next pass.
                        if (checkForCancellation(cancellationTokenSourceToken))
                        {
                            return;
                        }
                        NetworkStream stream = client.GetStream();

                        // The loop polls every 10 ms and never blocks in Read. This lets the
                        // cancellation token be checked between polls, since a blocking Read would
                        // not return on cancel.
                        while (!stream.DataAvailable)
                        {
                            if (checkForCancellation(cancellationTokenSourceToken))
                            {
                                return;
                            }
                            // A zero-timeout poll that reports readable while nothing is available
                            // means the peer has closed its side, as in updateClientList. The
                            // client is removed and the task ends.
                            if (client.Client.Poll(0, SelectMode.SelectRead) && client.Available == 0)
                            {
                                if (removeClient(client))
                                {
                                    OnPropertyChanged(nameof(TcpListenerClients));
                                }
                                return;
                            }
                            // Sleep() seems to be okay shutting down the app 3 jun 2014
                            Thread.Sleep(10);
                        }

                        // Buffer to store the response bytes.
                        byte[] bytes = new Byte[client.Available];

                        // Read can return anything from 0 to numBytesToRead.
                        // This method blocks until at least one byte is read.
                        int count = stream.Read(bytes, 0, bytes.Length);

                        // The buffer is sized from client.Available after DataAvailable turned
                        // true, so it holds at least one byte. Read returns at most that many
                        // bytes.
                        if (count <= 0 || bytes == null || bytes.Length <= 0)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " count <= 0 || bytes == null || bytes.Length <= 0");
                        }
                        else if (dataStats.Count > 0)
                        {
                            IPEndPoint remoteEndPoint = client.Client.RemoteEndPoint as IPEndPoint;
                            // The statistics entry is found by the client's position in
                            // tcpListenerClientList. This only works while dataStats stays
                            // index-aligned with that list, so every add or remove has to touch
                            // both lists at the same index.
                            int index = getTcpListenerClientIndex(remoteEndPoint);
                            // The index is checked against dataStats, not just for a match,
                            // because the lists can shrink between the lookup and this use.
                            if ((index >= 0) && (index < dataStats.Count))
                            {
                                ((DataTranscieverStatistics)dataStats[index]).RxData.Bytes = bytes.Length;
                                // Loopback traffic is left out of the information trace so that
                                // local clients do not flood the log.
                                if (remoteEndPoint.Address.ToString() != "127.0.0.1")
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, remoteEndPoint.ToString() + ": " + Description + " RxData: " + dataStats[index].ToString());
                                }

                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " index < 0 || index >= dataStats.Count");
                            }

                            // The array passed is the whole buffer sized from client.Available.
                            // TCP keeps no message boundaries, so one event can hold part of a
                            // peer's write or several of its writes.
                            OnClientDataReceived(new ClientDataReceivedEventArgs(remoteEndPoint, bytes));
                        }
                    }
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + e.Message);
                }
                finally
                {
                    Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + callSign + ": " + Description + " taskTcpClientListener stopped: " + guid);
                }
            },
            cancellationTokenSourceToken);

            // The task is recorded only after StartNew returns. disposeTcpClientListenerTasks
            // later waits on and disposes it.
            tcpClientListenerTasks.Add(task);
        }

        // req. for BeginSend
        private void udpClientDataSend(IAsyncResult ar)
        {
            string callSign = "::" + nameof(udpClientDataSend);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            try
            {
                // AsyncState is the UdpClient passed to BeginSend, not the field, so EndSend
                // reaches the same socket even if udpClient has since been cleared.
                UdpClient u = (UdpClient)ar.AsyncState;
                int count = u.EndSend(ar);
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " number of bytes sent: " + count.ToString());
            }
            catch (Exception ex)
            {
                // A closed socket makes EndSend throw; this is only traced, and the sender is not
                // told.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + ex.Message);
            }
        }

        // receive started by startUdpListener
        private void udpClientDataReceived(IAsyncResult res)
        {
            string callSign = "::" + nameof(udpClientDataReceived);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            try
            {
                // After StopListening sets udpClient to null, a pending callback returns here
                // without re-arming, which ends the receive cycle.
                if (udpClient == null)
                {
                    return;
                }

                // EndReceive overwrites this endpoint with the sender's address and port. The
                // initial value is only a placeholder.
                IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, EndPoint.Port);
                byte[] bytes = udpClient.EndReceive(res, ref endpoint);

                // An empty datagram raises no event and does not touch the timer, but the receive
                // is still re-armed below.
                if (bytes != null)
                {
                    if (bytes.Length > 0)
                    {
                        if (dataStats.Count > 0)
                        {
                            // The statistics lookup uses the UDP socket's own RemoteEndPoint, not
                            // the sender returned by EndReceive. It also searches the TCP client
                            // list.
                            IPEndPoint remoteEndPoint = udpClient.Client.RemoteEndPoint as IPEndPoint;
                            int index = getTcpListenerClientIndex(remoteEndPoint);
                            if ((index >= 0) && (index < dataStats.Count))
                            {
                                ((DataTranscieverStatistics)dataStats[index]).RxData.Bytes = bytes.Length;
                                if (remoteEndPoint.Address.ToString() != "127.0.0.1")
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, ": " + Description + ": " + remoteEndPoint.ToString() + ": " + Description + " RxData: " + dataStats[index].ToString());
                                }

                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " index < 0 || index >= dataStats.Count");
                            }
                        }

                        // The first datagram after a quiet period logs a start trace and creates a
                        // 10 s timer. Each further datagram restarts the timer. Once 10 s pass
                        // with no data, timer_Elapsed disposes the timer, so the next datagram
                        // logs the start trace again.
                        lock (timerLock)
                        {
                            if (timer == null)
                            {
                                // The start trace and the EventLogger line are written only for
                                // the first datagram of a burst, so logs show when traffic resumes
                                // rather than every packet.
                                WriteLine(TraceEventType.Start, 256, "New UDP data received on " + EndPoint.ToString() + " from " + endpoint.ToString(), className + callSign);
                                this.timer = new System.Timers.Timer(10000);
                                this.timer.Elapsed += timer_Elapsed;
                            }
                            this.timer.Stop();
                            this.timer.Start();
                        }

                        // The endpoint passed is the sender returned by EndReceive, so a reply
                        // through SendStreamData(data, endpoint) goes back to that sender.
                        OnClientDataReceived(new ClientDataReceivedEventArgs(endpoint, bytes));
                    }
                }

                // The next receive is queued only after this datagram has been handled. This keeps
                // exactly one receive outstanding. If this call is skipped, the UDP listener stops
                // receiving without any error.
                udpClient.BeginReceive(new AsyncCallback(udpClientDataReceived), null);
            }
            catch (Exception ex)
            {
                // Any failure here, including the exception EndReceive throws on a closed socket,
                // ends UDP receiving: the client is closed and cleared and no receive is re-armed.
                // IsRunning is not changed here.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " " + ex.Message);
                if (udpClient != null)
                {
                    udpClient.Close();
                    udpClient = null;
                }
                IsListening = false;
            }
        }

        private void sendStreamData(byte[] data, TcpClient client)
        {
            string callSign = "::" + nameof(sendStreamData) + "(" + nameof(Byte) + "[], " + nameof(TcpClient) + ")";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // The argument checks run before the lock and throw directly, not through the single
            // exception at the end.
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client) + "==null");
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data) + "==null");
            }

            // The shared lock serialises writes across all clients. It is also re-entered safely
            // from the broadcast methods, because Monitor locks are re-entrant on the same thread.
            bool succeeded = false;
            lock(tcpListenerClientListLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));

                try
                {
                    NetworkStream stream = client.GetStream();
                    if (stream == null)
                    {
                        throw new InvalidOperationException(nameof(stream) + "==null");
                    }
                    // Write runs inside the shared lock, so writes to different clients happen one
                    // at a time.
                    stream.Write(data, 0, data.Length);
                    succeeded = true;

                    if (dataStats.Count > 0)
                    {
                        // The statistics entry is found by address, and by port as well for
                        // loopback, through getTcpListenerClientIndex, which takes the same lock
                        // again.
                        IPEndPoint remoteEndPoint = client.Client.RemoteEndPoint as IPEndPoint;
                        int index = getTcpListenerClientIndex(remoteEndPoint);
                        if ((index >= 0) && (index < dataStats.Count))
                        {
                            ((DataTranscieverStatistics)dataStats[index]).TxData.Bytes = data.Length;
                            if (remoteEndPoint.Address.ToString() != "127.0.0.1")
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Information, 8, remoteEndPoint.ToString() + ": " + Description + " TxData: " + dataStats[index].ToString());
                            }

                        }
                        else
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " index < 0 || index >= dataStats.Count");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " exception: " + ex.Message);
                }

                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
            }

            // Any failure during the write, whatever its cause, is turned into this single
            // exception. Callers treat that exception as a signal to drop the client.
            if (!succeeded)
            {
                throw new InvalidOperationException("stream==null");
            }
        }

        private void sendStreamData(byte[] data, bool localEndpointsOnly = false)
        {
            string callSign = "::" + nameof(sendStreamData) + "(" + nameof(Byte) + "[], " + nameof(Boolean) + ")";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // Example: three clients at indexes 0 to 2, and the write to index 1 fails. The
            // backward loop has already written to 2. It removes index 1 from all three lists,
            // then writes to 0, whose index is unaffected. One TcpListenerClients change is raised
            // after the lock is released.
            bool needClientListNotifcation = false;
            Exception tmpEx = null;
            lock(tcpListenerClientListLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));

                // With no clients the method returns before touching the data, so nothing is
                // thrown even for an empty or null array.
                if (tcpListenerClientList == null || tcpListenerClientList.Count <= 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                    return;
                }

                try
                {
                    for (int i = tcpListenerClientList.Count - 1; i >= 0; i--)
                    {
                        try
                        {
                            if (localEndpointsOnly)
                            {
                                var remoteEndpoint = tcpListenerClientList[i].Client.RemoteEndPoint as IPEndPoint;
                                // Only the IPv4 loopback text is compared, so clients on any other
                                // address are skipped when localEndpointsOnly is set.
                                if((remoteEndpoint == null) || (remoteEndpoint.Address.ToString() != "127.0.0.1"))
                                {
                                    continue;
                                }
                            }
                            sendStreamData(data, tcpListenerClientList[i]);
                            // A 1 ms pause between clients spaces the writes out. Each pause is
                            // spent while holding the list lock.
                            Thread.Sleep(1);
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + ex.Message);
                                // A failed send drops the client from both client lists and from
                                // dataStats, so index lookups into dataStats stay aligned.
                                tcpListenerClientList.RemoveAt(i);
                                tcpListenerClients.RemoveAt(i);
                                if (i < dataStats.Count) dataStats.RemoveAt(i);
                                needClientListNotifcation = true;
                            }
                            catch(Exception ex2)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + ex2.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " exception: " + ex.Message);
                    tmpEx = ex;
                }
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
            }

            if (tmpEx != null)
            {
                // Only a failure outside the per-client handling reaches here. Per-client write
                // failures have already been absorbed by dropping that client.
                throw tmpEx;
            }

            if (needClientListNotifcation)
            {
                OnPropertyChanged(nameof(TcpListenerClients));
            }
        }

        private void sendStreamData(byte[] data, EndPoint endPoint)
        {
            string callSign = "::" + nameof(sendStreamData) + "(" + nameof(Byte) + "[], System.Net.EndPoint)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (NetworkProtocol == NetworkProtocolType.UDP)
            {
                IPEndPoint ipEndPoint = endPoint as IPEndPoint;
                // UDP sends go straight to the given endpoint without taking the list lock. The
                // UdpClient is passed as state so udpClientDataSend can call EndSend on it.
                udpClient.BeginSend(data, data.Length, ipEndPoint, new AsyncCallback(udpClientDataSend), udpClient);
            }
            else
            {
                Exception tmpEx = null;
                lock (tcpListenerClientListLock)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));

                    if (tcpListenerClientList == null || tcpListenerClientList.Count <= 0)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                        return;
                    }

                    try
                    {
                        for (int i = tcpListenerClientList.Count - 1; i >= 0; i--)
                        {
                            try
                            {
                                // This comparison uses Equals on EndPoint, which checks address
                                // and port, so any endpoint object with the same values matches.
                                if (object.Equals(tcpListenerClientList[i].Client.RemoteEndPoint, endPoint))
                                {
                                    sendStreamData(data, tcpListenerClientList[i]);
                                    Thread.Sleep(1);
                                    // The method returns after the first matching client or the
                                    // first failure, so at most one client is sent to.
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                // On a failed write, the client is dropped from the three lists
                                // and the TcpListenerClients change is raised while the lock is
                                // still held, unlike in the other send methods.
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + ex.Message);
                                tcpListenerClientList.RemoveAt(i);
                                tcpListenerClients.RemoveAt(i);
                                if (i < dataStats.Count) dataStats.RemoveAt(i);
                                OnPropertyChanged(nameof(TcpListenerClients));
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " exception: " + ex.Message);
                        tmpEx = ex;
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                }

                if (tmpEx != null)
                {
                    throw tmpEx;
                }
            }
        }

        private void sendStreamData(byte[] data, List<EndPoint> endPoints)
        {
            string callSign = "::" + nameof(sendStreamData);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            bool needClientListNotifcation = false;
            Exception tmpEx = null;
            lock (tcpListenerClientListLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));

                // With no clients the method returns before the endpoint list is read, so a null
                // list is then ignored.
                if (tcpListenerClientList == null || tcpListenerClientList.Count <= 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
                    return;
                }

                try
                {
                    // Each requested endpoint is matched against the client list separately. Inner
                    // breaks move on to the next endpoint, so one failure does not stop the sends
                    // to the others.
                    foreach (var endPoint in endPoints)
                    {
                        // With clients present, an empty list sends nothing and an endpoint listed
                        // twice is written twice. A null list throws inside the try and is
                        // rethrown after the lock is released.
                        for (int i = tcpListenerClientList.Count - 1; i >= 0; i--)
                        {
                            try
                            {
                                if (object.Equals(tcpListenerClientList[i].Client.RemoteEndPoint, endPoint))
                                {
                                    sendStreamData(data, tcpListenerClientList[i]);
                                    Thread.Sleep(1);
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " " + ex.Message);
                                tcpListenerClientList.RemoveAt(i);
                                tcpListenerClients.RemoveAt(i);
                                if (i < dataStats.Count) dataStats.RemoveAt(i);
                                needClientListNotifcation = true;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " exception: " + ex.Message);
                    tmpEx = ex;
                }
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
            }

            if (tmpEx != null)
            {
                throw tmpEx;
            }

            if (needClientListNotifcation)
            {
                OnPropertyChanged(nameof(TcpListenerClients));
            }
        }

        /// <summary>
        /// This prunes clients whose sockets are gone before a new client is accepted. It returns
        /// true if anything was removed, so the caller can raise one change notification.
        /// </summary>
        private bool updateClientList()
        {
            string callSign = "::" + nameof(updateClientList);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            bool needClientListNotifcation = false;
            // maintain tcpListenerClientList
            lock (tcpListenerClientListLock)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " taking " + nameof(tcpListenerClientListLock));

                try
                {
                    for (int i = tcpListenerClientList.Count - 1; i >= 0; i--)
                    {
                        Socket s = tcpListenerClientList[i].Client;
                        // A missing or disconnected socket is removed without being polled.
                        if ((s == null) || !s.Connected)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " removing client: " + i.ToString());
                            // removeTcpListenerClient closes the socket and trims all three lists
                            // at this index. The backward loop keeps the lower indexes still to be
                            // visited valid.
                            removeTcpListenerClient(i);
                            needClientListNotifcation = true;
                        }
                        else
                        {
                            // Poll with SelectRead returns true when data is waiting or when the
                            // peer has closed the connection. Combined with zero available bytes,
                            // it means the connection was closed, so the client is removed. The
                            // timeout is 100 microseconds.
                            bool readable = s.Poll(100, SelectMode.SelectRead);
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 16, className + callSign + ": " + Description + " " + s.RemoteEndPoint.ToString() + ": poll: " + readable.ToString() + ", EndPoint: " + EndPoint.ToString());

                            int available = s.Available;
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 16, className + callSign + ": " + Description + " " + s.RemoteEndPoint.ToString() + ": available: " + available.ToString() + ", EndPoint: " + EndPoint.ToString());

                            // if there is no available data to read on socket
                            // remove client from the list of managed clients
                            if (readable && (available == 0))
                            {
                                string info = ": " + Description + " removed client: " + s.RemoteEndPoint.ToString() + ", EndPoint: " + EndPoint.ToString();
                                removeTcpListenerClient(i);
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + info + ", client count: " + tcpListenerClientList.Count.ToString());
                                needClientListNotifcation = true;
                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " client still connected: " + s.RemoteEndPoint.ToString() + ", EndPoint: " + EndPoint.ToString());
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": Exception: " + Description + " " + ex.Message);
                }
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + Description + " releasing " + nameof(tcpListenerClientListLock));
            }

            // The accept loop combines this result with removals in single-connect mode into one
            // notification.
            return needClientListNotifcation;
        }

        private void removeTcpListenerClient(int index)
        {
            // Takes no lock itself. Both calls come from updateClientList, which holds
            // tcpListenerClientListLock around them.
            string callSign = "::" + nameof(removeTcpListenerClient);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // The check uses >= instead of >, so index == Count passes and RemoveAt throws. That
            // exception is caught here, but the tcpListenerClients removal below is outside the
            // try block.
            if((tcpListenerClientList != null) && (tcpListenerClientList.Count >= index))
            {
                try
                {
                    if(tcpListenerClientList[index] != null)
                    {
                        tcpListenerClientList[index].Close();
                    }
                    tcpListenerClientList.RemoveAt(index);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + ex.Message);
                }
            }
            tcpListenerClients.RemoveAt(index);
            // dataStats can be shorter than the other lists, so its removal is bounds-checked.
            if (index < dataStats.Count) dataStats.RemoveAt(index);
        }

        /// <summary>
        /// This converts a cancellation request into a true result instead of an exception. Task
        /// loops can then return normally and run their finally blocks.
        /// </summary>
        private bool checkForCancellation(CancellationToken token)
        {
            string callSign = "::" + nameof(checkForCancellation);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            try
            {
                if (token.IsCancellationRequested)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description);
                    // Throwing and catching the OperationCanceledException here turns the request
                    // into a true result with a warning trace; nothing escapes to the caller.
                    token.ThrowIfCancellationRequested();
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + ex.Message);
                return true;
            }

            return false;
        }

        /// <summary>
        /// All sockets are closed and both name and client lists are cleared. It returns true only
        /// if there were clients, which tells callers whether TcpListenerClients changed.
        /// </summary>
        private bool closeTcpListenerClients()
        {
            string callSign = "::" + nameof(closeTcpListenerClients);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // Takes no lock itself. The accept task's finally calls it under
            // tcpListenerClientListLock, while Dispose calls it without the lock.
            if (tcpListenerClientList == null || tcpListenerClientList.Count <= 0)
            {
                return false;
            }

            // clean up sockets
            Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + callSign);

            foreach (var client in tcpListenerClientList)
            {
                try
                {
                    // A Close that throws is traced and the loop goes on, so one failing socket
                    // does not keep the others open.
                    client.Close();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " Caught exception: " + ex.Message);
                }
            }
            tcpListenerClientList.Clear();
            tcpListenerClients.Clear();
            // dataStats is cleared without raising a DataStats change. The accept task's finally
            // raises only TcpListenerClients.
            dataStats.Clear();

            return true;
        }

        private void disposeTcpClientListenerTasks()
        {
            string callSign = "::" + nameof(disposeTcpClientListenerTasks);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (tcpClientListenerTasks == null || tcpClientListenerTasks.Count <= 0)
            {
                return;
            }
            Debugging.TRACE_EVENT(TraceEventType.Stop, 512, className + callSign + ": " + Description);

            // Cancelling first lets each client task leave its polling loop. The loop below then
            // waits up to 5 × 1000 ms per task before disposing it, so a stuck task costs at most
            // about 5 s.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                // give a little chance for cancellation to happen
                Thread.Sleep(10);
            }
            // Tasks are visited last to first, and a null entry is skipped.
            for (int i = tcpClientListenerTasks.Count - 1; i >= 0; i--)
            {
                Task t = tcpClientListenerTasks[i];
                if (t == null)
                {
                    continue;
                }

                // clean up tasks
                int attempts = 0;
                while (!t.IsCompleted && !t.IsCanceled && !t.IsFaulted && attempts < 5)
                {
                    try
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + callSign + ": " + Description + " task.IsCompleted == false, waiting 1000 msec...");
                        t.Wait(1000);
                        attempts++;
                    }
                    catch (AggregateException e)
                    {
                        foreach (var v in e.InnerExceptions)
                        {
                            // Cancellation wrapped in the AggregateException is expected during
                            // shutdown and is not logged.
                            if (v.Message == "A task was canceled.")
                            {
                            }
                            else
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " Caught exception: " + v.Message);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + e.Message);
                    }
                }

                try
                {
                    // A task still running after its 5 s makes Dispose throw
                    // InvalidOperationException, which is traced. The list is cleared below either
                    // way, so such a task is no longer tracked.
                    t.Dispose();
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + e.Message);
                }
            }
            tcpClientListenerTasks.Clear();
        }

        /// <summary>
        /// A null value turns into an empty address and port 0. While running, the listener is
        /// stopped, the new address and port are applied, and the listener is restarted. A failed
        /// restart is only logged, so the server can be left stopped.
        /// </summary>
        private void setEndPoint(NetworkDeviceEndPoint value)
        {
            string callSign = "::" + nameof(setEndPoint);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // endPoint is null only before the first assignment, the one InitializeProperties
            // makes.
            if (endPoint == null)
            {
                endPoint = new NetworkDeviceEndPoint();
            }

            string valueAddressString = string.Empty;
            int valuePort = 0;

            if (value != null)
            {
                valueAddressString = value.AddressString;
                valuePort = value.Port;
            }

            // IpAddress and Port each restart the listener on their own while it is running.
            // Stopping it first makes sure both values are applied before a single restart.
            if (IsRunning)
            {
                StopListening();

                var oldValue = endPoint;

                // IsRunning is already false here, so these setters only store the values and do
                // not start their own restart.
                IpAddress = valueAddressString;
                Port = valuePort;

                try
                {
                    StartListening();
                }
                catch(Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " Failed to connect to new " + nameof(EndPoint) + ": " + value.ToString() + ", old value: " + oldValue.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                IpAddress = valueAddressString;
                Port = valuePort;
            }
        }

        private void setIpAddress(string value)
        {
            string callSign = "::" + nameof(setIpAddress);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            if (EndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + nameof(EndPoint) + " == null");
            }
            else if (IsRunning)
            {
                // StopListening clears IsRunning, so the StartListening below runs the full start.
                // A value that its IPAddress.Parse check rejects fails in the catch, leaving the
                // server stopped with that value stored.
                StopListening();

                // The old address is kept only for the failure trace; it is not restored.
                var oldValue = EndPoint.AddressString;

                EndPoint.AddressString = value;
                try
                {
                    StartListening();
                }
                catch(Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " Failed to connect to new " + nameof(IpAddress) + ": " + value + ", old value: " + oldValue + ", because " + ex.ToString());
                }
            }
            else
            {
                EndPoint.AddressString = value;
            }
        }

        private void setPort(int value)
        {
            string callSign = "::" + nameof(setPort);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + value.ToString());

            if (EndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " " + nameof(EndPoint) + " == null");
            }
            else if (IsRunning)
            {
                // The same stop, assign and restart sequence as setIpAddress. A port outside 0 to
                // 65535 that the endpoint accepts fails the range check in StartListening, and the
                // server stays stopped.
                StopListening();

                var oldValue = EndPoint.Port;

                EndPoint.Port = value;
                try
                {
                    StartListening();
                }
                catch(Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " Failed to connect to new " + nameof(Port) + ": " + value.ToString() + ", old value: " + oldValue.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                EndPoint.Port = value;
            }
        }

        private void setNetworkProtocol(NetworkProtocolType value)
        {
            string callSign = "::" + nameof(setNetworkProtocol);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign + ": " + value.ToString());

            if (IsRunning)
            {
                // Example: setting unknown while running stops the server, and the restart throws
                // NotSupportedException into the catch, so the server stays stopped with the
                // protocol unknown.
                StopListening();

                // The old protocol appears only in the failure trace; it is not restored.
                var oldValue = networkProtocol;

                networkProtocol = value;
                try
                {
                    StartListening();
                }
                catch(Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + callSign + ": " + Description + " Failed to connect to new " + nameof(NetworkProtocol) + ": " + value.ToString() + ", old value: " + oldValue.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                networkProtocol = value;
            }
        }

        private int getTcpListenerClientIndex(IPEndPoint remoteIpEndPoint)
        {
            string callSign = "::" + nameof(getTcpListenerClientIndex);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // A null endpoint gives -1, which every caller treats as no statistics entry.
            if (remoteIpEndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " " + nameof(remoteIpEndPoint) + " == null");
                return -1;
            }

            lock (tcpListenerClientListLock)
            {
                if (tcpListenerClientList.Count > 0)
                {
                    // Walks from the end and returns the first match, so when several clients
                    // share an address, the highest index, the one added last, is found.
                    for (int i = tcpListenerClientList.Count - 1; i >= 0 ; i--)
                    {
                        if (i >= tcpListenerClientList.Count)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " index >= " + nameof(tcpListenerClientList) + ".Count");
                            continue;
                        }
                        var ipAddress = ((IPEndPoint)tcpListenerClientList[i].Client.RemoteEndPoint).Address;
                        var remoteAddress = remoteIpEndPoint.Address;

                        if (ipAddress.ToString() == remoteAddress.ToString())
                        {
                            // Only loopback clients are also told apart by port. For any other
                            // address the port is ignored, so two clients from one host both
                            // resolve to the same index.
                            if (ipAddress.ToString() == "127.0.0.1")
                            {
                                var myPort = ((IPEndPoint)tcpListenerClientList[i].Client.RemoteEndPoint).Port;
                                if (myPort != remoteIpEndPoint.Port)
                                {
                                    continue;
                                }
                            }
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        private void dataTranscieverStatistics_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string callSign = "::" + nameof(dataTranscieverStatistics_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // Only TotalBytes and LostBytes changes are passed on as a DataStats change. This
            // keeps per-transfer property churn from flooding listeners.
            if ((e.PropertyName != "TotalBytes") && (e.PropertyName != "LostBytes"))
            {
                return;
            }

            OnPropertyChanged(nameof(DataStats));
        }

        private void logTcpClients()
        {
            string callSign = "::" + nameof(logTcpClients);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            // Built under the lock, so the list cannot change while the text is assembled. Two
            // clients give "<Description> TCP clients: <endpoint>, <endpoint>" once the trailing
            // separator is cut, and no clients give "<Description> TCP clients: none".
            string logMessage = Description + " TCP clients: ";
            lock (tcpListenerClientListLock)
            {
            if (tcpListenerClientList.Count > 0)
            {
                foreach (var client in tcpListenerClientList)
                {
                    try
                    {
                        logMessage += client.Client.RemoteEndPoint.ToString() + ", ";
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + callSign + ": " + Description + " exception: " + ex.Message);
                    }
                }
                // This removes the trailing ", " separator. If every endpoint failed to format,
                // the last ", " found is the one in " TCP clients: ", which cuts that label off.
                logMessage = logMessage.Substring(0, logMessage.LastIndexOf(", "));
            }
            else
            {
                logMessage += "none";
            }
            }

            if(this.EventLogger != null)
            {
                this.EventLogger.WriteLine(logMessage);
            }
            // Traced at Critical level, like the other client add and remove messages, so it shows
            // up in traces that hide routine events.
            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, logMessage);
        }

        /// <summary>
        /// The receive activity timer fires once after 10 s of silence. Disposing it and setting it
        /// to null here makes udpClientDataReceived treat the next datagram as the start of new
        /// activity.
        /// </summary>
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            string callSign = "::" + nameof(timer_Elapsed) + "(" + nameof(Byte) + "[], " + nameof(TcpClient) + ")";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + callSign);

            lock (timerLock)
            {
                // A null timer means an earlier Elapsed already reset it. The lock keeps this from
                // racing udpClientDataReceived, which may be creating or restarting the timer at
                // the same moment.
                if (timer == null)
                {
                    return;
                }

                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }
    }
}
