/*
 * Runs a networked mass notification unit with a discrete I/O board by handing every
 * network-specific concern to one TelvotecMassNotificationNetworkState held in the network field.
 * InitializeProperties creates that object and gives it the class name, this device,
 * OnPropertyChanged and AddCommandToTransmitQueue. Most interface members here simply forward to
 * it. The overrides combine the two layers in one of two ways: some run the base class and then
 * network (XML writing, hashtables, ToString), while others offer the input to network first and
 * fall back to the base class only when network returns false (received messages, XML parsing,
 * hashtable entries).
 */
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
    /// A TELVOTEC mass notification unit with a discrete I/O board, controlled over TCP (control port
    /// 10000, web server 8060).
    /// </summary>
    [ComVisible(false)]
    public class TelvotecMassNotificationIoNetworkDevice : TelvotecMassNotificationIoDevice, ITelvotecMassNotificationNetworkDevice
    {
        /// <summary>
        /// Hides the base class's className, so trace output and ReadXmlEndElementName in this
        /// class use this type's name.
        /// </summary>
        public new const string className = "TelvotecMassNotificationIoNetworkDevice";

        /// <summary>
        /// These re-export the network state's defaults, so callers can read them from the device
        /// type without naming the state class.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = TelvotecMassNotificationNetworkState.DEFAULT_NETWORK_PROTOCOL;
        public const int DEFAULT_CONTROL_PORT = TelvotecMassNotificationNetworkState.DEFAULT_CONTROL_PORT;
        public const int DEFAULT_WEB_SERVER_PORT = TelvotecMassNotificationNetworkState.DEFAULT_WEB_SERVER_PORT;

        /// <summary>
        /// Assigned only in InitializeProperties; until then every member below that reads it would
        /// dereference null.
        /// </summary>
        private TelvotecMassNotificationNetworkState network;

        public TelvotecMassNotificationIoNetworkDevice()
        {
            string methodName = "::TelvotecMassNotificationIoNetworkDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);
        }

        #region INetworkDevice

        /// <summary>
        /// Not serialized; the socket is read from network and is never set here.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSocketControl ControlSocket
        {
            get { return network.ControlSocket; }
        }

        /// <summary>
        /// Persisted under the element name defined by the network state.
        /// </summary>
        [XmlElement(TelvotecMassNotificationNetworkState.XML_MacAddress, IsNullable = false)]
        public string MacAddress
        {
            get { return network.MacAddress; }
            set { network.MacAddress = value; }
        }

        [XmlElement(TelvotecMassNotificationNetworkState.XML_WebPagePort, IsNullable = false)]
        public int WebPagePort
        {
            get { return network.WebPagePort; }
            set { network.WebPagePort = value; }
        }

        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get { return network.LocalEndPoint; }
        }

        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return network.RemoteEndPoint; }
            set { network.RemoteEndPoint = value; }
        }

        [XmlIgnore]
        public string RemoteIpAddress
        {
            get { return network.RemoteIpAddress; }
            set { network.RemoteIpAddress = value; }
        }

        [XmlIgnore]
        public int RemotePort
        {
            get { return network.RemotePort; }
            set { network.RemotePort = value; }
        }

        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get { return network.NetworkProtocol; }
            set { network.NetworkProtocol = value; }
        }

        [XmlIgnore]
        public int SocketTimeOut
        {
            get { return network.SocketTimeOut; }
            set { network.SocketTimeOut = value; }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get { return network.SendBufferSize; }
            set { network.SendBufferSize = value; }
        }

        /// <summary>
        /// Connects the control socket to ipAddress:port.
        /// </summary>
        public void Connect(string ipAddress, int port)
        {
            network.Connect(ipAddress, port);
        }

        /// <summary>
        /// Both Equals overloads defer entirely to the network state's matching rules.
        /// </summary>
        public bool Equals(INetworkDevice value)
        {
            return network.Equals(value);
        }

        public bool Equals(IDiscoveryResponse value)
        {
            return network.Equals(value);
        }

        #endregion INetworkDevice

        #region IConfigurableNetworkDevice

        /// <summary>
        /// The setter is protected, so outside code changes the address only through
        /// UpdateConfiguration.
        /// </summary>
        [XmlIgnore]
        public string InternalIpAddress
        {
            get { return network.InternalIpAddress; }
            protected set { network.InternalIpAddress = value; }
        }

        [XmlIgnore]
        public string SubnetMask
        {
            get { return network.SubnetMask; }
            protected set { network.SubnetMask = value; }
        }

        /// <summary>
        /// Read from a constant rather than from network, so this works even before network is
        /// assigned.
        /// </summary>
        [XmlIgnore]
        public int DeviceNameMaxLength
        {
            get { return TelvotecMassNotificationNetworkState.DEVICE_NAME_MAX_LENGTH; }
        }

        [XmlIgnore]
        public string IpGatewayAddress
        {
            get { return network.IpGatewayAddress; }
            protected set { network.IpGatewayAddress = value; }
        }

        [XmlIgnore]
        public AddressConfigurationType DhcpConfiguration
        {
            get { return network.DhcpConfiguration; }
            protected set { network.DhcpConfiguration = value; }
        }

        /// <summary>
        /// Sends the new name, then the new IP configuration of the first network interface.
        /// </summary>
        public void UpdateConfiguration(string internalIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            network.UpdateConfiguration(internalIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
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

        /// <summary>
        /// The two UpdateConfiguration overloads that take event args are forwarded unchanged;
        /// network can send commands because it was given AddCommandToTransmitQueue.
        /// </summary>
        public void UpdateConfiguration(UpdateNetworkConfigurationEventArgs e)
        {
            network.UpdateConfiguration(e);
        }

        public void UpdateConfiguration(UpdateConfigurationEventArgs ucea, UpdateNetworkConfigurationEventArgs uncea)
        {
            network.UpdateConfiguration(ucea, uncea);
        }

        /// <summary>
        /// The query methods only forward to network; the statistics properties above return
        /// whatever network currently holds.
        /// </summary>
        public void QueryNetworkGlobalStatistics()
        {
            network.QueryNetworkGlobalStatistics();
        }

        public void QueryNetworkInterfaceStatistics(int nicIndex)
        {
            network.QueryNetworkInterfaceStatistics(nicIndex);
        }

        /// <summary>
        /// Asks for the IP configuration of a network interface of the unit.
        /// </summary>
        public void QueryNetworkConfiguration(int nicIndex)
        {
            network.QueryNetworkConfiguration(nicIndex);
        }

        #endregion ITelvotecMassNotificationNetworkDevice

        #region Overrides

        public override void LoadOptionSettings()
        {
            // Passes the base implementation as a delegate, so network decides when the inherited
            // option settings load relative to its own.
            network.LoadOptionSettings(base.LoadOptionSettings);
        }

        public override string ToString()
        {
            // The network suffix follows the base text.
            return base.ToString() + network.ToStringSuffix();
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            // Base elements are written first, then the network elements using this class's
            // WriteString helper.
            network.WriteXml(writer, WriteString);
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Created first because the network.InitializeProperties and LoadOptionSettings calls
            // below dereference it.
            network = new TelvotecMassNotificationNetworkState(className, this, OnPropertyChanged, AddCommandToTransmitQueue);
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            base.InitializeProperties();
            network.InitializeProperties();

            // Reading this device's XML stops at an end element that carries this class's name.
            ReadXmlEndElementName = className;

            // Runs last, after the base and network defaults are set, so the loaded settings are
            // not overwritten by those defaults.
            LoadOptionSettings();
        }

        /// <summary>
        /// Network gets the first look at every response. When it reports that it handled one, the
        /// base class never sees it. Note that the command argument is not passed to network.
        /// </summary>
        protected override void ProcessReceivedMessage(MassNotificationResponse response, MassNotificationCommand command = null)
        {
            if (network.Process(response))
            {
                return;
            }
            base.ProcessReceivedMessage(response, command);
        }

        /// <summary>
        /// The base handler is passed in as a callback, leaving it to network whether and when the
        /// inherited configuration handling runs.
        /// </summary>
        internal override void ProcessGetConfigurationResponse(Protocol.Telvotec.Responses.GetConfiguration getConfiguration)
        {
            network.ProcessGetConfigurationResponse(getConfiguration, base.ProcessGetConfigurationResponse);
        }

        /// <summary>
        /// Audio files reach the unit through the network state's upload rather than through any
        /// base class mechanism.
        /// </summary>
        protected override void TransferAudioFile(string localFilePath, string remoteFileName)
        {
            network.Upload(localFilePath, remoteFileName);
        }

        /// <summary>
        /// All three tests must pass. Base equality comes first. Both arguments must then be of
        /// this type, so a base match against a different device type still returns false. Last,
        /// the two remote endpoints must match.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            if (!base.Equals(a, b))
            {
                return false;
            }
            TelvotecMassNotificationIoNetworkDevice networkA = a as TelvotecMassNotificationIoNetworkDevice;
            TelvotecMassNotificationIoNetworkDevice networkB = b as TelvotecMassNotificationIoNetworkDevice;
            if ((networkA == null) || (networkB == null))
            {
                return false;
            }
            return networkA.network.HasSameRemoteEndPoint(networkB.network);
        }

        /// <summary>
        /// When network returns false it did not handle the current element, and the base parser
        /// takes it instead.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            if (!network.ParseXml(reader, GetXmlText))
            {
                base.ParseXml(reader);
            }
        }

        /// <summary>
        /// Network entries are added after the base entries.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            base.ToHashtable(hashtable);
            network.ToHashtable(hashtable);
        }

        /// <summary>
        /// Each entry is offered to network first and falls through to the base class only when
        /// network does not claim it.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            if (!network.FromHashtable(entry))
            {
                base.FromHashtable(entry);
            }
        }

        #endregion Overrides
    }
}
