/*
 * Models a relay device reached over a network socket. Its connection settings live on the socket
 * control held in InterfacePort, and the device exposes them through forwarding properties that
 * fall back to fixed values when no socket control is attached. InitializeProperties creates that
 * control and writes built-in defaults, then lets LoadOptionSettings overwrite them from
 * DataManager, so the setup order decides which value wins. Connect moves ConnectionState around
 * the socket's own Connect, and SetRelay queues a Modbus single-coil write. MacAddress and
 * WebPagePort are the only values kept on the device itself; both the XML and the hashtable
 * methods carry them under matching keys and hand every other key to the base class.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.IO;

using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;

namespace IoDeviceLibrary.Devices
{   
    /// <summary>
    /// Serialized under the root element TristarNetworkDevice, the same text that
    /// InitializeProperties stores in ReadXmlEndElementName, so the root element and the expected
    /// end element agree.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot("TristarNetworkDevice")]
    public class TristarNetworkDevice : TristarDevice, ITristarNetworkDevice
    {
        /// <summary>
        /// Hides the base constant so that method names built for trace output carry this class's
        /// name.
        /// </summary>
        private new const string className = "TristarNetworkDevice";

        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        public const int DEFAULT_MODBUS_PORT = 10000;
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        private const string XML_MacAddress = "MacAddress";
        private const string XML_WebPagePort = "WebPagePort";

        #region Properties

        [XmlIgnore]
        private IInterfaceSocketControl ControlSocket
        {
            // The as-cast yields null both when no port is attached and when the attached port is
            // not a socket control, and every forwarding property below treats the two cases
            // alike.
            get { return InterfacePort as IInterfaceSocketControl; }
        }

        #region Socket Port Properties
        #region RemoteEndPoint

        #endregion

        #region RemoteIpAddress

        #endregion

        #region RemotePort

        #endregion

        #region Loopback

        #endregion

        #region NetworkProtocol

        #endregion

        #region SocketTimeOut

        #endregion

        #region SendBufferSize

        #endregion

        #region LocalEndPoint

        #endregion

        #endregion        

        #region Device XML Elements

        /// <summary>
        /// Stored on the device rather than on the socket control; UpdateMacAddress refreshes it,
        /// and it round-trips through WriteXml, ParseXml and the hashtable methods under the key
        /// MacAddress.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        #endregion

        #region XML Serialization Helper Properties

        /// <summary>
        /// None of these forwarding properties is serialized itself. Without a socket control each
        /// getter returns a fixed fallback (null, empty string, 0, false, unknown or -1) and each
        /// setter discards its value, so a value set before InitializeProperties attaches the
        /// control is lost.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return (ControlSocket == null) ? null : ControlSocket.RemoteEndPoint; }
            set { if (ControlSocket != null) { ControlSocket.RemoteEndPoint = value; } }
        }

        [XmlIgnore]
        public string RemoteIpAddress
        {
            get { return (ControlSocket == null) ? string.Empty : ControlSocket.RemoteIpAddress; }
            set { if (ControlSocket != null) { ControlSocket.RemoteIpAddress = value; } }
        }

        [XmlIgnore]
        public int RemotePort
        {
            get { return (ControlSocket == null) ? 0 : ControlSocket.RemotePort; }
            set { if (ControlSocket != null) { ControlSocket.RemotePort = value; } }
        }

        [XmlIgnore]
        public bool Loopback
        {
            get { return (ControlSocket == null) ? false : ControlSocket.Loopback; }
        }

        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get { return (ControlSocket == null) ? NetworkProtocolType.unknown : ControlSocket.NetworkProtocol; }
            set { if (ControlSocket != null) { ControlSocket.NetworkProtocol = value; } }
        }

        [XmlIgnore]
        public int SocketTimeOut
        {
            get { return (ControlSocket == null) ? -1 : ControlSocket.SocketTimeOut; }
            set { if (ControlSocket != null) { ControlSocket.SocketTimeOut = value; } }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get { return (ControlSocket == null) ? -1 : ControlSocket.SendBufferSize; }
            set { if (ControlSocket != null) { ControlSocket.SendBufferSize = value; } }
        }

        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get { return (ControlSocket == null) ? null : ControlSocket.LocalEndPoint; }
        }

        #endregion

        #endregion

        #region Constructors and Destructor

        public TristarNetworkDevice()
            : base()
        {
            string methodName = className + "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refuses to run without a socket control or on one that is already connected, then sets
        /// ConnectionState to Connecting before dialing. If the socket's Connect returns without
        /// error but the socket still reports not connected, the state stays at Connecting. If it
        /// throws, the state becomes Cannot_Connect and the exception goes back to the caller.
        /// </summary>
        public void Connect(String ipAddress, Int32 port)
        {
            string methodName = className + "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            if (ControlSocket == null)
            {
                throw new NullReferenceException(methodName + ": ControlSocket == null");
            }

            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(methodName + ": ControlSocket.Connected == true");
            }

            ConnectionState = ConnectionStateType.Connecting;

            // Passes a null property name, which under the INotifyPropertyChanged convention
            // signals that all properties may have changed.
            OnPropertyChanged(null);

            try
            {
                ControlSocket.Connect(ipAddress, port);

                if (ControlSocket.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = ConnectionStateType.Cannot_Connect;

                throw ex;
            }
        }

        
        /// <summary>
        /// Relay numbers are taken as one-based and turned into zero-based coil addresses, so relay
        /// 1 writes coil 0 and relay 8 writes coil 7. The command is only queued here, and nothing
        /// checks the number against the relays created by InitializeRelays.
        /// </summary>
        public override void SetRelay(int relayNumber, bool value)
        {
            string methodName = className + "::SetRelay";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_LEVEL_INFORMATION, methodName);

            // Add WriteSingleCoil command to the device's transmit queue.
            AddCommandToTransmitQueue(new WriteSingleCoil(
                relayNumber - 1, value, ModbusProtocolType.MODBUS_RTU, 1));
        }

        #region Option Settings Methods

        /// <summary>
        /// Loads the base settings first, then overwrites the port, buffer size, timeout, web page
        /// port and protocol with DataManager values. An exception is logged and swallowed, so
        /// settings applied before the failing step stay in force and later ones keep their
        /// previous values.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = className + "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_LEVEL_INFORMATION, methodName);

            try
            {
                // Update device specific options:
                base.LoadOptionSettings();
                RemotePort = DataManager.Instance.SettingDefaultModbusPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeOut; 
                WebPagePort = DataManager.Instance.SettingDefaultModbusIoDeviceWebPagePort;

                string protocolStr = DataManager.Instance.SettingDefaultModbusIoDeviceNetworkProtocol;
                NetworkProtocolType n = NetworkProtocolType.TCP;
                // The parse ignores case. On failure TryParse sets n to the enum's zero value, not
                // to the TCP it held before, and the check below decides whether that value is
                // replaced.
                if (!Enum.TryParse<NetworkProtocolType>(protocolStr, true, out n))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_LEVEL_WARNING, methodName + ": could not network protocol");
                }
                // Only unknown and RTP are coerced to TCP. For example, the string rtp parses to
                // RTP and ends up as TCP, while any other parsed protocol is kept.
                if (n == NetworkProtocolType.unknown || n == NetworkProtocolType.RTP)
                {
                    n = NetworkProtocolType.TCP;
                }
                NetworkProtocol = n;               
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_LEVEL_ERROR, methodName + ": Error loading option settings: " + ex.ToString());
            }
        }

        #endregion

        #region Public Network Device Methods
        /// <summary>
        /// Appends address, port and MAC to the base text with commas. An empty MacAddress leaves a
        /// trailing comma, and without a socket control the address is empty and the port prints as
        /// 0.
        /// </summary>
        public override String ToString()
        {
            string methodName = className + "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            return
                base.ToString() + "," +
                RemoteIpAddress + "," +
                RemotePort.ToString() + "," +
                MacAddress;
        }

        /// <summary>
        /// Marked obsolete as an error, so any call site fails to compile. The seven slots follow
        /// the order in which InitializeProperties(StringCollection, int) reads them back, and slot
        /// 3 is always an empty string.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override String[] ToStringArray()
        {
            string methodName = className + "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            var propertiesList = new String[7];
            propertiesList[0] = DeviceName;
            propertiesList[1] = RemoteIpAddress;
            propertiesList[2] = RemotePort.ToString();
            propertiesList[3] = string.Empty;
            propertiesList[4] = MacAddress;
            propertiesList[5] = DeviceDescription;
            propertiesList[6] = WebPagePort.ToString();
            return propertiesList;
        }

        /// <summary>
        /// Consumes exactly seven entries from startIndex and returns 7, the count read, so a
        /// caller can step through a flat list of several devices. Both ports are applied only when
        /// they parse as integers; otherwise the previous values stay. Fewer than seven remaining
        /// entries makes the indexer throw.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string methodName = className + "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            var position = startIndex;

            DeviceName = propertiesList[position++];
            RemoteIpAddress = propertiesList[position++];

            int port;
            var rslt = Int32.TryParse(propertiesList[position++], out port);

            if (rslt)
            {
                RemotePort = port;
            }

            // This fourth entry matches the empty slot written by ToStringArray; it is parsed only
            // to step past it, and its value is never assigned.
            rslt = Int32.TryParse(propertiesList[position++], out port);

            MacAddress = propertiesList[position++];
            DeviceDescription = propertiesList[position++];

            rslt = Int32.TryParse(propertiesList[position++], out port);

            if (rslt)
            {
                WebPagePort = port;
            }

            return position - startIndex;
        }
        #endregion

        #region IDiscoveryResponse Methods

        public bool Equals(IDiscoveryResponse value)
        {
            string methodName = className + "::Equals(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            throw new NotImplementedException(methodName);
        }

        public bool Equals(INetworkDevice value)
        {
            string methodName = className + "::Equals(INetworkDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            throw new NotImplementedException(methodName);
        }

        #endregion
        #endregion

        #region Protected/Private Methods
        #region Xml Serialization Methods

        /// <summary>
        /// Writes the base elements first, then MacAddress and WebPagePort under the same names
        /// ParseXml switches on, so a written device reads back with both values.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = className + "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }


        #endregion

        #region Protected Methods

        /// <summary>
        /// The socket control must exist before any forwarding property is set, because the setters
        /// drop their values while ControlSocket is null. LoadOptionSettings then replaces the
        /// built-in defaults written here, so port 10000, TCP and web page port 80 survive only if
        /// the matching settings step is never reached.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = className + "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);
			
            base.InitializeProperties();

            // A disposed port is replaced as well as a missing one, so calling this after the port
            // was disposed attaches a fresh socket control.
            if(InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketControl();
            }

            ControlPort.DiscardDuplicateCommands = false;

            // default device description
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            
            // set device control socket port values

            RemotePort = DEFAULT_MODBUS_PORT;
            NetworkProtocol = NetworkProtocolType.TCP;

            WebPagePort = 80;
            MacAddress = string.Empty;

            ReadXmlEndElementName = className;

            // Load current option setting.
            this.LoadOptionSettings();

            // Initialize Relays:
            InitializeRelays(0);
        }

        /// <summary>
        /// Stores the base result in MacAddress, so ToString, WriteXml and ToHashtable emit the
        /// refreshed value.
        /// </summary>
        protected override String UpdateMacAddress()
        {
            string methodName = className + "::UpdateMacAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            MacAddress = base.UpdateMacAddress();

            return MacAddress;
        }

        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string methodName = className + "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string methodName = className + "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Re-raises socket setting changes under the device's own property names and returns, so
        /// those six names never reach the base handler. Null events and null or empty names are
        /// dropped entirely, including a port-wide refresh. Every other name, such as Loopback,
        /// goes to the base handler.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = className + "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            if (e == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "RemoteEndPoint":
                    OnPropertyChanged("RemoteEndPoint");
                    return;
                case "RemoteIpAddress":
                    OnPropertyChanged("RemoteIpAddress");
                    return;
                case "RemotePort":
                    OnPropertyChanged("RemotePort");
                    return;
                case "NetworkProtocol":
                    OnPropertyChanged("NetworkProtocol");
                    return;
                case "SocketTimeOut":
                    OnPropertyChanged("SocketTimeOut");
                    return;
                case "SendBufferSize":
                    OnPropertyChanged("SendBufferSize");
                    return;
                default:
                    break;
            }

            base.HandleInterfacePortPropertyChanged(sender, e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Equal only if the base comparison holds, both sides are TristarNetworkDevice instances,
        /// and address and port match. MacAddress and WebPagePort are not compared, so two devices
        /// at the same address and port with different MACs compare equal.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            string methodName = className + "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            if (!base.Equals(a, b))
            {
                return false;
            }

            var networkDeviceA = a as TristarNetworkDevice;
            var networkDeviceB = b as TristarNetworkDevice;

            if ((networkDeviceA == null || networkDeviceB == null))
            {
                return false;
            }

            if (networkDeviceA.RemoteIpAddress != networkDeviceB.RemoteIpAddress)
            {
                return false;
            }
            if (networkDeviceA.RemotePort != networkDeviceB.RemotePort)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Assumes that you have already found the start XML element.
        /// Base class will call up to find its own known elements.
        /// </summary>
        /// <param name="reader"></param>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = className + "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            // Switches on the current element name. WebPagePort text goes through Int32.Parse,
            // which throws on empty or non-numeric text and is not caught here. Names not handled
            // here go to the base parser.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_LEVEL_VERBOSE, methodName + ": " + reader.Name + ": " + MacAddress);
                    break;

                case XML_WebPagePort:
                {
                    
                    string wps = GetXmlText(reader);

                    WebPagePort = Int32.Parse(wps);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_LEVEL_VERBOSE, methodName + ": " + reader.Name + ": " + wps);
                    break;
                }

                default:

                    base.ParseXml(reader);

                    break;
            }
        }
        #endregion
        #region Serialization Methods
        
        /// <summary>
        /// Begin serialization of class to hashtable
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = className + "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            // Hashtable.Add throws on a duplicate key, so the base must not have written
            // MacAddress or WebPagePort already. WebPagePort is stored here as a boxed int.
            base.ToHashtable(hashtable);

            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = className + "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;
                case XML_WebPagePort:
                    // Unboxing needs the exact type, so the value must be a boxed double; a boxed
                    // int throws InvalidCastException. The double is truncated toward zero, so
                    // 8080.0 gives 8080 and 80.9 gives 80.
                    WebPagePort = (int)(double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion
        #endregion
    }
}
