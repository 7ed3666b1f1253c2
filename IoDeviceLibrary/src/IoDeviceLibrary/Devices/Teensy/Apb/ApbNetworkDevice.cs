namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Serialization;

    using CommonLibrary;
    using CommonLibrary.Devices;
    using CommonLibrary.Protocol;
    using CommonLibrary.Protocol.JSON;
    using CommonLibrary.IO;
    using CommonLibrary.BaseTypes;

    /// <summary>
    /// Summary description for <see cref="ApbNetworkDevice"/>
    /// </summary>
    [ComVisible(false)]
    [XmlRoot("ApbNetworkDevice")]
    public class ApbNetworkDevice : ApbDevice, IApbNetworkDevice
    {
        #region fields

        /// <summary>
        /// The class name.
        /// </summary>
        public const string className = "ApbNetworkDevice";

        /// <summary>
        /// The default network protocol used by this device.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

        /// <summary>
        /// The default teensy remote port
        /// </summary>
        public const int DEFAULT_APB_CONTROL_PORT = 5000;

        /// <summary>
        /// The default device socket timeout value, in milliseconds
        /// </summary>
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;

        /// <summary>
        /// The default device socket send buffer size, in bytes
        /// </summary>
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        #endregion

        #region xml creators
        /// <summary>
        /// This one name is shared by the XML element, the written tag, the parser switch and the
        /// hashtable key, so changing it changes all four formats at once.
        /// </summary>
        private const string XML_MacAddress = "MacAddress";
        #endregion

        #region properties
        /// <summary>
        /// Gets the <see cref="IInterfaceSocketControl"/> interface.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSocketControl SocketPort => InterfacePort as IInterfaceSocketControl;

        /// <summary>
        /// Gets or sets the Mac address.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        /// <summary>
        /// Gets the remote IP and Port.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                // Every socket-backed property falls back to a neutral value when the interface
                // port is not a socket control, and setters are silently dropped in that case.
                if (this.SocketPort == null) { return null; }
                return this.SocketPort.RemoteEndPoint;
            }

            set
            {
                if (this.SocketPort == null) { return; }
                this.SocketPort.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// Gets the remote IP address.
        /// </summary>
        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                if (this.SocketPort == null) { return string.Empty; }
                return this.SocketPort.RemoteIpAddress;
            }

            set
            {
                if (this.SocketPort == null) { return; }
                this.SocketPort.RemoteIpAddress = value;
            }
        }

        /// <summary>
        /// Gets the remote port.
        /// </summary>
        [XmlIgnore]
        public int RemotePort
        {
            get
            {
                // Zero is returned when there is no socket port, which callers cannot tell apart
                // from a real port value of zero.
                if (this.SocketPort == null) { return 0; }
                return this.SocketPort.RemotePort;
            }

            set
            {
                if (this.SocketPort == null) { return; }
                this.SocketPort.RemotePort = value;
            }
        }

        /// <summary>
        /// Gets <value>true</value> if using a loopback address or local host.
        /// </summary>
        [XmlIgnore]
        protected bool Loopback
        {
            get
            {
                if (this.SocketPort == null) { return false; }
                return this.SocketPort.Loopback;
            }
        }

        /// <summary>
        /// Gets the network protocol type.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                if (this.SocketPort == null) { return NetworkProtocolType.unknown; }
                return this.SocketPort.NetworkProtocol;
            }

            set
            {
                if (this.SocketPort == null) { return; }
                this.SocketPort.NetworkProtocol = value;
            }
        }

        /// <summary>
        /// Gets or sets the socket timeout value, in milliseconds.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                // Minus one marks "no socket port"; a real timeout read from the port is passed
                // through unchanged.
                if (this.SocketPort == null) { return -1; }
                return this.SocketPort.SocketTimeOut;
            }
            set
            {
                if (this.SocketPort == null) { return; }
                this.SocketPort.SocketTimeOut = value;
            }
        }

        /// <summary>
        /// Gets or sets the socket send buffer size, in bytes.
        /// </summary>
        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if (this.SocketPort == null) { return -1; }
                return this.SocketPort.SendBufferSize;
            }
            set
            {
                if (this.SocketPort == null) { return; }
                this.SocketPort.SendBufferSize = value;
            }
        }

        /// <summary>
        /// Gets the host local endpoint.
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                if (this.SocketPort == null) { return null; }
                return this.SocketPort.LocalEndPoint;
            }
        }

	    /// <summary>
	    /// Gets local web page port.
	    /// </summary>
	    public int WebPagePort
	    {
		    // This property always reads zero and ignores any value written to it.
		    get => 0;
		    set{}
	    }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApbNetworkDevice"/> class.
        /// </summary>
        /// <param name="apbIndex">The apb index number.</param>
        public ApbNetworkDevice(int apbIndex) : base(apbIndex)
        {
            const string mn              = "::ApbNetworkDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
        }
        #endregion

        #region methods

        /// <summary>
        /// Open a network connection and connect to the remote device.
        /// </summary>
        /// <param name="ipAddress">The remote ip address.</param>
        /// <param name="port">The remote socket port.</param>
        public virtual void Connect(string ipAddress, int port)
        {
            const string mn              = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // The socket port is checked first, so a wrong interface port type surfaces as this
            // exception before any state change.
            if (this.SocketPort == null)
            {
                throw new NullReferenceException(className + mn + ": SocketPort == null");
            }

            // Connecting twice is refused instead of reusing or reopening the existing link.
            if (this.SocketPort.Connected)
            {
                throw new InvalidOperationException(className + mn + ": SocketPort.Connected == true");
            }

            // The state is published as Connecting with a null property name, so listeners refresh
            // every property before the blocking connect call.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged(null);
            try
            {
                this.SocketPort.Connect(ipAddress, port);
                // If the connect call returns without error but the port still reports not
                // connected, the state stays at Connecting.
                if (this.SocketPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch
            {
                // The state is marked as failed before the exception is rethrown, and the bare
                // throw keeps the original stack trace.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw;
            }
        }

        /// <summary>
        /// Load the device option settings from persistent storage.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string mn              = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventMessageType.Init, className + mn);
            try
            {
                // The base settings load first, then the protocol is forced to the default, so any
                // protocol the base might set is overwritten.
                base.LoadOptionSettings();

                NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;
            }
            catch (Exception ex)
            {
                // Load errors are only traced, so a failed load leaves whatever values were set
                // before it.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)EventMessageType.Default, className + mn + ": Error loading option settings: " + ex);
            }
        }

        /// <summary>
        /// Convert object to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            const string mn              = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // Without a socket port this still produces a string, with an empty address and port
            // zero.
            return DeviceDescription + "," + RemoteIpAddress + "," + RemotePort.ToString();
        }

        /// <summary>
        /// The device information as a string array.
        /// </summary>
        /// <returns>[0] = DeviceName
        /// [1] = RemoteIp
        /// [2] = RemotePort
        /// [3] = LocalIp
        /// [4] = MacAddress
        /// [5] = Description
        /// </returns>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray()
        {
            const string mn              = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // Slot three, the local address, is always empty so the array keeps six entries in the
            // documented order.
            return new[] { DeviceName, RemoteIpAddress, RemotePort.ToString(), string.Empty, MacAddress, DeviceDescription };
        }

        /// <summary>
        /// Initialize device properties.
        /// </summary>
        /// <param name="propertiesList">The properties list.</param>
        /// <param name="startIndex">The start index.</param>
        /// <returns>The number of items processed.</returns>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            const string mn              = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // Six entries are consumed from startIndex, and an out-of-range list throws part way
            // through, leaving the fields already assigned.
            int index = startIndex;

            DeviceName = propertiesList[index++];
            RemoteIpAddress = propertiesList[index++];

            // A port entry that does not parse leaves RemotePort unchanged but still advances the
            // index.
            if (Int32.TryParse(propertiesList[index++], out Int32 temp))
            {
                RemotePort = temp;
            }

            // The local port entry is not used.
            index++;

            // The skipped slot above keeps the layout aligned with ToStringArray, where the fourth
            // entry is the local address.
            MacAddress = propertiesList[index++];
            DeviceDescription = propertiesList[index++];

            //// note: do not update xml during initialize properties.

            return (index - startIndex);
        }
        /// <summary>
        /// Does the supplied device match the discovery response ?
        /// </summary>
        /// <param name="value">The device to compare against the device response.</param>
        /// <returns><c>true</c> if the device matches otherwise false.</returns>
        public bool Equals(IDiscoveryResponse value)
        {
            const string mn              = "::Equals(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // Both Equals overloads for discovery and network devices always throw, so callers
            // must not rely on them.
            throw new NotImplementedException(className + mn);
        }

        /// <summary>
        /// Do the two devices match ?
        /// </summary>
        /// <param name="value">The device to compare against.</param>
        /// <returns><c>true</c> if the devices match otherwise false.</returns>
        public bool Equals(INetworkDevice value)
        {
            const string mn              = "::Equals(INetworkDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            throw new NotImplementedException(className + mn);
        }

        /// <summary>
        /// Write the header to the xml document writer.
        /// </summary>
        /// <param name="writer">The Xml writer.</param>
        public override void WriteXml(XmlWriter writer)
        {
            const string mn              = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // The base elements are written before MacAddress, and ParseXml reads the element by
            // name, so the order only matters to readers that expect this layout.
            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
        }

        /// <summary>
        /// Initialize this device.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string mn              = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            base.InitializeProperties();
            // A new socket control is created only if there is none or the old one was disposed,
            // so a live port is reused.
            if (this.InterfacePort == null || this.InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketControl();
            }
            InterfacePortType = InterfacePortTypes.socket_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            DeviceName = DEFAULT_DEVICE_NAME;
            // Defaults are written through the socket port, so they take effect only after the
            // port has been assigned above.
            NetworkProtocol = NetworkProtocolType.TCP;
            RemotePort = DEFAULT_APB_CONTROL_PORT;
            MacAddress = string.Empty;
            // The XML reader stops at the end element named after this class, so it must match the
            // XmlRoot name.
            ReadXmlEndElementName = className;
            // Stored option settings are loaded last so they override the defaults set above.
            LoadOptionSettings();
        }

        /// <summary>
        /// Handle device message received events.
        /// </summary>
        /// <param name="message">The message received.</param>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            const string mn              = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            base.OnDeviceMessageReceived(message);
        }

        /// <summary>
        /// Handle device message sent events.
        /// </summary>
        /// <param name="message">The message sent.</param>
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            const string mn              = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Handle interface port property change events.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string mn              = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // Only socket property names are re-raised under the same name; everything else is
            // left to the base handler.
            if (e == null) { return; }
            if (String.IsNullOrEmpty(e.PropertyName)) { return; }

            switch (e.PropertyName)
            {

                case nameof(SocketPort.RemoteEndPoint):
                    OnPropertyChanged(nameof(SocketPort.RemoteEndPoint));
                    break;

                case nameof(SocketPort.RemoteIpAddress):
                    OnPropertyChanged(nameof(SocketPort.RemoteIpAddress));
                    break;

                case nameof(SocketPort.RemotePort):
                    OnPropertyChanged(nameof(SocketPort.RemotePort));
                    break;

                case nameof(SocketPort.NetworkProtocol):
                    OnPropertyChanged(nameof(SocketPort.NetworkProtocol));
                    break;

                case nameof(SocketPort.SocketTimeOut):
                    OnPropertyChanged(nameof(SocketPort.SocketTimeOut));
                    break;

                case nameof(SocketPort.SendBufferSize):
                    OnPropertyChanged(nameof(SocketPort.SendBufferSize));
                    break;

                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Do the two devices match ?
        /// </summary>
        /// <param name="a">The first device.</param>
        /// <param name="b">The second device.</param>
        /// <returns><c>true</c> if the devices match otherwise false.</returns>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const string mn              = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // The base comparison runs first, then both sides must be network devices, and only
            // address and port are compared beyond that.
            if (!base.Equals(a, b)) { return false; } // Base members don't match

            var device1 = a as ApbNetworkDevice;
            var device2 = b as ApbNetworkDevice;
            // ReSharper disable once PossibleNullReferenceException
            if (device1 == null || device2 == null) { return false; } // Not the same object type

            // The address is compared as an exact string, so differently written forms of the same
            // address count as different.
            if (device1.RemoteIpAddress != device2.RemoteIpAddress) { return false; } // Different ip address

            if (device1.RemotePort != device2.RemotePort) { return false; } // Different port

            return true;
        }

        /// <summary>
        /// Parse the xml tags for this object instance.
        /// </summary>
        /// <param name="reader">The Xml reader.</param>
        protected override void ParseXml(XmlReader reader)
        {
            const string mn              = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);

            // Only the MacAddress element is handled here; every other element name goes to the
            // base parser.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    // Element text is stored as read, with no format check on the address.
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventMessageType.AllMessageType, className + mn + ": " + reader.Name + ": " + MacAddress);
            break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        /// <summary>
        /// Convert to <see cref="Hashtable"/>
        /// </summary>
        /// <param name="hashtable"></param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string mn              = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            base.ToHashtable(hashtable);
            // Hashtable.Add throws if the base has already added a MacAddress key.
            hashtable.Add(XML_MacAddress, MacAddress);
        }

        /// <summary>
        /// Convert from <see cref="Hashtable"/>
        /// </summary>
        /// <param name="entry"></param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string mn              = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
            // The key must be a string; any other key type throws an invalid cast before the
            // switch.
            var key = (string)entry.Key;
            switch (key)
            {
                case XML_MacAddress:
                    // A value that is not a string throws an invalid cast; a null value sets
                    // MacAddress to null.
                    MacAddress = (string)entry.Value;
                break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion
    }
}
