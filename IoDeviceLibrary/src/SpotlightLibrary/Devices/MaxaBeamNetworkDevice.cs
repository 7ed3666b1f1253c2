/*
 * Models a network-attached device whose connection settings are held by an interface port that
 * must be a socket control. Each socket property reads through SocketPort and returns a fixed
 * fallback, or ignores writes, when that port is missing or of another kind. InitializeProperties
 * creates the socket port if needed, applies constant defaults and then calls LoadOptionSettings,
 * which overrides them from DataManager settings. Connect moves ConnectionState around the port's
 * own Connect. Only MacAddress and WebPagePort are added to the base XML and hashtable forms,
 * while the legacy string-array forms also carry the remote address and port.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Devices
{
    [XmlRoot("MaxaBeamNetworkDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MaxaBeamNetworkDevice : MaxaBeamDevice, IMaxaBeamNetworkDevice
    {
        public new const String className = "MaxaBeamNetworkDevice";
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        /// <summary>
        /// Assigned to RemotePort in InitializeProperties. LoadOptionSettings then replaces it with
        /// the configured default port, unless the base settings load throws first.
        /// </summary>
        public const int DEFAULT_SPOTLIGHT_CONTROL_PORT = 10002;
        /// <summary>
        /// Default for WebPagePort. It is likewise replaced by the configured web page port when
        /// LoadOptionSettings reaches that step.
        /// </summary>
        public const int LANTRONIX_WEB_SERVER_PORT = 8063;

        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Uses an as-cast, so it is null both when InterfacePort is null and when InterfacePort is
        /// not a socket control. Every socket-backed property below checks it before use.
        /// </summary>
        [XmlIgnore()]
        protected IInterfaceSocketControl SocketPort { [DebuggerStepThrough()] get { return InterfacePort as IInterfaceSocketControl; } }

        /// <summary>
        /// Element name and hashtable key shared by WriteXml, ParseXml, ToHashtable and
        /// FromHashtable. Renaming it changes the stored form and the keys read back.
        /// </summary>
        const String XML_MacAddress = "MacAddress";
        [XmlElement(XML_MacAddress, IsNullable=false)]
        public string MacAddress { [DebuggerStepThrough()] get; [DebuggerStepThrough()] set; }

        const String XML_WebPagePort = "WebPagePort";
        [XmlElement(XML_WebPagePort, IsNullable=false)]
        public int WebPagePort { [DebuggerStepThrough()] get; [DebuggerStepThrough()] set; }

        /// <summary>
        /// Not serialized. It passes straight through to the socket port, returns null and drops
        /// writes when there is no socket port.
        /// </summary>
        [XmlIgnore()]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return null;
                return SocketPort.RemoteEndPoint;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SocketPort == null)
                    return;
                SocketPort.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no socket port, so ToString and ToStringArray
        /// still produce text.
        /// </summary>
        [XmlIgnore()]
        public string RemoteIpAddress
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return string.Empty;
                return SocketPort.RemoteIpAddress;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SocketPort == null)
                    return;
                SocketPort.RemoteIpAddress = value;
            }
        }

        /// <summary>
        /// Reports 0 when there is no socket port, so a 0 here may mean the port is missing rather
        /// than configured.
        /// </summary>
        [XmlIgnore()]
        public int RemotePort
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return 0;
                return SocketPort.RemotePort;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SocketPort == null)
                    return;
                SocketPort.RemotePort = value;
            }
        }

        /// <summary>
        /// Read-only. HandleInterfacePortPropertyChanged does not list it, so its change notices go
        /// only to the base handler.
        /// </summary>
        [XmlIgnore()]
        protected bool Loopback
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return false;
                return SocketPort.Loopback;
            }
        }

        /// <summary>
        /// Falls back to unknown, which is the same value LoadOptionSettings turns into TCP.
        /// </summary>
        [XmlIgnore()]
        public virtual NetworkProtocolType NetworkProtocol
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return NetworkProtocolType.unknown;
                return SocketPort.NetworkProtocol;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SocketPort == null)
                    return;
                SocketPort.NetworkProtocol = value;
            }
        }

        /// <summary>
        /// Returns -1 when there is no socket port, and writes are dropped in that case.
        /// </summary>
        [XmlIgnore()]
        public int SocketTimeOut
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return -1;
                return SocketPort.SocketTimeOut;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SocketPort == null)
                    return;
                SocketPort.SocketTimeOut = value;
            }
        }

        /// <summary>
        /// Returns -1 when there is no socket port, and writes are dropped, as with SocketTimeOut.
        /// </summary>
        [XmlIgnore()]
        public int SendBufferSize
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return -1;
                return SocketPort.SendBufferSize;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SocketPort == null)
                    return;
                SocketPort.SendBufferSize = value;
            }
        }

        /// <summary>
        /// Read-only view of the socket's local end point. It is null when there is no socket port.
        /// </summary>
        [XmlIgnore()]
        public System.Net.EndPoint LocalEndPoint
        {
            [DebuggerStepThrough()]
            get
            {
                if (SocketPort == null)
                    return null;
                return SocketPort.LocalEndPoint;
            }
        }

        // Public Functions

        [DebuggerStepThrough()]
        public MaxaBeamNetworkDevice()
            : base()
        {
            const String _procName = "::" + "MaxaBeamNetworkDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);
        }

        [DebuggerStepThrough()]
        public virtual void Connect(String ipAddress, int port)
        {
            const String _procName = "::" + "Connect(String, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // A missing or non-socket port is reported as NullReferenceException here, unlike the
            // property setters, which silently ignore it.
            if (SocketPort == null)
            {
                throw new NullReferenceException(className + _procName + ": SocketPort == null");
            }

            // Connecting a port that is already connected is refused before any state change, so
            // ConnectionState is left untouched.
            if (SocketPort.Connected)
            {
                throw new InvalidOperationException(className + _procName + ": SocketPort.Connected == true");
            }

            // State becomes Connecting before the attempt. The null name passed to
            // OnPropertyChanged follows the INotifyPropertyChanged convention that all properties
            // may have changed.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged(null);
            try
            {
                SocketPort.Connect(ipAddress, port);
                // Connected is set only when the port reports a connection. If Connect returns
                // without one and without throwing, ConnectionState stays Connecting.
                if (SocketPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // Any failure marks the device Cannot_Connect before the exception is passed on to
                // the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        [DebuggerStepThrough()]
        public override void LoadOptionSettings()
        {
            const String _procName = "::" + "LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + _procName);

            try
            {
                // Base settings load first. An exception there skips every setting below and
                // leaves the values InitializeProperties assigned.
                base.LoadOptionSettings();
                // Settings - Product Specific
                RemotePort = DataManager.Instance.SettingDefaultPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;
                String inputProtocol = DataManager.Instance.SettingDefaultNetworkProtocol;
                NetworkProtocolType protocolType = NetworkProtocolType.unknown;
                // Parses case-insensitively, so a setting of "tcp" yields TCP. On failure the
                // warning is traced and protocolType holds the enum's default value.
                if (!Enum.TryParse<NetworkProtocolType>(inputProtocol, true, out protocolType))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + _procName + ": unknown network protocol.");
                }
                // Unknown and RTP both become TCP. For example, a setting of "rtp" parses to RTP
                // and is stored as TCP.
                if (protocolType == NetworkProtocolType.unknown || protocolType == NetworkProtocolType.RTP)
                {
                    protocolType = NetworkProtocolType.TCP;
                }
                NetworkProtocol = protocolType;
            }
            catch (Exception ex)
            {
                // Errors are traced and swallowed. Settings applied before the failure remain, and
                // later ones keep their earlier values.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + _procName + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            const String _procName = "::" + "ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Comma-joined description, remote address and remote port. When there is no socket
            // port the result is the description followed by ",,0".
            return DeviceDescription + "," + RemoteIpAddress + "," + RemotePort.ToString();
        }

        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray()
        {
            const String _procName = "::" + "ToStringArray";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Seven slots, each placed by its DevicePropertyPosition value rather than by write
            // order. The local address slot is always empty.
            String[] propertiesList = new String[7];
            propertiesList[(int)DevicePropertyPosition.DeviceName] = DeviceName;
            propertiesList[(int)DevicePropertyPosition.RemoteIpAddress] = RemoteIpAddress;
            propertiesList[(int)DevicePropertyPosition.RemotePort] = RemotePort.ToString();
            propertiesList[(int)DevicePropertyPosition.LocalIpAddress] = String.Empty;
            propertiesList[(int)DevicePropertyPosition.MacAddress] = MacAddress;
            propertiesList[(int)DevicePropertyPosition.DeviceDescription] = DeviceDescription;
            propertiesList[(int)DevicePropertyPosition.WebPagePort] = WebPagePort.ToString();

            return propertiesList;
        }

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            const String _procName = "::" + "InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Reads seven consecutive entries in a fixed order: name, remote address, remote port,
            // local port, MAC address, description and web page port. If fewer than seven remain
            // from startIndex, the StringCollection indexer throws ArgumentOutOfRangeException.
            int index = startIndex;
            DeviceName = propertiesList[index++];
            RemoteIpAddress = propertiesList[index++];
            int temp;
            bool result;
            // A remote port that fails to parse leaves RemotePort unchanged instead of throwing.
            // The web page port below is treated the same way.
            result = Int32.TryParse(propertiesList[index++], out temp);
            if (result == true)
            {
                RemotePort = temp;
            }
            // Local port is read but not used.
            result = Int32.TryParse(propertiesList[index++], out temp);
            MacAddress = propertiesList[index++];
            DeviceDescription = propertiesList[index++];
            result = Int32.TryParse(propertiesList[index++], out temp);
            if (result == true)
            {
                WebPagePort = temp;
            }
            // Returns the count consumed, always 7, so a caller can advance its own index. For
            // startIndex 3 it reads entries 3 through 9 and returns 7.
            return index - startIndex;
        }

        //-------------------------------------
        // IEquatable Interface
        public new bool Equals(IDiscoveryResponse value)
        {
            const String _procName = "::" + "Equals(IDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            throw new NotImplementedException(className + _procName);
        }

        public new bool Equals(INetworkDevice value)
        {
            const String _procName = "::" + "Equals(INetworkDevice)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            throw new NotImplementedException(className + _procName);
        }

        //-------------------------------------
        // IXmlSerializable Interface
        [DebuggerStepThrough()]
        public override void WriteXml(XmlWriter writer)
        {
            const String _procName = "::" + "WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Base elements are written first and these two follow under the names ParseXml
            // matches. WebPagePort is written as decimal text.
            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        // Public Functions (Protected)

        [DebuggerStepThrough()]
        protected override void InitializeProperties()
        {
            const String _procName = "::" + "InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            base.InitializeProperties();

            // A disposed port is replaced as well as a missing one. The port must exist before the
            // setters below, which otherwise do nothing.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketControl();
            }

            // Constant defaults are assigned first and LoadOptionSettings runs last, so configured
            // values win. The constants remain only where loading stops early.
            InterfacePortType = InterfacePortTypes.socket_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            NetworkProtocol = NetworkProtocolType.TCP;
            RemotePort = DEFAULT_SPOTLIGHT_CONTROL_PORT;
            WebPagePort = LANTRONIX_WEB_SERVER_PORT;
            MacAddress = string.Empty;
            // Set to the class name, which is also the XmlRoot element name.
            ReadXmlEndElementName = className;

            LoadOptionSettings();
        }

        /// <summary>
        /// Handles mapping InterfacePort property changed events to new events and to use from within this Interface.
        /// </summary>
        /// <param name="sender">Object that called their PropertyChanged event.</param>
        /// <param name="e">PropertyChangedEventArgs to indentify which properties have changed.</param>
        [DebuggerStepThrough()]
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string procName = "::" + "HandleInterfacePortPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + procName);

            // Events with no arguments or no property name are dropped and never reach the base
            // handler.
            if (e == null) { return; }
            if (string.IsNullOrEmpty(e.PropertyName)) { return; }

            string propertyName = e.PropertyName;

            // Property - Specific
            switch (propertyName)
            {
                // Socket properties are re-raised under the same names. Any other name, such as
                // LocalEndPoint or Loopback, goes to the base handler.
                case "RemoteEndPoint":
                    OnPropertyChanged("RemoteEndPoint");
                    break;
                case "RemoteIpAddress":
                    OnPropertyChanged("RemoteIpAddress");
                    break;
                case "RemotePort":
                    OnPropertyChanged("RemotePort");
                    break;
                case "NetworkProtocol":
                    OnPropertyChanged("NetworkProtocol");
                    break;
                case "SocketTimeOut":
                    OnPropertyChanged("SocketTimeOut");
                    break;
                case "SendBufferSize":
                    OnPropertyChanged("SendBufferSize");
                    break;
                default:
                    // Fall through to handle property changes in other classes.
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }

            return;
        }

        /// <summary>
        /// Compares passed DeviceDescription to this to see if they are equal.
        /// </summary>
        /// <param name="a">Device Description to use in the comparison.</param>
        /// <param name="b">Device Description to compare 'a' to.  Usually 'this' Device Description.</param>
        /// <returns>True if the Device Descriptions are equal.</returns>
        [DebuggerStepThrough()]
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const String _procName = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Call real base.
            bool baseEquals = base.Equals(a, b);
            // A mismatch in the base comparison ends the check before the type tests.
            if (baseEquals == false)
            {
                return false;
            }

            // Test additional properties in this class
            MaxaBeamNetworkDevice myA = a as MaxaBeamNetworkDevice;
            // Both arguments must be this class, so another type or null gives false. Beyond the
            // base comparison, only remote address (case-sensitive string equality) and remote
            // port are compared; MacAddress and WebPagePort are not.
            MaxaBeamNetworkDevice myB = b as MaxaBeamNetworkDevice;
            // Perform value comparisons
            if ((myA == null) || (myB == null))
            {
                return false;
            }
            else if (myA.RemoteIpAddress != myB.RemoteIpAddress)
            {
                return false;
            }
            else if (myA.RemotePort != myB.RemotePort)
            {
                return false;
            }
            else // All values match.
            {
                return true;
            }
        }

        [DebuggerStepThrough()]
        protected override void ParseXml(XmlReader reader)
        {
            const String _procName = "::" + "ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            String elementString = String.Empty;
            // Dispatches on the current element name. GetXmlText reads the value, and names not
            // matched here go to the base parser.
            switch (reader.Name)
            {
                // Individual properties
                case XML_MacAddress:
                    // Read the element's value.
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + _procName + ": " + reader.Name + ": " + MacAddress);
                    break;
                case XML_WebPagePort:
                    // Read the element's value.
                    elementString = GetXmlText(reader);
                    // int.Parse throws FormatException on text that is not an integer, and that
                    // exception leaves ParseXml.
                    WebPagePort = int.Parse(elementString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + _procName + ": " + reader.Name + ": " + elementString);
                    break;
                default:
                    // handle case where property is not recognized
                    // note: needs to be handled so that new classes can inherit from old ones.
                    // for example: DiscoveryManager class.
                    base.ParseXml(reader);
                    break;
            }
        }

        [DebuggerStepThrough()]
        protected override void ToHashtable(Hashtable hashtable)
        {
            const String _procName = "::" + "ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Call base
            base.ToHashtable(hashtable);

            // Serialize new members.
            hashtable.Add(XML_MacAddress, MacAddress);
            // Hashtable.Add throws ArgumentException if the key is already present, so the base
            // must not add these keys. WebPagePort is stored as a boxed int.
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        [DebuggerStepThrough()]
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const String _procName = "::" + "FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // The cast throws InvalidCastException if an entry's key is not a string.
            String key = (String)entry.Key;

            switch (key)
            {
                // Individual properties
                case XML_MacAddress:
                    // A null value is accepted and stored as a null MacAddress.
                    MacAddress = (string)entry.Value;
                    break;
                // Convert.ToInt32 returns 0 for a null value, so a missing web page port becomes
                // 0.
                case XML_WebPagePort:
                    // Converts the stored value, so a boxed int, such as the one written by
                    // ToHashtable, or a boxed double is accepted.
                    WebPagePort = Convert.ToInt32(entry.Value);
                    break;
                default:
                    // handle case where property is not recognized
                    // note: needs to be handled so that new classes can inherit from old ones.
                    // for example: DiscoveryManager class.
                    base.FromHashtable(entry);
                    break;
            }
        }
    }
}
