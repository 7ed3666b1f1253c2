/*
 * Simulates a network-attached audio amplifier that answers requests the way the board would, by
 * passing each received command to AnswerRequest. Its network settings are not stored on this
 * object but forwarded to InterfacePort when that is an IInterfaceSocketListener; without one,
 * getters return placeholder values and setters do nothing. InitializeProperties creates the
 * listener, applies built-in defaults, lets LoadOptionSettings overwrite them from DataManager,
 * and then sets loopback on. Only MacAddress and WebPagePort are added to the base XML and
 * hashtable persistence, and listener property changes are re-raised under this object's own
 * property names.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Net;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using AudioAmplifierLibrary.Protocol.Sam;

namespace AudioAmplifierLibrary.Simulators
{
    [XmlRoot("AudioAmplifierSimulatorNetwork")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AudioAmplifierSimulatorNetwork : AudioAmplifierLibrary.Devices.AudioAmplifierDevice, IAudioAmplifierSimulatorNetwork
    {
        const string className = "AudioAmplifierSimulatorNetwork";

        /// <summary>
        /// Matches the TCP fallback that LoadOptionSettings applies when the stored protocol cannot
        /// be used.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        public const int DEFAULT_AUDIO_AMPLIFIER_CONTROL_PORT = 10001;
        public const int LANTRONIX_WEB_SERVER_PORT=8063;
        public const int DEFAULT_SOCKET_TIMEOUT = 3 * 1000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// The as-cast yields null when InterfacePort is unset or is some other port type, which is
        /// why every property below checks it first.
        /// </summary>
        [XmlIgnore]
        IInterfaceSocketListener ControlSocket { get { return InterfacePort as IInterfaceSocketListener; } }

        const string XML_MacAddress = "MacAddress";
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        const string XML_WebPagePort = "WebPagePort";
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        /// <summary>
        /// With no listener, the getters fall back to null here, then to an empty string, 0, false,
        /// unknown and -1 below, and the setters silently discard the value. XmlIgnore keeps these
        /// socket-held values out of XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                if (ControlSocket == null)
                    return null;
                return ControlSocket.RemoteEndPoint;
            }
            set
            {
                if (ControlSocket == null)
                    return;
                ControlSocket.RemoteEndPoint = value;
            }
        }
        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                if (ControlSocket == null)
                    return string.Empty;
                return ControlSocket.RemoteIpAddress;
            }
            set
            {
                if (ControlSocket == null)
                    return;
                ControlSocket.RemoteIpAddress = value;
            }
        }
        [XmlIgnore]
        public int RemotePort
        {
            get
            {
                if (ControlSocket == null)
                    return 0;
                return ControlSocket.RemotePort;
            }
            set
            {
                if (ControlSocket == null)
                    return;
                ControlSocket.RemotePort = value;
            }
        }
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                if (ControlSocket == null)
                    return false;
                return ControlSocket.Loopback;
            }
            set
            {
                if (ControlSocket == null)
                    return;
                ControlSocket.Loopback = value;
            }
        }
        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get
            {
                if (ControlSocket == null)
                    return NetworkProtocolType.unknown;
                return ControlSocket.NetworkProtocol;
            }
            set
            {
                if (ControlSocket == null)
                    return;
                ControlSocket.NetworkProtocol = value;
            }
        }
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                if (ControlSocket == null)
                    return -1;
                return ControlSocket.SocketTimeOut;
            }
            set
            {
                if (ControlSocket == null)
                    return;
                ControlSocket.SocketTimeOut = value;
            }
        }
        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if (ControlSocket == null)
                    return -1;
                return ControlSocket.SendBufferSize;
            }
            set
            {
                if (ControlSocket == null)
                    return;
                ControlSocket.SendBufferSize = value;
            }
        }

        /// <summary>
        /// Read-only: the local end point comes from the listener and has no setter here.
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                if (ControlSocket == null)
                    return null;
                return ControlSocket.LocalEndPoint;
            }
        }

        /// <summary>
        /// Only traces; the defaults are set up in InitializeProperties.
        /// </summary>
        public AudioAmplifierSimulatorNetwork()
        {
            string mName = "::AudioAmplifierSimulatorNetwork";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);
        }

        /// <summary>
        /// Preconditions: a listener must exist and must not already be connected; otherwise this
        /// throws before any state changes.
        /// </summary>
        public void Connect(string ipAddress, int port)
        {
            string mName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            if (ControlSocket == null)
                throw new NullReferenceException(className + mName + ": ControlSocket == null");
            if (ControlSocket.Connected == true)
                throw new InvalidOperationException(className + mName + ": ControlSocket.Connected == true");
            // Connecting is announced with a null property name, the common signal that every
            // property may have changed.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged((string)null);
            try
            {
                ControlSocket.Connect(ipAddress, port);
                // If Connect returns without a connection, ConnectionState stays Connecting rather
                // than moving to Cannot_Connect.
                if (ControlSocket.Connected == true)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception e)
            {
                // The failure is recorded before the exception is rethrown, so callers see
                // Cannot_Connect when they catch it.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        /// <summary>
        /// Any exception is logged and swallowed. Settings applied before the failing step keep
        /// their new values, and the ones after it keep their old values.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string mName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.UserDefinedEventId.InformationalMessage, className + mName);
            try
            {
                base.LoadOptionSettings();
                // These setters go through ControlSocket, so they take effect only if the listener
                // already exists; InitializeProperties creates it before calling here.
                RemotePort = (int)DataManager.Instance.SettingDefaultPort;
                SendBufferSize = (int)DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = (int)DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = (int)DataManager.Instance.SettingDefaultWebPagePort;
                var networkProtocol = DataManager.Instance.SettingDefaultNetworkProtocol;
                NetworkProtocolType protocol = NetworkProtocolType.unknown;
                // Parsing ignores case. On failure only a warning is logged, and the check below
                // decides the protocol.
                if (Enum.TryParse(networkProtocol, true, out protocol) == false)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.UserDefinedEventId.IgnoredException, className + mName + ": unknown network protocol.");
                }
                // RTP and unknown both fall back to TCP, so a setting of "rtp" parses to RTP and
                // ends up as TCP.
                if (protocol == NetworkProtocolType.unknown || protocol == NetworkProtocolType.RTP)
                {
                    protocol = NetworkProtocolType.TCP;
                }
                NetworkProtocol = protocol;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.UserDefinedEventId.CaughtException, className + mName + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <summary>
        /// Joins the base text, remote address, remote port and MAC with commas; with no listener
        /// and an empty MAC, the tail is ",,0,".
        /// </summary>
        public override string ToString()
        {
            string mName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            return base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;
        }

        public bool Equals(IDiscoveryResponse value)
        {
            string mName = "::Equals(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            throw new NotImplementedException(className + mName);
        }

        public bool Equals(INetworkDevice value)
        {
            string mName = "::Equals(INetworkDevice)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            throw new NotImplementedException(className + mName);
        }

        #region XML

        /// <summary>
        /// Appends MacAddress and WebPagePort after whatever the base writes. The port is written
        /// as decimal text, which ParseXml reads back with int.Parse.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string mName = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        #endregion

        /// <summary>
        /// Order matters: the listener must exist before RemotePort and NetworkProtocol are set,
        /// because those setters drop values while ControlSocket is null.
        /// </summary>
        protected override void InitializeProperties()
        {
            string mName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            base.InitializeProperties();

            // A disposed port is replaced too, so initialising again after disposal gets a fresh
            // listener.
            if (InterfacePort == null || InterfacePort.Disposed == true)
            {
                InterfacePort = new InterfaceSocketListener();
            }

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            RemotePort = DEFAULT_AUDIO_AMPLIFIER_CONTROL_PORT;
            NetworkProtocol = NetworkProtocolType.TCP;
            // Built-in defaults are control port 10001, TCP and web page port 8063;
            // LoadOptionSettings below may overwrite each of them.
            WebPagePort = LANTRONIX_WEB_SERVER_PORT;
            MacAddress = string.Empty;

            // Same text as the XmlRoot name on this class.
            ReadXmlEndElementName = className;

            // Runs after the defaults, so stored option settings win over them.
            LoadOptionSettings();

            // Set after the option settings are loaded, so this value is the one that stands at
            // the end of initialisation.
            Loopback = true;
        }

        /// <summary>A request received is answered as the board answers it.</summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            AnswerRequest(command);
        }

        /// <summary>
        /// Adds only a trace before the base handling; the sent-message override below does the
        /// same.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string mName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string mName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Re-raises the listed listener property changes under this object's properties of the
        /// same name; any other name goes to the base handler.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string mName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            // Null arguments and null or empty names are dropped here, including an empty name
            // meant as "everything changed", and never reach the base handler.
            if (e == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(e.PropertyName) == true)
            {
                return;
            }
            switch (e.PropertyName)
            {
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
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Handles the two elements this class adds, matched by name, and passes every other
        /// element to the base parser.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string mName = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            string text = string.Empty;
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.UserDefinedEventId.Index, className + mName + ": " + reader.Name + ": " + MacAddress);
                    break;
                case XML_WebPagePort:
                    text = GetXmlText(reader);
                    // int.Parse throws on text that is not a whole number, so a malformed
                    // WebPagePort element raises an exception out of ParseXml.
                    WebPagePort = int.Parse(text);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.UserDefinedEventId.Index, className + mName + ": " + reader.Name + ": " + text);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            string mName = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            base.ToHashtable(hashtable);

            // Hashtable.Add throws if the key is already present, so these names must not also be
            // added by the base.
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string mName = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.UserDefinedEventId.Index, className + mName);

            string path = (string)entry.Key;
            switch (path)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;
                case XML_WebPagePort:
                    // The value must be a boxed double; a boxed int would fail the cast. The
                    // double is truncated, so 8063.0 becomes 8063 and 8063.9 also becomes 8063.
                    WebPagePort = (int)(double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
    }
}
