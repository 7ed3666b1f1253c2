/*
 * Models a satellite terminal reached over the network, adding socket endpoint settings on top of
 * the ViasatTerminal base. Each endpoint property reads from or writes to InterfacePort, but only
 * when that port is an IInterfaceSocketControl. InitializeProperties creates that socket control
 * if needed, applies the UDP protocol and control port 8926, and then loads option settings.
 * Connect drives ConnectionState through Connecting to Connected or Cannot_Connect. The port's
 * property-change events are re-raised under the same names. Equality, XML and hashtable handling
 * defer to the base, and equality also compares remote address and port.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

using RouterLibrary.Protocol.MikroTik;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace RouterLibrary.Devices
{
    /// <summary>
    /// The XML root element name is the class name, and InitializeProperties sets
    /// ReadXmlEndElementName to the same constant, so reading stops at this element's own end tag.
    /// </summary>
    [XmlRoot(ElementName = ViasatTerminalNetworkDevice.className)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class ViasatTerminalNetworkDevice : ViasatTerminal, ISatelliteTerminalNetworkDevice
    {
        private const string className = nameof(ViasatTerminalNetworkDevice);

        /// <summary>
        /// When a device is built, InitializeProperties applies UDP and the control port constant;
        /// the other defaults are only published here.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.UDP;
        public const int DEFAULT_VIASAT_TERMINAL_CONTROL_PORT = 8926;
        public const string DEFAULT_VIASAT_TERMINAL_IP_ADDRESS = "192.168.1.1";
		public const string DEFAULT_VIASAT_TERMINAL_IP_ADDRESS_WIFI = "192.168.200.1";
		public const int DEFAULT_SOCKET_TIMEOUT = 3000;      // 3 Seconds
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// This is null whenever InterfacePort is null or is some other kind of port, so every
        /// property below must tolerate a missing socket.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSocketControl ControlSocket => InterfacePort as IInterfaceSocketControl;

        public string MacAddress
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }

        public int WebPagePort { get; set; }

        /// <summary>
        /// With no socket control, the endpoint getters below return fixed fallbacks (null, empty
        /// string, 0, false, unknown, or -1 for timeout and buffer size) and the setters do
        /// nothing, so a value set before a socket exists is lost.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return ControlSocket?.RemoteEndPoint; }
            set { if (ControlSocket != null) ControlSocket.RemoteEndPoint = value; }
        }

        [XmlIgnore]
        public string RemoteIpAddress
        {
            get { return ControlSocket != null ? ControlSocket.RemoteIpAddress : string.Empty; }
            set { if (ControlSocket != null) ControlSocket.RemoteIpAddress = value; }
        }

        [XmlIgnore]
        public int RemotePort
        {
            get { return ControlSocket != null ? ControlSocket.RemotePort : 0; }
            set { if (ControlSocket != null) ControlSocket.RemotePort = value; }
        }

        [XmlIgnore]
        public bool Loopback => ControlSocket != null ? ControlSocket.Loopback : false;

        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get { return ControlSocket != null ? ControlSocket.NetworkProtocol : NetworkProtocolType.unknown; }
            set { if (ControlSocket != null) ControlSocket.NetworkProtocol = value; }
        }

        [XmlIgnore]
        public int SocketTimeOut
        {
            get { return ControlSocket != null ? ControlSocket.SocketTimeOut : -1; }
            set { if (ControlSocket != null) ControlSocket.SocketTimeOut = value; }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get { return ControlSocket != null ? ControlSocket.SendBufferSize : -1; }
            set { if (ControlSocket != null) ControlSocket.SendBufferSize = value; }
        }

        [XmlIgnore]
        public EndPoint LocalEndPoint => ControlSocket?.LocalEndPoint;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ViasatTerminalNetworkDevice() : base()
        {
            const string methodName = nameof(ViasatTerminalNetworkDevice);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);
        }

        /// <summary>
        /// Opens the control socket to the given address and port, recording progress in
        /// ConnectionState so property listeners can follow the attempt.
        /// </summary>
        public void Connect(string ipAddress, int port)
        {
            const string methodName = nameof(Connect) + "(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            // Preconditions: a socket control must be attached and must not already be connected;
            // either failure throws before ConnectionState is touched.
            if (ControlSocket == null)
            {
                throw new NullReferenceException(className + "::" + methodName + ": ControlSocket == null");
            }
            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(className + "::" + methodName + ": ControlSocket.Connected == true");
            }

            // The null property name is raised once after switching to Connecting, rather than
            // naming a single changed property.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged((string)null);
            try
            {
                ControlSocket.Connect(ipAddress, port);
                // If Connect returns without the socket reporting Connected, the state stays
                // Connecting; only a thrown exception moves it to Cannot_Connect.
                if (ControlSocket.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception e)
            {
                // The state is set before rethrowing so anything observing ConnectionState sees
                // the failure even though the caller gets the exception.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        /// <summary>
        /// Loads the base settings, then forces the response timeout interval to the terminal's
        /// status interval.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string methodName = nameof(LoadOptionSettings);
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_LOWEST,
                                  className + "::" + methodName);

            try
            {
                base.LoadOptionSettings();

                // This assignment comes after the base call so it replaces whatever interval the
                // base settings set.
                ResponseTimeoutTimerInterval = VIASAT_STATUS_TIMER_INTERVAL;
            }
            catch (Exception e)
            {  
                // Exceptions are logged and not rethrown; if the base call throws, the timeout
                // interval keeps its previous value.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG_CRITICAL, className + "::" +
                                      methodName + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <summary>
        /// Converts the object to a string.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            const string methodName = nameof(ToString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            return base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString();
        }

        ///<summary>
        /// Determines whether the given discovery response is equal to this response.
        /// </summary>
        public bool Equals(IDiscoveryResponse value)
        {
            const string methodName = nameof(Equals) + "(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            throw new NotImplementedException(className + "::" + methodName);
        }

        /// <summary>
        /// Determines whether the given network device is equal to this network device.
        /// </summary>
        /// <param name="value">Compare network device value.</param>
        /// <returns>Whether the given network device is equal to this network device.</returns>
        public bool Equals(INetworkDevice value)
        {
            const string methodName = nameof(Equals) + "(INetworkDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            throw new NotImplementedException(className + "::" + methodName);
        }

        public override void WriteXml(XmlWriter writer)
        {
            const string methodName = nameof(WriteXml);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            base.WriteXml(writer);
        }

        ///////////////////////////////////////////////////////////////////////
        //		Protected and Private Methods
        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Initializes the properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            // Runs base initialization, then makes sure a usable socket control exists before
            // setting any socket-backed property.
            const string methodName = nameof(InitializeProperties);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            base.InitializeProperties();
            // A missing or disposed port is replaced with a new InterfaceSocketControl; an
            // existing, undisposed port of another type is kept, and the setters below then have
            // no effect.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketControl();
            }
            DeviceDescription = VIASAT_DEVICE_DESCRIPTION;

			// This and the protocol assignment only take effect because the socket control was
			// attached just above.
			RemotePort = DEFAULT_VIASAT_TERMINAL_CONTROL_PORT;

            NetworkProtocol = NetworkProtocolType.UDP;

            // Matches the XmlRoot element name so XML reading ends at this class's element.
            ReadXmlEndElementName = className;

            // Called last so the status timer interval is applied after all other initialization.
            LoadOptionSettings();
        }

        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            // Only traces, then passes the message to the base handler unchanged.
            const string methodName = nameof(OnDeviceMessageReceived);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            // Only traces, then passes the message to the base handler unchanged.
            const string methodName = nameof(OnDeviceMessageSent);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            base.OnDeviceMessageSent(message);
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string methodName = nameof(HandleInterfacePortPropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            // Null arguments and empty property names are dropped here and never reach the base
            // handler.
            if (e == null) return;

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
                // Each of the six socket properties handled below is re-raised under the same name
                // as this device's own property, so binding to this device sees the socket's
                // changes.
                case "RemoteEndPoint":
                    {
                        OnPropertyChanged(e.PropertyName);
                        break;
                    }
                case "RemoteIpAddress":
                    {
                        OnPropertyChanged("RemoteIpAddress");
                        break;
                    }
                case "RemotePort":
                    {
                        OnPropertyChanged("RemotePort");
                        break;
                    }
                case "NetworkProtocol":
                    {
                        OnPropertyChanged("NetworkProtocol");
                        break;
                    }
                case "SocketTimeOut":
                    {
                        OnPropertyChanged("SocketTimeOut");
                        break;
                    }
                case "SendBufferSize":
                    {
                        OnPropertyChanged("SendBufferSize");
                        break;
                    }
                // Any other property name, such as connection status from the port, is left to the
                // base class to handle.
                default:
                    {
                        base.HandleInterfacePortPropertyChanged(sender, e);
                        break;
                    }
            }
        }

        protected override bool Equals(InterfaceDevice deviceA, ICommunicationsDevice deviceB)
        {
            // Two devices are equal only if the base comparison passes, both are this exact type,
            // and their remote address and port match.
            const string methodName = nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            if (!base.Equals(deviceA, deviceB))
                return false;

            // The as-casts make a comparison with any other device type false, even when the base
            // comparison passed.
            var a = deviceA as ViasatTerminalNetworkDevice;
            var b = deviceB as ViasatTerminalNetworkDevice;

            if (a == null || b == null)
                return false;

            // The address comparison is an ordinal string compare; two devices with no socket
            // control compare as "" and 0 and therefore match.
            if (a.RemoteIpAddress != b.RemoteIpAddress)
                return false;

            if (a.RemotePort != b.RemotePort)
                return false;

            return true;
        }

        /// <summary>
        /// Reads the XML element data.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        protected override void ParseXml(XmlReader reader)
        {
            const string methodName = nameof(ParseXml);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            // No element is handled at this level; every element, whatever its name, falls through
            // to the base parser.
            var value = string.Empty;

            string elementName = reader.Name;
            switch (elementName)
            {
                default:
                    {
                        break;
                    }
            }

            base.ParseXml(reader);
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            const string methodName = nameof(ToHashtable);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            // Adds no entries of its own, so the socket endpoint settings are not written to the
            // hashtable.
            base.ToHashtable(hashtable);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string methodName = nameof(FromHashtable);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            string key = (string)entry.Key;
            // No key is handled here; every entry is passed to the base class after the switch.
            switch (key)
            {
                default:
                    {
                        break;
                    }
            }

            base.FromHashtable(entry);
        }
    }
}
