/*
 * A Modbus I/O device that is reached over a network socket. Its network properties forward to the
 * interface port when that port is an IInterfaceSocketControl, and return fixed fallback values
 * otherwise. InitializeProperties makes sure such a socket port exists and sets hard-coded
 * defaults, then LoadOptionSettings overwrites them from the shared settings. XML and hashtable
 * serialization add MacAddress and WebPagePort on top of the base device's data and pass every
 * other key to the base class. Socket property-change notifications are raised again on this
 * device under the same names.
 */
#define TRACE

using System;
using System.Collections.Specialized;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net;
using System.ComponentModel;
using System.Runtime.InteropServices;

using CommonLibrary;

using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Not exposed to COM. The XmlRoot name matches className, which InitializeProperties also uses
    /// as the XML end-element name.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot("ModbusIoNetworkDevice")]
    public class ModbusIoNetworkDevice :
        ModbusIoDevice,
        IModbusIoNetworkDevice
    {
        #region Non-serialized variables

        /// <summary>
        /// Prefix for every trace message here. It is also used as ReadXmlEndElementName, so it
        /// must stay equal to the XmlRoot name.
        /// </summary>
        private const string className = "ModbusIoNetworkDevice";

        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        public const int DEFAULT_MODBUS_PORT = 502; // 502 is the "well-known" port number for Modbus over TCP/IP

        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// These two names serve as XML element names in WriteXml and ParseXml and as hashtable
        /// keys in ToHashtable and FromHashtable, so one rename changes both formats.
        /// </summary>
        private const string XML_MacAddress = "MacAddress";
        private const string XML_WebPagePort = "WebPagePort";

        /// <summary>
        /// The 'as' cast gives null whenever InterfacePort is null or is not a socket control.
        /// Every wrapper below checks for that null instead of throwing.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSocketControl ControlSocket { get { return InterfacePort as IInterfaceSocketControl; } }

        #endregion // Non-serialized variables

        #region Serialized variables

        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        #endregion // Serialized variables

        #region Constructors ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Only traces entry; the device's defaults are assigned in InitializeProperties, not here.
        /// </summary>
        public ModbusIoNetworkDevice()
        {
            string MethodName = "::ModbusIoNetworkDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);
        }

        #endregion // Constructors

        #region Public properties ////////////////////////////////////////////////////////////////////////////////

        #region INetworkSocketDevice implementation

        /// <summary>
        /// Without a socket port the getter returns null and the setter silently drops the value.
        /// </summary>
        [XmlIgnore]
        public CommonLibrary.BaseTypes.NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                return ControlSocket == null ? null : ControlSocket.RemoteEndPoint;
            }
            set
            {
                if (ControlSocket != null)
                {
                    ControlSocket.RemoteEndPoint = value;
                }
            }
        }

        /// <summary>
        /// Falls back to an empty string, which ToString and ToStringArray then emit as an empty
        /// field.
        /// </summary>
        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                return ControlSocket == null ? string.Empty : ControlSocket.RemoteIpAddress;
            }
            set
            {
                if (ControlSocket != null)
                {
                    ControlSocket.RemoteIpAddress = value;
                }
            }
        }

        /// <summary>
        /// Falls back to 0 when no socket port exists; an assigned port is lost in that case.
        /// </summary>
        [XmlIgnore]
        public int RemotePort
        {
            get
            {
                return ControlSocket == null ? 0 : ControlSocket.RemotePort;
            }
            set
            {
                if (ControlSocket != null)
                {
                    ControlSocket.RemotePort = value;
                }
            }
        }


        /// <summary>
        /// Read-only, and false without a socket port.
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get { return ControlSocket == null ? false : ControlSocket.Loopback; }
        }


        /// <summary>
        /// Reports unknown without a socket port, which LoadOptionSettings also treats as a value
        /// to replace with TCP.
        /// </summary>
        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get
            {
                return ControlSocket == null ? NetworkProtocolType.unknown : ControlSocket.NetworkProtocol;
            }
            set
            {
                if (ControlSocket != null)
                {
                    ControlSocket.NetworkProtocol = value;
                }
            }
        }


        /// <summary>
        /// -1 is the fallback meaning there is no socket to ask; any value set without a socket is
        /// dropped.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                return ControlSocket == null ? -1 : ControlSocket.SocketTimeOut;
            }
            set
            {
                if (ControlSocket != null)
                {
                    ControlSocket.SocketTimeOut = value;
                }
            }
        }

        /// <summary>
        /// Same -1 fallback and dropped writes as SocketTimeOut.
        /// </summary>
        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                return ControlSocket == null ? -1 : ControlSocket.SendBufferSize;
            }
            set
            {
                if (ControlSocket != null)
                {
                    ControlSocket.SendBufferSize = value;
                }
            }
        }

        #endregion // INetworkSocketDevice implementation

        /// <summary>
        /// Unlike RemoteEndPoint this is a System.Net.EndPoint, and it has no setter.
        /// </summary>
        [XmlIgnore]
        public System.Net.EndPoint LocalEndPoint
        {
            get { return ControlSocket == null ? null : ControlSocket.LocalEndPoint; }
        }
        #endregion // Public properties

        #region public Methods

        // INetworkSocketDevice
        public void Connect(string ipAddress, int port)
        {
            string MethodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // Connecting needs a socket port, so a device whose InterfacePort is not a socket
            // control fails here before any state changes.
            if (ControlSocket == null)
            {
                throw new NullReferenceException(className + MethodName + ": ControlSocket == null");
            }
            // Refuses a second connect on an open socket instead of reconnecting.
            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(className + MethodName + ": ControlSocket.Connected == true");
            }

            // The state becomes Connecting before the attempt. The null property name raises one
            // change notice for the whole object rather than one per property.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged((string)null);
            try
            {
                ControlSocket.Connect(ipAddress, port);
                // If Connect returns without throwing but the socket is still not connected,
                // ConnectionState stays Connecting.
                if (ControlSocket.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception e)
            {
                // A failed attempt leaves the state at Cannot_Connect, and the exception still
                // reaches the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        #region IIoDevice Implementation

        public override void SetRelay(int relayNumber, bool value)
        {
            string MethodName = "::SetRelay";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_ID_GENERIC_INFO, className + MethodName);

            // Relay numbers start at 1 while the coil address starts at 0, so relay 1 becomes coil
            // 0 and relay 8 becomes coil 7. The command is only queued here and is sent later by
            // the transmit queue.
            this.AddCommandToTransmitQueue(new WriteSingleCoil(relayNumber - 1, value, ModbusProtocolType.MODBUS_RTU, 1));
        }

        #endregion ////////////////////////////////////////////////////////////////////////////////

        public override void LoadOptionSettings()
        {
            string MethodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_ID_GENERIC_INFO, className + MethodName);

            // Runs from InitializeProperties after the hard-coded defaults are set, so every value
            // read here replaces one of them.
            try
            {
                // load the base options
                base.LoadOptionSettings();

                // These setters go through the socket wrappers, so without a socket port the
                // values read from settings are dropped.
                RemotePort = DataManager.Instance.SettingDefaultModbusPort;

                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeOut;

                WebPagePort = DataManager.Instance.SettingDefaultModbusIoDeviceWebPagePort;

                string protocol = DataManager.Instance.SettingDefaultModbusIoDeviceNetworkProtocol;
                // When TryParse fails it sets protocolType to the enum's default value, so the TCP
                // set on this line does not survive a failed parse.
                NetworkProtocolType protocolType = NetworkProtocolType.TCP;
                if (!Enum.TryParse<NetworkProtocolType>(protocol, true, out protocolType))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EVENT_ID_GENERIC_WARNING, className + MethodName + ": could not network protocol");
                }
                // Unknown and RTP are both replaced by TCP. For example, the setting text "rtp"
                // parses (case is ignored) to RTP and ends up as TCP.
                if (protocolType == NetworkProtocolType.unknown || protocolType == NetworkProtocolType.RTP)
                {
                    protocolType = NetworkProtocolType.TCP;
                }
                NetworkProtocol = protocolType;
            }
            catch (Exception e)
            {
                // Any exception is only logged, so settings applied before the failure stay in
                // place and the rest keep their earlier values.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.EVENT_ID_EXCEPTION_THROWN, className + MethodName + ": Error loading option settings: " + e.ToString());
            }
        }


        public override string ToString()
        {
            string MethodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // Comma-joined, in order: the base text, IP address, port and MAC address. With no
            // socket port the IP field is empty and the port is 0.
            return base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;
        }

        /// <summary>
        /// The true flag makes any compiled call an error, so the method is kept only to satisfy
        /// the override.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override string[] ToStringArray()
        {
            string MethodName = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // Seven slots in a fixed order, which the obsolete InitializeProperties overload reads
            // back in the same order.
            string[] strings = new string[7];           // NOTE: the length of this array must be known in the calling code
            strings[0] = DeviceName;    // it's like:   ProductName
            strings[1] = RemoteIpAddress;
            strings[2] = RemotePort.ToString();
            strings[3] = string.Empty;               // not used
            strings[4] = MacAddress;
            strings[5] = DeviceDescription;
            strings[6] = WebPagePort.ToString();

            return strings;
        }

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string MethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // Reads seven consecutive entries starting at startIndex and returns how many it
            // consumed, always 7. If fewer than seven entries remain, the collection's indexer
            // throws.
            int offset = startIndex;

            DeviceName = propertiesList[offset++];

            RemoteIpAddress = propertiesList[offset++];
            int port;
            // A port that fails to parse leaves RemotePort as it was; the index still advances
            // past it.
            bool success = Int32.TryParse(propertiesList[offset++], out port);
            if (success)
            {
                RemotePort = port;
            }
            // The fourth entry matches the empty slot 3 written by ToStringArray; it is consumed
            // but not stored.
            success = Int32.TryParse(propertiesList[offset++], out port);
            if (success)
            {
                int loopbackPort = port;
            }

            MacAddress = propertiesList[offset++];
            DeviceDescription = propertiesList[offset++];

            success = Int32.TryParse(propertiesList[offset++], out port);
            if (success)
            {
                WebPagePort = port;
            }

            // For example, with startIndex 4 the offset ends at 11, so the result is 7.
            return offset - startIndex;
        }
 

        #region IEquatable Implementation ////////////////////////////////////////////////////////////////////////////////

        public bool Equals(IDiscoveryResponse value)
        {
            string MethodName = "::Equals(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);
            throw new NotImplementedException(className + MethodName);
        }

        public bool Equals(INetworkDevice value)
        {
            string MethodName = "::Equals(INetworkDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);
            throw new NotImplementedException(className + MethodName);
        }

        ////////////////////////////////////////////////////////////////////////////////

        #endregion // IEquatable Implementation

        #endregion // End - Public Methods ////////////////////////////////////////////////////////////////////////////////

        #region Internal (Protected) Methods ////////////////////////////////////////////////////////////////////////////////

        public override void WriteXml(XmlWriter writer)
        {
            // The base class writes the members shared by all I/O devices first, then the two
            // elements specific to this device follow.
            string MethodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // members common to all Iodevice devices
            base.WriteXml(writer);

            // members specific to this device
            WriteString(writer, XML_MacAddress, MacAddress);
            // Written as decimal text, which ParseXml reads back with int.Parse.
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        protected override void InitializeProperties()
        {
            string MethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // The base class runs first, so the defaults below overwrite anything it set for these
            // properties.
            base.InitializeProperties();
            // A missing or disposed port is replaced by a new socket control. A live port of
            // another kind is kept, in which case ControlSocket stays null and the socket settings
            // below are dropped.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new CommonLibrary.IO.InterfaceSocketControl();
            }
            ControlPort.DiscardDuplicateCommands = false;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // Hard-coded defaults used only when LoadOptionSettings fails before reaching a value;
            // otherwise the settings replace them.
            this.RemotePort = DEFAULT_MODBUS_PORT;
            NetworkProtocol = NetworkProtocolType.TCP;
            WebPagePort = 80;
            MacAddress = string.Empty;

            // Tells the XML reader which end tag closes this device's element.
            this.ReadXmlEndElementName = className;

            this.LoadOptionSettings();

            InitializeRelays(0);
        }

        #region Message handlers ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds only entry tracing; all handling stays in the base class.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string MethodName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            base.OnDeviceMessageReceived(message);
        }

        /// <summary>
        /// Same as the received handler: trace, then pass on to the base class.
        /// </summary>
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string MethodName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            base.OnDeviceMessageSent(message);
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string MethodName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);
            // A null argument or an empty property name is ignored entirely and never reaches the
            // base handler.
            if (e == null) return;

            if (string.IsNullOrEmpty(e.PropertyName)) return;
            // The six socket properties are raised again under the same names on this device and
            // are not passed to the base class. Any other name falls through to the base handler.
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
            // pass everything else to base
            base.HandleInterfacePortPropertyChanged(sender, e);
        }

        #endregion ////////////////////////////////////////////////////////////////////////////////

        #region Overrides ////////////////////////////////////////////////////////////////////////////////

        // compare for value equality of key variables
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            // Equal only if the base comparison passes, both objects are this type, and their IP
            // text and port match. MacAddress and WebPagePort are not compared.
            string MethodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            if (!base.Equals(a, b))
            {
                return false;
            }

            ModbusIoNetworkDevice iaValue = a as ModbusIoNetworkDevice;
            ModbusIoNetworkDevice ibValue = b as ModbusIoNetworkDevice;
            if (iaValue == null || ibValue == null)
            {
                return false;
            }
            // The string comparison is ordinal and case-sensitive, so the same address written
            // differently counts as different.
            if (iaValue.RemoteIpAddress != ibValue.RemoteIpAddress)
            {
                return false;
            }
            if (iaValue.RemotePort != ibValue.RemotePort)
            {
                return false;
            }
            return true;
        }

        ////////////////////////////////////////////////////////////////////////////////

        #region IXmlSerializable Implementation ////////////////////////////////////////////////////////////////////////////////

        protected override void ParseXml(XmlReader reader)
        {
            string MethodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            string value = string.Empty;
            // Dispatches on the name of the element the reader is currently on. Unrecognized names
            // go to the base class.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName + ": " + reader.Name + ": " + MacAddress);
                    break;

                case XML_WebPagePort:
                    value = GetXmlText(reader);
                    // Non-numeric text makes int.Parse throw FormatException, which is not caught
                    // here.
                    WebPagePort = int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                default:
                    // pass the rest of the work to the base class
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string MethodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // Hashtable.Add throws if a key is already present, so the base class must not add the
            // MacAddress or WebPagePort keys.
            base.ToHashtable(hashtable);
            // add members common to this device
            hashtable.Add(XML_MacAddress, MacAddress);
            // Stored as a boxed int. FromHashtable expects a double for this key, so a table read
            // back must come from a source that gives doubles.
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string MethodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_ID_FUNCTION_ENTRY, className + MethodName);

            // The key must be a string, or this cast throws InvalidCastException.
            string key = (string)entry.Key;
            switch (key)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;

                case XML_WebPagePort:
                    // The value must be a boxed double. For example 8080.0 becomes 8080, and any
                    // fraction is truncated. A boxed int makes the unboxing cast throw
                    // InvalidCastException.
                    WebPagePort = (int)(double)entry.Value;
                    break;

                default:
                    // pass the rest of the work to the base class
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion //////////// End - IXmlSerializable Implementation

        #endregion //////////// End - Overrides

        #endregion /////////// End - Internal (Protected) Methods
    }
}
