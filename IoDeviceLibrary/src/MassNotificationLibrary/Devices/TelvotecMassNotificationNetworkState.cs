/*
 * Keeps and drives the network side of a mass notification device: the remote endpoint settings
 * stored on the device's socket-backed interface port, the MAC address and web page port, the IP
 * configuration the unit reports, its statistics and client lists, and FTP upload of audio files.
 * The owning device creates one instance in its InitializeProperties and forwards its network
 * members and overrides here. It passes its base-class methods and helpers in as delegates, so the
 * state decides when they run relative to its own work. Queries only go onto the device's transmit
 * queue. The unit's replies come back through Process, which updates the cached values and reports
 * each change through the device's property-changed callback. Each of the three reply lists is
 * guarded by locking the list itself, and readers receive copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// The network side of a mass notification unit reached over TCP, shared by
    /// TelvotecMassNotificationNetworkDevice and TelvotecMassNotificationIoNetworkDevice (one derives
    /// from TelvotecMassNotificationDevice, the other from TelvotecMassNotificationIoDevice, so both
    /// delegate here): the control socket settings, MAC address and web page port, their option
    /// settings and XML/hashtable keys, the IP configuration, network statistics, VPN clients and
    /// their availability, taken from the unit's replies, and the FTP transfer of audio files onto
    /// the unit.
    /// </summary>
    internal sealed class TelvotecMassNotificationNetworkState
    {
        /// <summary>
        /// Trace prefix for Process and Upload; the other methods trace with the owning device's
        /// deviceClassName.
        /// </summary>
        private const string className = "TelvotecMassNotificationNetworkState";

        /// <summary>
        /// Longest device name the unit stores.
        /// </summary>
        public const int DEVICE_NAME_MAX_LENGTH = 32;

        /// <summary>
        /// Also used as the fallback when the option setting names no usable protocol.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        public const int DEFAULT_CONTROL_PORT = 10000;
        public const int DEFAULT_WEB_SERVER_PORT = 8060;

        /// <summary>
        /// These names serve as XML element names, hashtable keys and property-change names alike.
        /// </summary>
        public const string XML_MacAddress = "MacAddress";
        public const string XML_WebPagePort = "WebPagePort";

        private readonly string deviceClassName;
        /// <summary>
        /// The owning device, reached for its interface port, its connection, its startup state,
        /// its configuration update and its FTP port and credentials.
        /// </summary>
        private readonly TelvotecMassNotificationDevice device;
        private readonly Action<string> onPropertyChanged;
        private readonly Action<IDeviceCommand> addCommandToTransmitQueue;
        /// <summary>
        /// Indexed by network interface number. Slots for interfaces that have not yet been
        /// reported stay null.
        /// </summary>
        private readonly List<IPv4InterfaceStatistics> interfaceStatistics = new List<IPv4InterfaceStatistics>();
        private readonly List<string> clients = new List<string>();
        /// <summary>
        /// Indexed by client number, with null for clients that have not yet been reported.
        /// </summary>
        private readonly List<INetworkPingStatistics> availabilityStatistics = new List<INetworkPingStatistics>();
        /// <summary>
        /// Null until InitializeProperties sets it to empty, then set to the colon-separated hex
        /// text from the unit.
        /// </summary>
        private string macAddress;
        private int webPagePort;
        private string internalIpAddress;
        private string subnetMask;
        private string ipGatewayAddress;
        private AddressConfigurationType dhcpConfiguration;

        /// <summary>
        /// deviceClassName names the device in traces and exception messages; onPropertyChanged and
        /// addCommandToTransmitQueue are the device's own OnPropertyChanged and AddCommandToTransmitQueue.
        /// </summary>
        public TelvotecMassNotificationNetworkState(string deviceClassName, TelvotecMassNotificationDevice device,
            Action<string> onPropertyChanged, Action<IDeviceCommand> addCommandToTransmitQueue)
        {
            this.deviceClassName = deviceClassName;
            this.device = device;
            this.onPropertyChanged = onPropertyChanged;
            this.addCommandToTransmitQueue = addCommandToTransmitQueue;
            // Empty strings and Static until the first network configuration reply replaces them.
            internalIpAddress = string.Empty;
            subnetMask = string.Empty;
            ipGatewayAddress = string.Empty;
            dhcpConfiguration = AddressConfigurationType.Static;
        }

        #region INetworkDevice

        public IInterfaceSocketControl ControlSocket
        {
            // Null when the device has no interface port or its port is not a socket control.
            get { return device.InterfacePort as IInterfaceSocketControl; }
        }

        public string MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; onPropertyChanged(XML_MacAddress); }
        }

        public int WebPagePort
        {
            get { return webPagePort; }
            set { webPagePort = value; onPropertyChanged(XML_WebPagePort); }
        }

        public EndPoint LocalEndPoint
        {
            get { return (ControlSocket == null) ? null : ControlSocket.LocalEndPoint; }
        }

        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return (ControlSocket == null) ? null : ControlSocket.RemoteEndPoint; }
            // Writes are silently dropped when there is no socket control; reads fall back to
            // null, "", 0, unknown or -1.
            set { if (ControlSocket != null) ControlSocket.RemoteEndPoint = value; }
        }

        public string RemoteIpAddress
        {
            get { return (ControlSocket == null) ? string.Empty : ControlSocket.RemoteIpAddress; }
            set { if (ControlSocket != null) ControlSocket.RemoteIpAddress = value; }
        }

        public int RemotePort
        {
            get { return (ControlSocket == null) ? 0 : ControlSocket.RemotePort; }
            set { if (ControlSocket != null) ControlSocket.RemotePort = value; }
        }

        public NetworkProtocolType NetworkProtocol
        {
            get { return (ControlSocket == null) ? NetworkProtocolType.unknown : ControlSocket.NetworkProtocol; }
            set { if (ControlSocket != null) ControlSocket.NetworkProtocol = value; }
        }

        public int SocketTimeOut
        {
            get { return (ControlSocket == null) ? -1 : ControlSocket.SocketTimeOut; }
            set { if (ControlSocket != null) ControlSocket.SocketTimeOut = value; }
        }

        public int SendBufferSize
        {
            get { return (ControlSocket == null) ? -1 : ControlSocket.SendBufferSize; }
            set { if (ControlSocket != null) ControlSocket.SendBufferSize = value; }
        }

        /// <summary>
        /// Connects the control socket to ipAddress:port.
        /// </summary>
        public void Connect(string ipAddress, int port)
        {
            string methodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, deviceClassName + methodName);

            // The socket control must exist and must not already be connected; either failure
            // throws before anything is changed.
            if (ControlSocket == null)
            {
                throw new NullReferenceException(deviceClassName + methodName + ": ControlSocket == null");
            }
            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(deviceClassName + methodName + ": ControlSocket.Connected == true");
            }
            // The target is stored on the socket before device.Connect, so the connection uses the
            // new address and port.
            RemoteIpAddress = ipAddress;
            RemotePort = port;
            device.Connect();
        }

        public bool Equals(INetworkDevice value)
        {
            if (value == null)
            {
                return false;
            }
            // An ordinal, case-sensitive comparison, so MAC text "00:1a" does not equal "00:1A";
            // Process always writes uppercase hex.
            return (RemoteIpAddress == value.RemoteIpAddress) && (MacAddress == value.MacAddress);
        }

        public bool Equals(IDiscoveryResponse value)
        {
            if (value == null)
            {
                return false;
            }
            return (RemoteIpAddress == value.IpAddress) && (RemotePort == value.ControlPort) && (MacAddress == value.MacAddress);
        }

        /// <summary>
        /// True when both devices' control sockets point at the same remote address and port.
        /// </summary>
        public bool HasSameRemoteEndPoint(TelvotecMassNotificationNetworkState other)
        {
            // Expects a non-null other; the MAC address plays no part here.
            return (RemoteIpAddress == other.RemoteIpAddress) && (RemotePort == other.RemotePort);
        }

        #endregion INetworkDevice

        #region IConfigurableNetworkDevice

        public string InternalIpAddress
        {
            get { return internalIpAddress; }
            // These setters notify under the property's own name. Process writes the fields
            // directly and notifies only after all of them are set.
            set { internalIpAddress = value; onPropertyChanged("InternalIpAddress"); }
        }

        public string SubnetMask
        {
            get { return subnetMask; }
            set { subnetMask = value; onPropertyChanged("SubnetMask"); }
        }

        public string IpGatewayAddress
        {
            get { return ipGatewayAddress; }
            set { ipGatewayAddress = value; onPropertyChanged("IpGatewayAddress"); }
        }

        public AddressConfigurationType DhcpConfiguration
        {
            get { return dhcpConfiguration; }
            set { dhcpConfiguration = value; onPropertyChanged("DhcpConfiguration"); }
        }

        /// <summary>
        /// Sends the new name, then the new IP configuration of the first network interface.
        /// </summary>
        public void UpdateConfiguration(string internalIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            string methodName = "::UpdateConfiguration(String, String, String, String, AddressConfigurationType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, deviceClassName + methodName);

            // Always asks for a name change, and updates address, mask and gateway together on
            // interface 0.
            UpdateConfiguration(new UpdateConfigurationEventArgs(updateDeviceName: true, deviceName: deviceName),
                new UpdateNetworkConfigurationEventArgs(0, true, internalIpAddress, true, subnetMask, true, ipGatewayAddress));
        }

        #endregion IConfigurableNetworkDevice

        #region ITelvotecMassNotificationNetworkDevice

        /// <summary>
        /// Null until the first global statistics reply.
        /// </summary>
        public IPGlobalStatistics NetworkGlobalStatistics { get; private set; }

        public ReadOnlyCollection<IPv4InterfaceStatistics> NetworkInterfaceStatistics
        {
            // Copies under the lock, so callers get a snapshot that later replies cannot change
            // while they read it.
            get { lock (interfaceStatistics) return new List<IPv4InterfaceStatistics>(interfaceStatistics).AsReadOnly(); }
        }

        public ReadOnlyCollection<string> Clients
        {
            get { lock (clients) return new List<string>(clients).AsReadOnly(); }
        }

        public ReadOnlyCollection<INetworkPingStatistics> NetworkAvailabilityStatistics
        {
            get { lock (availabilityStatistics) return new List<INetworkPingStatistics>(availabilityStatistics).AsReadOnly(); }
        }

        public void UpdateConfiguration(UpdateNetworkConfigurationEventArgs e)
        {
            string methodName = "::UpdateConfiguration(UpdateNetworkConfigurationEventArgs)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, deviceClassName + methodName);

            // The set command is queued ahead of the query, so the read-back reflects the new
            // configuration and Process refreshes the cached fields from it.
            addCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetNetworkConfiguration(e));
            QueryNetworkConfiguration(e.NicIndex);
        }

        public void UpdateConfiguration(UpdateConfigurationEventArgs ucea, UpdateNetworkConfigurationEventArgs uncea)
        {
            string methodName = "::UpdateConfiguration(UpdateConfigurationEventArgs, UpdateNetworkConfigurationEventArgs)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, deviceClassName + methodName);

            // The device-level change, such as the name, is queued before the network change.
            device.UpdateConfiguration(ucea);
            UpdateConfiguration(uncea);
        }

        public void QueryNetworkGlobalStatistics()
        {
            // Only queues the request; Process stores the reply's statistics and raises
            // NetworkGlobalStatistics.
            addCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetNetworkGlobalStatistics());
        }

        public void QueryNetworkInterfaceStatistics(int nicIndex)
        {
            addCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetNetworkInterfaceStatistics(nicIndex));
        }

        /// <summary>
        /// Asks for the IP configuration of a network interface of the unit.
        /// </summary>
        public void QueryNetworkConfiguration(int nicIndex)
        {
            addCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetNetworkConfiguration(nicIndex));
        }

        #endregion ITelvotecMassNotificationNetworkDevice

        #region The device's overrides

        /// <summary>
        /// Runs the device's base LoadOptionSettings, then reads the socket settings, the web page
        /// port and the network protocol (TCP unless the setting names another, RTP excepted).
        /// </summary>
        public void LoadOptionSettings(Action baseLoadOptionSettings)
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.Command, deviceClassName + methodName);

            try
            {
                // Runs inside the try, so an exception from the base or from any setting is traced
                // and the remaining assignments are skipped.
                baseLoadOptionSettings();

                // Overrides DEFAULT_CONTROL_PORT written by InitializeProperties; each of these
                // writes goes to the socket control and is lost if there is none.
                RemotePort = DataManager.Instance.SettingDefaultPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                NetworkProtocolType networkProtocol = NetworkProtocolType.unknown;
                // Case-insensitive, so "tcp" matches TCP. A result of unknown or RTP is replaced
                // by TCP before it is applied.
                Enum.TryParse(DataManager.Instance.SettingDefaultNetworkProtocol, true, out networkProtocol);
                if ((networkProtocol == NetworkProtocolType.unknown) || (networkProtocol == NetworkProtocolType.RTP))
                {
                    networkProtocol = DEFAULT_NETWORK_PROTOCOL;
                }
                NetworkProtocol = networkProtocol;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Error, deviceClassName + methodName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// What the device's ToString adds to its base's: ",RemoteIpAddress,RemotePort,MacAddress".
        /// </summary>
        public string ToStringSuffix()
        {
            // For example, a device on control port 10000 yields ",<ip>,10000,<mac>"; with no
            // socket control it gives ",,0," followed by the MAC.
            return "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;
        }

        /// <summary>
        /// Gives the device a control socket (unless it has a live interface port) and the network
        /// defaults; called by the device's InitializeProperties after its base's.
        /// </summary>
        public void InitializeProperties()
        {
            // Keeps a live interface port and replaces a missing or disposed one with a new socket
            // control, so ControlSocket is non-null for the setters below.
            if ((device.InterfacePort == null) || device.InterfacePort.Disposed)
            {
                device.InterfacePort = new InterfaceSocketControl();
            }
            // The port type is set to socket even when an existing port was kept.
            device.InterfacePortType = InterfacePortTypes.socket_interface;

            // RemotePort and NetworkProtocol are written to the socket control. WebPagePort and
            // MacAddress raise change notifications.
            RemotePort = DEFAULT_CONTROL_PORT;
            NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;
            WebPagePort = DEFAULT_WEB_SERVER_PORT;
            MacAddress = string.Empty;
        }

        /// <summary>
        /// Writes the MAC address and web page port with the device's WriteString.
        /// </summary>
        public void WriteXml(XmlWriter writer, Action<XmlWriter, string, string> writeString)
        {
            writeString(writer, XML_MacAddress, MacAddress);
            // The port is written as decimal text, which ParseXml reads back with int.Parse.
            writeString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        /// <summary>
        /// Reads the MAC address or web page port element with the device's GetXmlText; false for
        /// any other element, which the device's base then reads.
        /// </summary>
        public bool ParseXml(XmlReader reader, Func<XmlReader, string> getXmlText)
        {
            switch (reader.Name)
            {
                case XML_MacAddress:
                    // Returning true tells the device the element is handled. Non-numeric web page
                    // port text makes int.Parse throw FormatException, which reaches the caller.
                    MacAddress = getXmlText(reader);
                    return true;
                case XML_WebPagePort:
                    WebPagePort = int.Parse(getXmlText(reader));
                    return true;
                default:
                    return false;
            }
        }

        public void ToHashtable(Hashtable hashtable)
        {
            // Add throws ArgumentException if either key is already present.
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        /// <summary>
        /// Takes the MAC address or web page port entry; false for any other entry, which the
        /// device's base then takes.
        /// </summary>
        public bool FromHashtable(DictionaryEntry entry)
        {
            // A non-string key makes this cast throw InvalidCastException.
            switch ((string)entry.Key)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    return true;
                case XML_WebPagePort:
                    // The value must be a boxed double, as from a numeric deserializer: 8060.0
                    // unboxes and truncates to 8060. A boxed int would throw InvalidCastException.
                    WebPagePort = (int)(double)entry.Value;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs the device's base handling of a configuration reply; after the first one (startup
        /// not yet complete before it) asks for the IP configuration of the first interface.
        /// </summary>
        public void ProcessGetConfigurationResponse(Protocol.Telvotec.Responses.GetConfiguration getConfiguration,
            Action<Protocol.Telvotec.Responses.GetConfiguration> baseProcessGetConfigurationResponse)
        {
            // Read before the base call, so any change the base handling makes to StartupComplete
            // cannot alter this decision.
            bool firstConfiguration = !device.StartupComplete;
            baseProcessGetConfigurationResponse(getConfiguration);
            if (firstConfiguration)
            {
                // Only interface 0 is queried automatically; other interfaces need an explicit
                // QueryNetworkConfiguration.
                QueryNetworkConfiguration(0);
            }
        }

        #endregion The device's overrides

        /// <summary>
        /// Applies a reply (asked for or sent unasked) to one of the network queries. Returns false
        /// for a NAK and for any other reply, which the device then handles itself.
        /// </summary>
        public bool Process(MassNotificationResponse response)
        {
            string methodName = "::Process";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // A NAK is left to the device, whose base handling receives it together with the
            // command.
            if (response.IsNak)
            {
                return false;
            }

            switch (response.CommandCode)
            {
                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_CONFIGURATION:
                    GetNetworkConfiguration configuration = new GetNetworkConfiguration(response);
                    List<string> segments = new List<string>();
                    // Each byte becomes two uppercase hex digits joined by colons: bytes 0x00,
                    // 0x1A, 0x2B give "00:1A:2B", so a six-byte address gives 17 characters.
                    foreach (byte segment in configuration.MacAddress)
                    {
                        segments.Add(segment.ToString("X02"));
                    }
                    string newMacAddress = string.Join(":", segments);
                    // Fields are assigned without their setters so all five values are updated
                    // before any listener hears of a change.
                    dhcpConfiguration = configuration.DhcpEnabled ? AddressConfigurationType.DHCP : AddressConfigurationType.Static;
                    internalIpAddress = configuration.IpAddress.ToString();
                    subnetMask = configuration.SubnetMask.ToString();
                    ipGatewayAddress = configuration.IpGatewayAddress.ToString();
                    macAddress = newMacAddress;
                    onPropertyChanged("MacAddress");
                    onPropertyChanged("DhcpConfiguration");
                    onPropertyChanged("InternalIpAddress");
                    onPropertyChanged("SubnetMask");
                    onPropertyChanged("IpGatewayAddress");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_GLOBAL_STATISTICS:
                    NetworkGlobalStatistics = new GetNetworkGlobalStatistics(response).NetworkGlobalStatistics;
                    onPropertyChanged("NetworkGlobalStatistics");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_NETWORK_INTERFACE_STATISTICS:
                    GetNetworkInterfaceStatistics getInterfaceStatistics = new GetNetworkInterfaceStatistics(response);
                    lock (interfaceStatistics)
                    {
                        // Pads with nulls up to the reported index. For an empty list and NicIndex
                        // 2, three nulls are added, then slot 2 is filled and slots 0 and 1 stay
                        // null. A negative index skips the loop and makes the indexer throw
                        // ArgumentOutOfRangeException.
                        while (interfaceStatistics.Count <= getInterfaceStatistics.NicIndex)
                        {
                            interfaceStatistics.Add(null);
                        }
                        interfaceStatistics[getInterfaceStatistics.NicIndex] = getInterfaceStatistics.NetworkInterfaceStatistics;
                    }
                    // Notifies after the lock is released, so handlers that read the property do
                    // not run while the lock is held.
                    onPropertyChanged("NetworkInterfaceStatistics");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_CLIENT_LIST:
                    ReadOnlyCollection<string> clientList = new GetClientList(response).CientIpAddresses;
                    lock (clients)
                    {
                        // Replaces the whole list under the lock, so a reader copies either the
                        // old list or the new one, never a mix.
                        clients.Clear();
                        clients.AddRange(clientList);
                    }
                    onPropertyChanged("Clients");
                    return true;

                case MassNotificationCommandConstants.COMMAND_GET_AVAILABILITY_STATISTICS:
                    GetAvailabilityStatistics getAvailability = new GetAvailabilityStatistics(response);
                    lock (availabilityStatistics)
                    {
                        // Same null padding as for interface statistics, indexed by ClientIndex.
                        while (availabilityStatistics.Count <= getAvailability.ClientIndex)
                        {
                            availabilityStatistics.Add(null);
                        }
                        availabilityStatistics[getAvailability.ClientIndex] = getAvailability.NetworkPingStatistics;
                    }
                    onPropertyChanged("NetworkAvailabilityStatistics");
                    return true;

                default:
                    // Any other command code is left to the device.
                    return false;
            }
        }

        /// <summary>
        /// Uploads the file to the unit's FTP server (the device's FtpPort, Username and Password).
        /// </summary>
        public void Upload(string localFilePath, string remoteFileName)
        {
            string methodName = "::Upload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName + ": " + localFilePath);

            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new UriBuilder("ftp", RemoteIpAddress, device.FtpPort, remoteFileName).Uri);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(device.Username, device.Password);
            // Binary mode sends the audio bytes unchanged.
            request.UseBinary = true;
            // Disposing the request stream finishes the upload before GetResponse; a failing FTP
            // status makes GetResponse throw WebException, which reaches the caller.
            using (Stream requestStream = request.GetRequestStream())
            using (FileStream fileStream = File.OpenRead(localFilePath))
            {
                fileStream.CopyTo(requestStream);
            }
            using (FtpWebResponse ftpResponse = (FtpWebResponse)request.GetResponse())
            {
                // The FTP status text is traced for a completed upload.
                Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.Command, className + methodName + ": " + ftpResponse.StatusDescription);
            }
        }
    }
}
