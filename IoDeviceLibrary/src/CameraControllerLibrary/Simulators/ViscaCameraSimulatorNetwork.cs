/*
 * Simulates a VISCA camera that is reached over a network connection. It drives the socket
 * listener held in InterfacePort, and its remote-address, protocol, timeout and buffer properties
 * forward to that listener. When InterfacePort is not a socket listener, the getters return
 * fallback values and the setters do nothing. InitializeProperties creates the listener, applies
 * defaults and then overrides them from application settings through LoadOptionSettings. Only
 * MacAddress and WebPagePort are persisted, through XML and a hashtable. Change notifications from
 * the listener are re-raised under the same property names.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;
using static CommonLibrary.Debugging;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using System;
using System.ComponentModel;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;
using System.Diagnostics;
using System.Collections;

namespace CameraControllerLibrary.Simulators
{
    /// <summary>
    /// The root element name matches ReadXmlEndElementName, which InitializeProperties also sets to
    /// className.
    /// </summary>
    [XmlRoot(className)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class ViscaCameraSimulatorNetwork : ViscaCameraSimulator, INetworkDevice, IDisposable
    {
        public const string className = "ViscaCameraSimulatorNetwork";
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        public const int DEFAULT_CAMERA_CONTROL_PORT = 4000;
        public const int DEFAULT_CAMERA_WEB_APP_PORT = 8061;
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        private const string XML_MacAddress = "MacAddress";
        private const string XML_WebPagePort = "WebPagePort";

        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        [XmlIgnore]
        private IInterfaceSocketListener ControlSocket { get { return this.InterfacePort as IInterfaceSocketListener; } }

        #region Public Properties
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                // Returns null when there is no listener.
                return ControlSocket?.RemoteEndPoint;
            }
            set
            {
                if (ControlSocket != null)
                    ControlSocket.RemoteEndPoint = value;
            }
        }

        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                if (ControlSocket != null)
                    return ControlSocket.RemoteIpAddress;
                return string.Empty;
            }
            set
            {
                if (ControlSocket != null)
                    ControlSocket.RemoteIpAddress = value;
            }
        }

        [XmlIgnore]
        public Int32 RemotePort
        {
            get
            {
                if (ControlSocket != null)
                    return ControlSocket.RemotePort;
                return 0;
            }
            set
            {
                if (ControlSocket != null)
                    ControlSocket.RemotePort = value;
            }
        }

        [XmlIgnore]
        public Boolean Loopback
        {
            get
            {
                if (ControlSocket != null)
                    return ControlSocket.Loopback;
                return false;
            }
            set
            {
                if (ControlSocket != null)
                    ControlSocket.Loopback = value;
            }
        }

        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get
            {
                // Returns unknown when there is no listener.
                return ControlSocket?.NetworkProtocol ?? NetworkProtocolType.unknown;
            }
            set
            {
                if (ControlSocket != null)
                    ControlSocket.NetworkProtocol = value;
            }
        }

        /// <summary>
        /// Integer representing the time-out value for the socket.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                if (ControlSocket != null)
                    return ControlSocket.SocketTimeOut;
                // -1 marks the absence of a listener, so it cannot be mistaken for a real timeout.
                return -1;
            }
            set
            {
                if (ControlSocket != null)
                    ControlSocket.SocketTimeOut = value;
            }
        }

        /// <summary>
        /// Length of the send buffer.
        /// </summary>
        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if (ControlSocket != null)
                    return ControlSocket.SendBufferSize;
                // -1 likewise means there is no listener, not a zero-sized buffer.
                return -1;
            }
            set
            {
                if (ControlSocket != null)
                    ControlSocket.SendBufferSize = value;
            }
        }
        #endregion Public Properties

        [XmlIgnore]
        public System.Net.EndPoint LocalEndPoint
        {
            get
            {
                return ControlSocket?.LocalEndPoint;
            }
        }

        public ViscaCameraSimulatorNetwork() : base()
        {
            string methodName = "::ViscaCameraSimulatorNetwork";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public void Connect(string ipAddress, int port)
        {
            string methodName = "::Connect(String, int)";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The listener must exist and must not already be connected; either failure throws
            // before any state changes.
            if (ControlSocket == null)
                throw new NullReferenceException(className + methodName + ": ControlSocket == null");
            if (ControlSocket.Connected)
                throw new InvalidOperationException(className + methodName + ": ControlSocket.Connected == true");

            // The state becomes Connected only if the listener reports it after Connect returns. A
            // return without a connection leaves the state at Connecting, and an exception sets
            // Cannot_Connect and is rethrown to the caller.
            ConnectionState = ConnectionStateType.Connecting;
            // A null property name tells INotifyPropertyChanged listeners that every property may
            // have changed.
            OnPropertyChanged((string)null);

            try
            {
                ControlSocket.Connect(ipAddress, port);
                if (ControlSocket.Connected)
                    ConnectionState = ConnectionStateType.Connected;
            }
            catch (Exception e)
            {
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            TRACE_EVENT(TraceEventType.Information, 8, className + methodName);
            // Any exception is logged and swallowed, so values assigned before the failure stay in
            // place and later ones keep their earlier values.
            try
            {
                base.LoadOptionSettings();
                // Read option settings from the APP.CONFIG file.
                RemotePort = DataManager.Instance.SettingDefaultPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                string networkProtocol = DataManager.Instance.SettingDefaultNetworkProtocol;
                NetworkProtocolType protocol = NetworkProtocolType.unknown;
                // The parse ignores case, so "tcp" gives TCP. On failure TryParse writes the
                // enum's default value into protocol, and the warning is logged.
                if (!Enum.TryParse<NetworkProtocolType>(networkProtocol, true, out protocol))
                {
                    TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": unknown network protocol.");
                }
                // Both unknown and RTP fall back to TCP: a setting of "RTP" ends up as TCP.
                if (protocol == NetworkProtocolType.unknown || protocol == NetworkProtocolType.RTP)
                {
                    protocol = NetworkProtocolType.TCP;
                }
                NetworkProtocol = protocol;
            }
            catch (Exception e)
            {
                TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <returns>String that represents this object.</returns>
        public override string ToString()
        {
            string methodName = "::ToString";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Yields base text plus ",address,port,mac". Without a listener this is base text plus
            // ",,0," followed by the MAC address.
            return base.ToString() + "," +
                RemoteIpAddress + "," +
                RemotePort.ToString() + "," +
                MacAddress;
        }

        public bool Equals(IDiscoveryResponse value)
        {
            string methodName = "::Equals(IDiscoveryResponse)";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            throw new NotImplementedException(className + methodName);
        }

        public bool Equals(INetworkDevice value)
        {
            string methodName = "::Equals(INetworkDevice)";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            throw new NotImplementedException(className + methodName);
        }

        /// <summary>
        /// Base elements are written first and these two follow. WebPagePort is written as decimal
        /// text, which ParseXml reads back with Int32.Parse.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            base.InitializeProperties();

            // A disposed listener is replaced, so re-initialising after Dispose gets a working
            // port before the forwarding setters below run.
            if (this.InterfacePort == null || this.InterfacePort.Disposed)
            {
                this.InterfacePort = new InterfaceSocketListener();
            }

            // These defaults hold only until LoadOptionSettings replaces RemotePort, WebPagePort
            // and NetworkProtocol with values read from settings.
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            RemotePort = DEFAULT_CAMERA_CONTROL_PORT;
            WebPagePort = DEFAULT_CAMERA_WEB_APP_PORT;

            RemotePort = DEFAULT_CAMERA_CONTROL_PORT;
            NetworkProtocol = NetworkProtocolType.TCP;
            WebPagePort = DEFAULT_CAMERA_WEB_APP_PORT;

            MacAddress = string.Empty;

            ReadXmlEndElementName = className;

            // Settings are loaded after the listener exists so that the forwarded values reach it.
            // Loopback is set afterwards and is not read from settings.
            LoadOptionSettings();
            Loopback = true;
        }

        /// <summary>
        /// Custom handling of DeviceMessageReceived.
        /// </summary>
        /// <param name="message"></param>
        protected override void OnDeviceMessageReceived(CommonLibrary.Protocol.IDeviceMessage message)
        {
            string methodName = "::OnDeviceMessageReceived";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            base.OnDeviceMessageReceived(message);
        }

        /// <summary>
        /// Custom handling of DeviceMessageSent.
        /// </summary>
        /// <param name="message"></param>
        protected override void OnDeviceMessageSent(CommonLibrary.Protocol.IDeviceMessage message)
        {
            string methodName = "::OnDeviceMessageSent";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            base.OnDeviceMessageSent(message);
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::HandleInterfacePortPropertyChanged";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Null arguments and empty names are ignored, so an all-properties notification from
            // the listener is not passed on.
            if (e == null)
                return;

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }
            // Listener property names are re-raised unchanged on this object, and any other name
            // goes to the base handler.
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

        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            string methodName = "::ParseXml";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            string value = string.Empty;
            // Handles only this class's two elements and hands all others to the base parser.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + MacAddress);
                    break;
                case XML_WebPagePort:
                    value = GetXmlText(reader);
                    // Int32.Parse throws FormatException on non-numeric text, and the exception
                    // propagates to the caller of ParseXml.
                    WebPagePort = Int32.Parse(value);
                    TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + value);
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }
        }    

        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Base entries go in first. Hashtable.Add throws ArgumentException if a key is already
            // present.
            base.ToHashtable(hashtable);

            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            string key = (string)entry.Key;
            switch (key)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;
                case XML_WebPagePort:
                    // The value must be a boxed double, since a boxed int would fail to unbox
                    // here. The cast truncates, so 8061.0 becomes 8061 and 8061.9 also becomes
                    // 8061.
                    WebPagePort = (int)(double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }        
    } // End of class
} // End of namespace
