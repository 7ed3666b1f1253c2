using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// A TELVOTEC mass notification unit controlled over TCP (control port 10000, web server 8060).
    /// </summary>
    [ComVisible(false)]
    public class TelvotecMassNotificationNetworkDevice : TelvotecMassNotificationDevice, ITelvotecMassNotificationNetworkDevice
    {
        public const string className = "TelvotecMassNotificationNetworkDevice";

        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        public const int DEFAULT_CONTROL_PORT = 10000;
        public const int DEFAULT_WEB_SERVER_PORT = 8060;

        private const string XML_MacAddress = "MacAddress";
        private const string XML_WebPagePort = "WebPagePort";

        private TelvotecMassNotificationNetworkState network;
        private string macAddress;
        private int webPagePort;

        public TelvotecMassNotificationNetworkDevice()
        {
            string methodName = "::TelvotecMassNotificationNetworkDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);
        }

        #region INetworkDevice

        [XmlIgnore]
        protected IInterfaceSocketControl ControlSocket
        {
            get { return InterfacePort as IInterfaceSocketControl; }
        }

        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; OnPropertyChanged(XML_MacAddress); }
        }

        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort
        {
            get { return webPagePort; }
            set { webPagePort = value; OnPropertyChanged(XML_WebPagePort); }
        }

        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get { return (ControlSocket == null) ? null : ControlSocket.LocalEndPoint; }
        }

        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return (ControlSocket == null) ? null : ControlSocket.RemoteEndPoint; }
            set { if (ControlSocket != null) ControlSocket.RemoteEndPoint = value; }
        }

        [XmlIgnore]
        public string RemoteIpAddress
        {
            get { return (ControlSocket == null) ? string.Empty : ControlSocket.RemoteIpAddress; }
            set { if (ControlSocket != null) ControlSocket.RemoteIpAddress = value; }
        }

        [XmlIgnore]
        public int RemotePort
        {
            get { return (ControlSocket == null) ? 0 : ControlSocket.RemotePort; }
            set { if (ControlSocket != null) ControlSocket.RemotePort = value; }
        }

        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get { return (ControlSocket == null) ? NetworkProtocolType.unknown : ControlSocket.NetworkProtocol; }
            set { if (ControlSocket != null) ControlSocket.NetworkProtocol = value; }
        }

        [XmlIgnore]
        public int SocketTimeOut
        {
            get { return (ControlSocket == null) ? -1 : ControlSocket.SocketTimeOut; }
            set { if (ControlSocket != null) ControlSocket.SocketTimeOut = value; }
        }

        [XmlIgnore]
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
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            if (ControlSocket == null)
            {
                throw new NullReferenceException(className + methodName + ": ControlSocket == null");
            }
            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(className + methodName + ": ControlSocket.Connected == true");
            }
            RemoteIpAddress = ipAddress;
            RemotePort = port;
            Connect();
        }

        public bool Equals(INetworkDevice value)
        {
            if (value == null)
            {
                return false;
            }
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

        #endregion INetworkDevice

        #region IConfigurableNetworkDevice

        [XmlIgnore]
        public string InternalIpAddress
        {
            get { return network.InternalIpAddress; }
            protected set { network.InternalIpAddress = value; OnPropertyChanged("InternalIpAddress"); }
        }

        [XmlIgnore]
        public string SubnetMask
        {
            get { return network.SubnetMask; }
            protected set { network.SubnetMask = value; OnPropertyChanged("SubnetMask"); }
        }

        [XmlIgnore]
        public int DeviceNameMaxLength
        {
            get { return TelvotecMassNotificationNetworkState.DEVICE_NAME_MAX_LENGTH; }
        }

        [XmlIgnore]
        public string IpGatewayAddress
        {
            get { return network.IpGatewayAddress; }
            protected set { network.IpGatewayAddress = value; OnPropertyChanged("IpGatewayAddress"); }
        }

        [XmlIgnore]
        public AddressConfigurationType DhcpConfiguration
        {
            get { return network.DhcpConfiguration; }
            protected set { network.DhcpConfiguration = value; OnPropertyChanged("DhcpConfiguration"); }
        }

        /// <summary>
        /// Sends the new name, then the new IP configuration of the first network interface.
        /// </summary>
        public void UpdateConfiguration(string internalIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            string methodName = "::UpdateConfiguration(String, String, String, String, AddressConfigurationType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            UpdateConfiguration(new UpdateConfigurationEventArgs(updateDeviceName: true, deviceName: deviceName),
                new UpdateNetworkConfigurationEventArgs(0, true, internalIpAddress, true, subnetMask, true, ipGatewayAddress));
        }

        #endregion IConfigurableNetworkDevice

        #region ITelvotecMassNotificationNetworkDevice

        [XmlIgnore]
        public IPGlobalStatistics NetworkGlobalStatistics
        {
            get { return network.NetworkGlobalStatistics; }
        }

        [XmlIgnore]
        public ReadOnlyCollection<IPv4InterfaceStatistics> NetworkInterfaceStatistics
        {
            get { return network.NetworkInterfaceStatistics; }
        }

        [XmlIgnore]
        public ReadOnlyCollection<string> Clients
        {
            get { return network.Clients; }
        }

        [XmlIgnore]
        public ReadOnlyCollection<INetworkPingStatistics> NetworkAvailabilityStatistics
        {
            get { return network.NetworkAvailabilityStatistics; }
        }

        public void UpdateConfiguration(UpdateNetworkConfigurationEventArgs e)
        {
            string methodName = "::UpdateConfiguration(UpdateNetworkConfigurationEventArgs)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetNetworkConfiguration(e));
            QueryNetworkConfiguration(e.NicIndex);
        }

        public void UpdateConfiguration(UpdateConfigurationEventArgs ucea, UpdateNetworkConfigurationEventArgs uncea)
        {
            string methodName = "::UpdateConfiguration(UpdateConfigurationEventArgs, UpdateNetworkConfigurationEventArgs)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            UpdateConfiguration(ucea);
            UpdateConfiguration(uncea);
        }

        public void QueryNetworkGlobalStatistics()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetNetworkGlobalStatistics());
        }

        public void QueryNetworkInterfaceStatistics(int nicIndex)
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetNetworkInterfaceStatistics(nicIndex));
        }

        /// <summary>
        /// Asks for the IP configuration of a network interface of the unit.
        /// </summary>
        public void QueryNetworkConfiguration(int nicIndex)
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetNetworkConfiguration(nicIndex));
        }

        #endregion ITelvotecMassNotificationNetworkDevice

        #region Overrides

        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.Command, className + methodName);

            try
            {
                base.LoadOptionSettings();

                RemotePort = DataManager.Instance.SettingDefaultPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                NetworkProtocolType networkProtocol = NetworkProtocolType.unknown;
                Enum.TryParse(DataManager.Instance.SettingDefaultNetworkProtocol, true, out networkProtocol);
                if ((networkProtocol == NetworkProtocolType.unknown) || (networkProtocol == NetworkProtocolType.RTP))
                {
                    networkProtocol = DEFAULT_NETWORK_PROTOCOL;
                }
                NetworkProtocol = networkProtocol;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Error, className + methodName + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            return base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            network = new TelvotecMassNotificationNetworkState(OnPropertyChanged);
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            base.InitializeProperties();

            if ((InterfacePort == null) || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketControl();
            }
            InterfacePortType = InterfacePortTypes.socket_interface;

            RemotePort = DEFAULT_CONTROL_PORT;
            NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;
            WebPagePort = DEFAULT_WEB_SERVER_PORT;
            MacAddress = string.Empty;

            ReadXmlEndElementName = className;

            LoadOptionSettings();
        }

        protected override void ProcessReceivedMessage(MassNotificationCommand command)
        {
            MassNotificationResponse response = command.Response as MassNotificationResponse;
            string mac = macAddress;
            if ((response != null) && network.Process(response, ref mac))
            {
                macAddress = mac;
                return;
            }
            base.ProcessReceivedMessage(command);
        }

        internal override void ProcessGetConfigurationResponse(Protocol.Telvotec.Responses.GetConfiguration getConfiguration)
        {
            bool firstConfiguration = !StartupComplete;
            base.ProcessGetConfigurationResponse(getConfiguration);
            if (firstConfiguration)
            {
                QueryNetworkConfiguration(0);
            }
        }

        protected override void TransferAudioFile(string localFilePath, string remoteFileName)
        {
            TelvotecMassNotificationNetworkState.Upload(localFilePath, RemoteIpAddress, FtpPort, Username, Password, remoteFileName);
        }

        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            if (!base.Equals(a, b))
            {
                return false;
            }
            TelvotecMassNotificationNetworkDevice networkA = a as TelvotecMassNotificationNetworkDevice;
            TelvotecMassNotificationNetworkDevice networkB = b as TelvotecMassNotificationNetworkDevice;
            if ((networkA == null) || (networkB == null))
            {
                return false;
            }
            return (networkA.RemoteIpAddress == networkB.RemoteIpAddress) && (networkA.RemotePort == networkB.RemotePort);
        }

        protected override void ParseXml(XmlReader reader)
        {
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    break;
                case XML_WebPagePort:
                    WebPagePort = int.Parse(GetXmlText(reader));
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            base.ToHashtable(hashtable);
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            switch ((string)entry.Key)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;
                case XML_WebPagePort:
                    WebPagePort = (int)(double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion Overrides
    }
}
