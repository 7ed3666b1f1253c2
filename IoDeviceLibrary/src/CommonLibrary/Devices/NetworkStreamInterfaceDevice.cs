/*
 * Wraps a socket-based interface port as a network device that can be configured, connected,
 * compared, serialized and sent data. Most network settings are not stored here: RemoteIpAddress,
 * RemotePort, NetworkProtocol, SocketTimeOut and the like read and write through the port when it
 * is an IInterfaceSocket, and fall back to sentinel values otherwise. MacAddress and WebPagePort
 * live in this class and are the only values it adds to XML. InitializeProperties attaches a fresh
 * InterfaceSocket when none is usable, which the forwarding properties need before their setters
 * take effect. Socket property changes are re-raised as this device's own notifications, and
 * several Equals overloads compare devices, discovery responses and plain network devices field by
 * field.
 */
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;
using System.Net;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Serialized under the root element NetworkStreamInterfaceDevice, the same text as ClassName,
    /// which InitializeProperties also assigns to ReadXmlEndElementName.
    /// </summary>
    [XmlRoot("NetworkStreamInterfaceDevice")]
    [ComVisible(false)]
    public class NetworkStreamInterfaceDevice : InterfaceDevice
        , INetworkStreamInterfaceDevice
    {
        #region Private and Protected Declarations

        #endregion

        #region Public Declarations

        private const string className = "NetworkStreamInterfaceDevice";
        public const string ClassName = "NetworkStreamInterfaceDevice";

        private const string DEFAULT_DEVICE_DESCRIPTION = "network stream device";
        private const string DEFAULT_MAC_ADDRESS = "00:00:00:00";
        private const int DEFAULT_WEB_PAGE_PORT = 0;

        /// <summary>
        /// Number of entries produced by ToStringArray and consumed by the legacy
        /// InitializeProperties(StringCollection, int): name, IP address, port, an empty
        /// config-port slot, MAC address, description and web page port.
        /// </summary>
        public const int TO_STRING_ARRAY_LENGTH = 7;

        #endregion

        #region Private and Protected Declarations

        private const int DEFAULT_SOCKET_TIMEOUT = 3000;
        private const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.UDP;

        private const int DEFAULT_MULTICAST_TTL = 64;
        private const int ASYNCHRONOUS_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Element names shared by WriteXml and ParseXml, so written settings parse back into the
        /// same properties; they match the property names and are also used as the names in change
        /// notifications.
        /// </summary>
        private const string XML_MacAddress = "MacAddress";
        private const string XML_WebPagePort = "WebPagePort";

        #endregion

        #region Private and Protected Members

        /// <summary>
        /// Backing fields for the two settings this class keeps itself rather than on the socket;
        /// InitializeProperties resets them directly, without raising change notifications.
        /// </summary>
        private string macAddress;
        private int webPagePort;

        #endregion

        #region Public Methods

        #endregion

        #region Public Properties

        /// <summary>
        /// Typed view of the base InterfacePort; null whenever no port is attached or the port does
        /// not implement IInterfaceSocket, which is why each forwarding property checks it first.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSocket InterfaceSocket
        {
            get
            {
                return InterfacePort as IInterfaceSocket;
            }
        }

        /// <summary>
        /// Forwarding pattern used by the socket properties: the getter returns a sentinel when no
        /// socket is attached (false here, -1 for integer settings, unknown, an empty string or
        /// null elsewhere) and the setter silently drops the value, so assignments made before a
        /// socket exists are lost.
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return false;
                }
                return InterfaceSocket.Loopback;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.Loopback = value;
            }
        }

        /// <summary>
        /// Reports unknown with no socket; InitializeProperties sets UDP once a socket is attached.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return NetworkProtocolType.unknown;
                }
                return InterfaceSocket.NetworkProtocol;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.NetworkProtocol = value;
            }
        }

        /// <summary>
        /// A result of -1 means no socket, not a timeout read from one; the device comparison reads
        /// this value, so two socketless devices match on it.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return -1;
                }
                return InterfaceSocket.SocketTimeOut;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.SocketTimeOut = value;
            }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return -1;
                }
                return InterfaceSocket.SendBufferSize;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.SendBufferSize = value;
            }
        }

        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return null;
                }
                return InterfaceSocket.RemoteEndPoint;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// Empty string with no socket; ToString and the Equals helpers read this value, so two
        /// socketless devices compare equal on it.
        /// </summary>
        [XmlIgnore]
        public virtual String RemoteIpAddress
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return String.Empty;
                }
                return InterfaceSocket.RemoteIpAddress;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.RemoteIpAddress = value;
            }
        }

        [XmlIgnore]
        public virtual int RemotePort
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return -1;
                }
                return InterfaceSocket.RemotePort;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.RemotePort = value;
            }
        }

        /// <summary>
        /// Stored locally and serialized; the change notification fires only when the new value
        /// differs, so assigning the same string again raises nothing.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public virtual String MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                if (macAddress != value)
                {
                    macAddress = value;
                    OnPropertyChanged(XML_MacAddress);
                }
            }
        }

        /// <summary>
        /// Like MacAddress, kept locally and written to XML as text; ParseXml converts it back with
        /// Int32.Parse.
        /// </summary>
        [XmlElement("WebPagePort", IsNullable = false)]
        public virtual int WebPagePort
        {
            get
            {
                return webPagePort;
            }
            set
            {
                if (webPagePort != value)
                {
                    webPagePort = value;
                    OnPropertyChanged(XML_WebPagePort);
                }
            }
        }

        [XmlIgnore]
        public virtual int MulticastTimeToLive
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return -1;
                }
                return InterfaceSocket.MulticastTimeToLive;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.MulticastTimeToLive = value;
            }
        }

        [XmlIgnore]
        public virtual int MulticastAdapterIndex
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return -1;
                }
                return InterfaceSocket.MulticastAdapterIndex;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.MulticastAdapterIndex = value;
            }
        }

        /// <summary>
        /// Read-only; null when no socket is attached.
        /// </summary>
        [XmlIgnore]
        public System.Net.EndPoint LocalEndPoint
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return null;
                }
                return InterfaceSocket.LocalEndPoint;
            }
        }

        /// <summary>
        /// No setter: statistics come only from the socket, and their change notification is
        /// relayed in HandleInterfacePortPropertyChanged.
        /// </summary>
        public IVpnTranscieverStatistics DataStats
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return null;
                }
                return InterfaceSocket.DataStats;
            }
        }

        /// <summary>
        /// Returns 0 rather than -1 when no socket is attached.
        /// </summary>
        public double DataStatsTimerInterval
        {
            get
            {
                if (InterfaceSocket == null)
                {
                    return 0;
                }
                return InterfaceSocket.DataStatsTimerInterval;
            }
            set
            {
                if (InterfaceSocket == null)
                {
                    return;
                }
                InterfaceSocket.DataStatsTimerInterval = value;
            }
        }

        #endregion

        #region INetworkStreamInterfaceDevice Implementation

        /// <summary>
        /// Adds nothing beyond the base constructor and a trace entry.
        /// </summary>
        public NetworkStreamInterfaceDevice()
            : base()
        {
            string methodName = "::NetworkStreamInterfaceDevice()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);
        }

        /// <summary>
        /// Copies from another device: MacAddress and WebPagePort go to local fields, while
        /// RemoteEndPoint, NetworkProtocol, SendBufferSize and SocketTimeOut are written through
        /// this device's socket and are dropped if it has none. Loopback, multicast and statistics
        /// settings are not copied. Reading SendBufferSize or SocketTimeOut from a socketless
        /// source yields -1, which is passed on as is.
        /// </summary>
        public NetworkStreamInterfaceDevice(INetworkStreamInterfaceDevice device)
            : base(device)
        {
            string methodName = "::NetworkStreamInterfaceDevice(INetworkStreamInterfaceDevice)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            MacAddress = device.MacAddress;
            RemoteEndPoint = device.RemoteEndPoint;
            WebPagePort = device.WebPagePort;
            NetworkProtocol = device.NetworkProtocol;
            SendBufferSize = device.SendBufferSize;
            SocketTimeOut = device.SocketTimeOut;
        }

        /// <summary>
        /// Sets remote address, port and protocol through the socket; like each forwarding setter,
        /// these take effect only if a socket is attached by the time this body runs.
        /// </summary>
        public NetworkStreamInterfaceDevice(string ipAddress, int port
                                 , NetworkProtocolType networkProtocolType)
            : base()
        {
            string methodName = "::NetworkStreamInterfaceDevice(String, int, NetworkProtocolType)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            RemoteIpAddress = ipAddress;
            RemotePort = port;
            NetworkProtocol = networkProtocolType;
        }

        /// <summary>
        /// Connects the socket and tracks ConnectionState around the attempt. Requires an attached
        /// socket that is not already connected; otherwise it throws before ConnectionState is
        /// touched.
        /// </summary>
        public virtual void Connect(string ipAddress, int port)
        {
            string methodName = "::Connect(String, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (InterfaceSocket == null)
            {
                throw new NullReferenceException(ClassName + methodName + ": InterfaceSocket == null");
            }
            if (InterfaceSocket.Connected)
            {
                throw new InvalidOperationException(ClassName + methodName + ": InterfaceSocket.Connected == true");
            }

            // Set before the call so observers see the attempt; if Connect returns without the
            // socket reporting Connected, the state stays Connecting.
            ConnectionState = ConnectionStateType.Connecting;

            try
            {
                InterfaceSocket.Connect(ipAddress, port);
                if (InterfaceSocket.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves the device in Cannot_Connect before the exception reaches the
                // caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        #endregion

        #region Public methods

        #region INetworkDevice Implementation

        /// <summary>
        /// Only another NetworkStreamInterfaceDevice can be equal; the comparison itself goes to
        /// the base ICommunicationsDevice overload, not to the field-by-field helpers in this
        /// class.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            NetworkStreamInterfaceDevice device = obj as NetworkStreamInterfaceDevice;

            if (Object.ReferenceEquals(device, null))
            {
                return false;
            }

            return base.Equals(device as ICommunicationsDevice);
        }

        /// <summary>
        /// Compares RemoteIpAddress, MacAddress, DeviceDescription and DeviceName through the
        /// protected two-argument overload; ports, protocol and socket settings play no part here.
        /// </summary>
        public virtual bool Equals(INetworkDevice value)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (value == null)
            {
                return false;
            }

            return Equals(this as INetworkDevice, value);
        }

        #endregion

        #region INetworkStreamInterfaceDevice Implementation

        /// <summary>
        /// Overload resolution picks Equals(NetworkStreamInterfaceDevice,
        /// INetworkStreamInterfaceDevice), which adds protocol, timeout and buffer size to the
        /// network-device fields.
        /// </summary>
        public virtual bool Equals(INetworkStreamInterfaceDevice value)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (value == null)
            {
                return false;
            }

            return Equals(this, value);
        }

        #endregion

        #region IDiscoveryResponse Implementation

        /// <summary>
        /// Matches this device against a discovery response, whose IpAddress is compared with
        /// RemoteIpAddress and whose two ports may each match RemotePort.
        /// </summary>
        public virtual bool Equals(IDiscoveryResponse value)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (value == null)
            {
                return false;
            }

            return Equals(this, value);
        }

        #endregion

        #region System.Object overrides

        /// <summary>
        /// Kept aligned with Equals(object), which also defers to the base.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            return base.GetHashCode();
        }

        public override string ToString()
        {
            string methodName = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            // Enum names use underscores, so Cannot_Connect appears as "Cannot Connect" in the
            // output.
            string connectionStateString = ConnectionState.ToString().Replace('_', ' ');

            // A null DeviceName is shown as two double-quote characters rather than nothing.
            string deviceName = DeviceName;
            if (deviceName == null)
            {
                deviceName = "\"\"";
            }


            // Fields follow the base text: name, IP address, port, connection state, MAC address
            // and description. Without a socket the IP part is empty and the port prints as -1.
            return base.ToString() + "," + deviceName + "," + RemoteIpAddress + "," + RemotePort.ToString()
                    + "," + connectionStateString + "," + MacAddress + "," + DeviceDescription;
        }

        #endregion

        #region InterfaceDevice implementation

        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes the first dataLength bytes of dataToSend to the socket from offset 0 and returns
        /// the socket's write result. Requires InterfacePort to be an IInterfaceSocket; unlike the
        /// properties, there is no sentinel path here.
        /// </summary>
        public virtual int Send(byte[] dataToSend, int dataLength)
        {
            string methodName = "::Send(byte[], int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (dataToSend == null)
            {
                throw new ArgumentNullException(ClassName + methodName + ": Null data buffer.");
            }
            // A zero-length send is rejected along with negative lengths.
            if (dataLength < 1)
            {
                throw new ArgumentOutOfRangeException(ClassName + methodName + ": Data length less than one.");
            }

            return InterfaceSocket.Write(dataToSend, 0, dataLength);
        }

        /// <summary>
        /// Marked obsolete as an error, so code calling it fails to build; the array layout matches
        /// the legacy InitializeProperties reader, including the empty slot at index 3.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override string[] ToStringArray()
        {
            string methodName = "::ToStringArray";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            String[] rv = new string[TO_STRING_ARRAY_LENGTH];

            rv[0] = DeviceName;
            rv[1] = RemoteIpAddress;
            rv[2] = RemotePort.ToString();
            rv[3] = String.Empty;
            rv[4] = MacAddress;
            rv[5] = DeviceDescription;
            rv[6] = WebPagePort.ToString();

            return rv;
        }

        /// <summary>
        /// Legacy reader for the ToStringArray layout: consumes exactly seven entries from
        /// startIndex and returns that count. For example, startIndex 10 reads entries 10 to 16 and
        /// returns 7. A port or web page port that fails to parse leaves the current value
        /// unchanged, while a list shorter than startIndex + 7 throws from the collection indexer.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string methodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            int rv = startIndex;
            DeviceName = propertiesList[rv++];
            RemoteIpAddress = propertiesList[rv++];

            int tmpValue = 0;

            // port (int)
            bool intTryParseResult = Int32.TryParse(propertiesList[rv++], out tmpValue);
            if (intTryParseResult)
            {
                RemotePort = tmpValue;
            }

            rv++; // ignore config interface port #

            // mac address
            MacAddress = propertiesList[rv++];

            // device description (string)
            DeviceDescription = propertiesList[rv++];

            // download port
            intTryParseResult = Int32.TryParse(propertiesList[rv++], out tmpValue);
            if (intTryParseResult)
            {
                WebPagePort = tmpValue;
            }

            return rv - startIndex;
        }

        /// <summary>
        /// Base elements are written first, then MacAddress and WebPagePort under the names
        /// ParseXml looks for; WebPagePort goes out as its integer text.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        /// <summary>
        /// Order matters: the default description is filled in before the base initialization runs,
        /// and the socket is attached after it so forwarding setters such as NetworkProtocol have a
        /// target. A disposed port is replaced as well as a missing one.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (String.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            base.InitializeProperties();

            if ((InterfacePort == null) || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocket();
            }

            // Assigned to the fields directly, so resetting these defaults raises no change
            // notifications.
            macAddress = DEFAULT_MAC_ADDRESS;
            webPagePort = DEFAULT_WEB_PAGE_PORT;

            // Runs after the port is attached, so the value reaches it when the port implements
            // IInterfaceSocket instead of being dropped.
            NetworkProtocol = NetworkProtocolType.UDP;

            ReadXmlEndElementName = NetworkStreamInterfaceDevice.ClassName;
        }

        /// <summary>
        /// Throws unless a connected socket is attached; messages are prefixed with
        /// DeviceDescription rather than the class name.
        /// </summary>
        protected override void AssertConnection()
        {
            string methodName = "::AssertConnection";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (InterfaceSocket == null)
            {
                throw new NullReferenceException(DeviceDescription + ": InterfaceSocket == null");
            }
            if (!InterfaceSocket.Connected)
            {
                throw new IOException(DeviceDescription + ": InterfaceSocket.Connected == false");
            }
        }

        /// <summary>
        /// Does nothing once disposed. The Stop trace with event id 512 is written only when the
        /// device is not already in the not-connected state, so closing an idle device logs nothing
        /// here; the base implementation then runs with the same reason.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (Disposed)
            {
                return;
            }

            if (!NotConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Stop, 512
                                    , EndpointDescription + ": " + ClassName + methodName + ": Closed connection to remote end point: " + reason);
            }

            base.CloseConnection(reason);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Resolves host and the local machine name through DNS and returns true if any host
        /// address is a loopback address or equals a local address. For example, "localhost"
        /// resolves to a loopback address and returns true at the first check. Any resolution
        /// failure is logged as a warning and gives false, so an unresolvable name counts as not
        /// local.
        /// </summary>
        protected bool IsLocalIpAddress(String host)
        {
            string methodName = "::IsLocalIpAddress";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            try
            { // get host IP addresses
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);
                // get local IP addresses
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // test if any host IP equals to any local IP or to localhost
                foreach (IPAddress hostIP in hostIPs)
                {
                    // is localhost
                    if (IPAddress.IsLoopback(hostIP)) return true;
                    // is local address
                    foreach (IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP)) return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4
                                    , ClassName + methodName + ": " + ex.ToString());
            }
            return false;
        }

        protected bool IsMulticastIpAddress(IPAddress ipAddress)
        {
            string methodName = "::IsMulticastIpAddress";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            byte[] address = ipAddress.GetAddressBytes();

            if (address == null || (address.Length < 4))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2
                    , ClassName + methodName + ": address == null || address.Length < 4");
                return false;
            }

            if (address[0] > 223 && address[0] < 240)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two nulls are equal and one null is not. Strings compare with ==, which is ordinal and
        /// case-sensitive, so MAC addresses differing only in letter case do not match.
        /// </summary>
        protected bool Equals(INetworkDevice a, INetworkDevice b)
        {
            string methodName = "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (a.RemoteIpAddress != b.RemoteIpAddress)
            {
                return false;
            }
            if (a.MacAddress != b.MacAddress)
            {
                return false;
            }
            if (a.DeviceDescription != b.DeviceDescription)
            {
                return false;
            }
            if (a.DeviceName != b.DeviceName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Extends the network-device comparison with NetworkProtocol, SocketTimeOut and
        /// SendBufferSize; these are read through the sockets, so a socketless device contributes
        /// the sentinels unknown and -1.
        /// </summary>
        protected bool Equals(NetworkStreamInterfaceDevice a, INetworkStreamInterfaceDevice b)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (!Equals(a as INetworkDevice, b as INetworkDevice))
            {
                return false;
            }
            if (a.NetworkProtocol != b.NetworkProtocol)
            {
                return false;
            }
            if (a.SocketTimeOut != b.SocketTimeOut)
            {
                return false;
            }
            if (a.SendBufferSize != b.SendBufferSize)
            {
                return false;
            }

            return true;
        }

        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            string methodName = "::OnSubscribeInterfacePortEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            base.SubscribeInterfacePortEvents(value);

            IInterfaceSocket interfaceSocket = value as IInterfaceSocket;

            if (interfaceSocket != null)
            {
            }
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            string methodName = "::OnUnsubscribeInterfacePortEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            base.UnsubscribeInterfacePortEvents(value);

            IInterfaceSocket interfaceSocket = value as IInterfaceSocket;

            if (interfaceSocket != null)
            {
            }
        }

        /// <summary>
        /// Re-raises the listed socket property changes under the same names from this device, so
        /// listeners bound to the device see values that live on the socket. Handled names return
        /// without reaching the base handler; other names fall through to it, and null or empty
        /// names are dropped before either.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::HandleInterfacePortPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (null == e)
            {
                return;
            }

            if (String.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "RemoteEndPoint":
                    {
                        OnPropertyChanged("RemoteEndPoint");
                        return;
                    }
                case "RemoteIpAddress":
                    {
                        OnPropertyChanged("RemoteIpAddress");
                        return;
                    }
                case "RemotePort":
                    {
                        OnPropertyChanged("RemotePort");
                        return;
                    }
                case "NetworkProtocol":
                    {
                        OnPropertyChanged("NetworkProtocol");
                        return;
                    }
                case "SocketTimeOut":
                    {
                        OnPropertyChanged("SocketTimeOut");
                        return;
                    }
                case "SendBufferSize":
                    {
                        OnPropertyChanged("SendBufferSize");
                        return;
                    }
                case "DataStats":
                    {
                        OnPropertyChanged("DataStats");
                        return;
                    }

                default:
                    break;
            }

            base.HandleInterfacePortPropertyChanged(sender, e);
        }

        protected bool Equals(NetworkStreamInterfaceDevice a, IDiscoveryResponse b)
        {
            string methodName = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }

            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }

            if (a.RemoteIpAddress != b.IpAddress)
            {
                return false;
            }
            // Passes if RemotePort equals either advertised port: RemotePort 5000 with ControlPort
            // 5000 and StreamPort 5001 passes, while 5002 fails.
            if ((a.RemotePort != b.ControlPort) && (a.RemotePort != b.StreamPort))
            {
                return false;
            }
            if (a.MacAddress != b.MacAddress)
            {
                return false;
            }
            if (a.DeviceDescription != b.DeviceDescription)
            {
                return false;
            }
            if (a.DeviceName != b.DeviceName)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Handles one element per call, keyed on reader.Name; any element other than MacAddress or
        /// WebPagePort is passed to the base parser, which is where the base elements written by
        /// WriteXml are read.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory
                , ClassName + methodName);

            string tmpString = String.Empty;

            switch (reader.Name)
            {
                case XML_MacAddress:
                    {
                        MacAddress = GetXmlText(reader);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory
                                    , ClassName + methodName + ": "
                                    + reader.Name + ": " + MacAddress);
                        break;
                    }
                case XML_WebPagePort:
                    {
                        tmpString = GetXmlText(reader);
                        // Int32.Parse throws FormatException or OverflowException on non-numeric
                        // or out-of-range text, unlike the TryParse used by the legacy string-list
                        // reader.
                        WebPagePort = Int32.Parse(tmpString);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory
                                    , ClassName + methodName + ": "
                                    + reader.Name + ": " + tmpString);
                        break;
                    }
                default:
                    {
                        base.ParseXml(reader);
                        break;
                    }
            }
        }

        #endregion

        #endregion
    }
}
