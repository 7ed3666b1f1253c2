/*
 * Adds network transport to the base I/O device: every socket setting (remote endpoint, address,
 * port, protocol, timeout, send buffer size) is read from and written to InterfacePort when that
 * port implements IInterfaceSocketControl. Otherwise reads return fixed placeholder values and
 * writes are dropped. InitializeProperties creates a socket control port when needed, assigns
 * built-in defaults and then calls LoadOptionSettings, so values from the settings store replace
 * those defaults. StartupQuery queues version and I/O list commands. Each status timer tick either
 * defers to the base poll for TCP or queues one read command per input, output, relay and sensor.
 * MacAddress and WebPagePort are the fields this class adds to XML and hashtable persistence, and
 * each is handled before falling back to the base class.
 */
#region using

using System;

using System.Net;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

using System.ComponentModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Timers;

using System.Xml;
using System.Xml.Serialization;

using System.Collections;

#endregion

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// The XML root name is the same text as className, which InitializeProperties also assigns to
    /// ReadXmlEndElementName; keep the two equal if either changes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot("BarionetIoNetworkDevice")]
    public sealed class BarionetIoNetworkDevice : BarionetIoDevice
                                                  , IBarionetIoNetworkDevice
    {
        #region Public Constants

        /// <summary>
        /// Prefixes every trace message from this class, giving text of the form
        /// "BarionetIoNetworkDevice::Connect(String, int)".
        /// </summary>
        public const string className = nameof(BarionetIoNetworkDevice);

        /// <see cref="CommonLibrary.IO.NetworkProtocolType.TCP"/>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

        /// <summary>
        /// There is no firm default setting for this number from Barix.  It is simply
        ///   a value that has been used by the control portion of Barix units on a trial
        ///   and error basis over the years.  The larger majority of tests have had
        ///   Barix units operating with this port setting.
        /// </summary>
        public const int BARIX_DEFAULT_UDP_CONTROL_PORT = 12301;

        /// <summary>
        /// There is no firm default setting for this number from Barix.  It is simply
        ///   a value that has been used by the control portion of Barix units on a trial
        ///   and error basis over the years.  The larger majority of tests have had
        ///   Barix units operating with this port setting.
        /// </summary>
        public const int BARIX_DEFAULT_TCP_CONTROL_PORT = 12302;

        /// <summary>
        /// This value is the factory default for the Barix units.  The value can be changed
        ///   on the individual unit.
        /// </summary>
        public const int BARIX_DEFAULT_WEB_APP_PORT = 80;

        /// <summary>
        /// This page is used to set all the basic configuration settings on the Barix units.
        /// </summary>
        public const string BARIX_DEFAULT_WEB_CONFIGURATION_PAGE = @"/uifbasic.html";

        /// <summary>
        /// The DEFAULT_SOCKET_TIMEOUT should be at least 16,000 ms, but the Equipment Pages
        ///   always needs it should be between 2,000 and 4,000 ms.  Setting it to 3,000 is a
        ///   better value for polling the units and should work without too much added time
        ///   delay before reacting to user inputs.  The units may not respond as expected
        ///   with a settling time less than 3,000 ms.  If you are communicating directly with 
        ///   the unit(s), a lower value may be desirable as long as you include other queries
        ///   or code that ensures that you have the most current data.
        /// </summary>
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;

        /// <see cref="Socket.SendBufferSize"/>
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        #endregion

        #region Private Constants

        /// <summary>
        /// These names serve as the XML element names and also as the hashtable keys, so renaming
        /// one changes both formats at once; stored data under an old name would fall through to
        /// the base class parsers.
        /// </summary>
        private const string XML_MacAddress = "MacAddress";
        private const string XML_WebPagePort = "WebPagePort";

        #endregion

        #region IEquatable

        public bool Equals(IDiscoveryResponse value)
        {
            var methodName = "::Equals(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            throw new NotImplementedException(className + methodName);
        }

        public bool Equals(INetworkDevice value)
        {
            var methodName = "::Equals(INetworkDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            throw new NotImplementedException(className + methodName);
        }

        #endregion
        
        #region IEthernetIoDevice Properties

        /// <summary>
        /// Stored only for persistence and display; no socket call uses it. InitializeProperties
        /// resets it to an empty string.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        /// <summary>
        /// Separate from RemotePort, which is the control port. It is first set to 80 in
        /// InitializeProperties and then replaced by the settings store value in
        /// LoadOptionSettings.
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        /// <summary>
        /// Re-evaluated on every access, so it always reflects the current InterfacePort. The
        /// result is null both when the port is null and when the port is some other type that does
        /// not implement IInterfaceSocketControl; every property below checks for that case.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSocketControl ControlSocket
        {
            get
            {
                var networkInterface = InterfacePort as IInterfaceSocketControl;
                if (networkInterface != null)
                    return (networkInterface);
                else
                    return null;
            }
        }

        /// <summary>
        /// Without a socket control the getter yields null and the setter silently discards the
        /// value.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                if (ControlSocket == null)
                    return null;
                else
                    return (ControlSocket.RemoteEndPoint);
            }
            set
            {
                if (ControlSocket == null)
                    return;
                else
                    ControlSocket.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no socket control. As a result, two socket-less
        /// devices show an empty address in ToString and compare equal on this field in Equals.
        /// </summary>
        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                if (ControlSocket == null)
                    return (string.Empty);
                else
                    return (ControlSocket.RemoteIpAddress);
            }
            set
            {
                if (ControlSocket == null)
                    return;
                else
                    ControlSocket.RemoteIpAddress = value;
            }
        }

        /// <summary>
        /// 0 is the placeholder when no socket control exists; setting the port in that state has
        /// no effect.
        /// </summary>
        [XmlIgnore]
        public int RemotePort
        {
            get
            {
                if (ControlSocket == null)
                    return (0);
                else
                    return (ControlSocket.RemotePort);
            }
            set
            {
                if (ControlSocket == null)
                    return;
                else
                    ControlSocket.RemotePort = value;
            }
        }

        /// <summary>
        /// Read-only here; false when no socket control exists.
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                if (ControlSocket == null)
                    return (false);
                else
                    return (ControlSocket.Loopback);
            }
        }

        /// <summary>
        /// Reports unknown without a socket control. HandleStatusTimerElapsed treats unknown like
        /// every other non-TCP value and falls into per-point polling.
        /// </summary>
        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get
            {
                if (ControlSocket == null)
                    return NetworkProtocolType.unknown;
                else
                    return (ControlSocket.NetworkProtocol);
            }
            set
            {
                if (ControlSocket == null)
                    return;
                else
                    ControlSocket.NetworkProtocol = value;
            }
        }

        /// <summary>
        /// -1 separates "no socket control" from any real timeout value; writes made in that state
        /// are lost.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                if (ControlSocket == null)
                    return (-1);
                else
                    return (ControlSocket.SocketTimeOut);
            }
            set
            {
                if (ControlSocket == null)
                    return;
                else
                    ControlSocket.SocketTimeOut = value;
            }
        }

        /// <see cref="Socket.SendBufferSize"/>
        [XmlIgnore]
        public int SendBufferSize
        {
            // Same -1 placeholder and dropped writes as SocketTimeOut when no socket control
            // exists.
            get
            {
                if (ControlSocket == null)
                    return (-1);
                else
                    return (ControlSocket.SendBufferSize);
            }
            set
            {
                if (ControlSocket == null)
                    return;
                else
                    ControlSocket.SendBufferSize = value;
            }
        }

        /// <summary>
        /// Read-only; null when no socket control exists.
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                if (ControlSocket == null)
                    return null;
                else
                    return (ControlSocket.LocalEndPoint);
            }
        }

        #endregion

        #region Public Members

        #region ICommunicationsDevice 

        /// <summary>
        /// Adds only a trace message; the device defaults are assigned in InitializeProperties.
        /// </summary>
        public BarionetIoNetworkDevice()
            : base()
        {
            var methodName = @"::" + nameof(BarionetIoNetworkDevice);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            return;
        }

        /// <remarks>
        /// Do Not use m_InterfacePort in this Method.  A race condition exists if you do.
        /// Use the InterfacePort property!
        /// </remarks>
        public void Connect(string ipAddress, int port)
        {
            // The address and port go straight to the socket; this method does not copy them into
            // RemoteIpAddress or RemotePort.
            var methodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            // Thrown explicitly when InterfacePort is missing or is not a socket control port,
            // before any state change is published.
            if (ControlSocket == null)
                throw new NullReferenceException(className + methodName +
                    ": ControlSocket == null");

            if (ControlSocket.Connected)
                throw new InvalidOperationException(className + methodName +
                    ": ControlSocket.Connected == true");

            // The state is set and announced before the connect call, so listeners see the
            // transition even while the connect call blocks.
            ConnectionState = ConnectionStateType.Connecting;

            OnPropertyChanged();

            try
            {
                ControlSocket.Connect(ipAddress, port);

                // Only a socket that reports itself connected moves the state to Connected; if the
                // call returns without a connection, the Connecting state stays in place.
                if (ControlSocket.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // The state is set before the rethrow, so observers see the failure even if the
                // caller catches and ignores the exception.
                ConnectionState = ConnectionStateType.Cannot_Connect;

                throw ex;
            }

            return;
        }

        /// <summary>
        /// Runs the base settings first and then applies this device's values. Each setter is
        /// applied in order, so if one throws, the earlier ones keep their new values and the later
        /// ones keep their defaults.
        /// </summary>
        public override void LoadOptionSettings()
        {
            var methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, SourcelID.SettingsFile, className + methodName);

            try
            {
                base.LoadOptionSettings();

                // Specific LoadOptionSettings() for BarionetIoNetworkDevice Settings.
                RemotePort = DataManager.Instance.SettingDefaultBarionetControlPort;
                // These setters forward to the socket control and are dropped without it. For that
                // reason InitializeProperties creates the port before calling this method.
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeOut;
                WebPagePort = DataManager.Instance.SettingDefaultModbusIoDeviceWebPagePort;

                var networkProtocolString = DataManager.Instance.SettingDefaultModbusIoDeviceNetworkProtocol;
                // The parse ignores case, so a stored "tcp" still becomes TCP. When parsing fails,
                // TryParse sets buffer to the enum's zero value and a warning is traced.
                NetworkProtocolType buffer = NetworkProtocolType.unknown;
                bool results = Enum.TryParse<NetworkProtocolType>(networkProtocolString, true, out buffer);
                if (results == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, SourcelID.Warnings, className + methodName +
                        ": unknown network protocol.");
                }

                // RTP is not accepted for the control link. A setting of "rtp" parses successfully
                // but still ends as TCP, just as an unknown value does.
                if (buffer == NetworkProtocolType.unknown || buffer == NetworkProtocolType.RTP)
                {
                    buffer = NetworkProtocolType.TCP;
                }

                NetworkProtocol = buffer;
            }
            catch (Exception ex)
            {
                // The exception is traced and swallowed, so InitializeProperties continues with
                // whatever values were already applied.
                Debugging.TRACE_EVENT(TraceEventType.Error, SourcelID.Errors,
                    className + methodName + ": Error loading option settings: " + ex.ToString());
            }

            return;
        }

        /// <summary>
        /// Appends comma-separated address, port and MAC to the base text. For a socket-less device
        /// with no MAC, the base text is followed by ",,0,".
        /// </summary>
        public override string ToString()
        {
            var methodName = @"::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            return (
                      base.ToString()
                    + "," + RemoteIpAddress
                    + "," + RemotePort.ToString()
                    + "," + MacAddress
                );
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any calling code fails to compile. The seven
        /// slots follow the order read back by the legacy InitializeProperties overload.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override string[] ToStringArray()
        {
            var methodName = @"::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            string[] deviceArray = new string[7];
            deviceArray[0] = DeviceName;
            deviceArray[1] = RemoteIpAddress;
            deviceArray[2] = RemotePort.ToString();
            // An empty placeholder keeps the layout at seven slots. The reader consumes this slot
            // but ignores it.
            deviceArray[3] = string.Empty;
            deviceArray[4] = MacAddress;
            deviceArray[5] = DeviceDescription;
            deviceArray[6] = WebPagePort.ToString();

            return (deviceArray);
        }

        /// <summary>
        /// Reads exactly seven entries starting at startIndex, in the ToStringArray order. A
        /// numeric entry that fails to parse leaves the current value unchanged. If the collection
        /// has fewer entries than needed, the StringCollection indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            var iList = startIndex;

            DeviceName = propertiesList[iList++];
            RemoteIpAddress = propertiesList[iList++];

            int parsed;
            bool results = int.TryParse(propertiesList[iList++], out parsed);
            if (results)
            {
                RemotePort = parsed;
            }
            // The fourth entry is parsed and discarded only so that the following entries stay
            // aligned with the slot layout.
            results = int.TryParse(propertiesList[iList++], out parsed);
            if (results)
            {
                var notUsed = parsed;
            }
            MacAddress = propertiesList[iList++];
            DeviceDescription = propertiesList[iList++];
            results = int.TryParse(propertiesList[iList++], out parsed);
            if (results)
            {
                WebPagePort = parsed;
            }

            // Returns how many entries were consumed. For example, a startIndex of 3 ends with
            // iList at 10, so the method returns 7.
            return (iList - startIndex);
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// The base elements are written first, then the two elements this class adds. ParseXml
        /// dispatches on element name, so it reads these two wherever they appear.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            var methodName = @"::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);
            
            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        #endregion

        #endregion

        #region Protected Members

        /// <summary>
        /// Order matters here: base defaults first, then a usable socket port, then this class's
        /// defaults, and last the settings store. The socket setters below only take effect once
        /// the port exists.
        /// </summary>
        protected override void InitializeProperties()
        {
            var methodName = @"::" + nameof(InitializeProperties);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            base.InitializeProperties();

            if (InterfacePort == null || InterfacePort.Disposed)
            {
                // A null or disposed port is replaced. ControlSocket casts this new port, and if
                // that cast failed, every socket default below would be silently dropped.
                InterfacePort = new InterfaceSocketControl();
            }

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            // The TCP control port is paired with the TCP protocol. LoadOptionSettings may then
            // replace both values from the settings store.
            RemotePort = BARIX_DEFAULT_TCP_CONTROL_PORT;
            NetworkProtocol = NetworkProtocolType.TCP;
            WebPagePort = BARIX_DEFAULT_WEB_APP_PORT;
            MacAddress = string.Empty;

            ReadXmlEndElementName = className;

            // This needs to be called after all of the defaults are set, otherwise
            //   the defaults from teh settings file are overwritten!
            LoadOptionSettings();

            return;
        }

        /// <summary>
        /// The version and I/O list commands are queued after the base class's startup commands, in
        /// that order.
        /// </summary>
        protected override void StartupQuery()
        {
            var methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            base.StartupQuery();

            IoDeviceLibrary.Protocol.Barix.Commands.Version deviceVersion;
            deviceVersion = new IoDeviceLibrary.Protocol.Barix.Commands.Version();
            AddCommandToTransmitQueue(deviceVersion);

            IoDeviceLibrary.Protocol.Barix.Commands.Iolist ioSettings;
            ioSettings = new IoDeviceLibrary.Protocol.Barix.Commands.Iolist();
            AddCommandToTransmitQueue(ioSettings);

            return;
        }

        /// <summary>
        /// For TCP the base poll runs. For any other protocol, each tick queues one command per
        /// point using 1-based numbers. For example, with AnalogInputCount 2 and RelayCount 1 and
        /// the other counts at 0, it queues GetAnalogInput(1), GetAnalogInput(2) and GetRelay(1). A
        /// count of 0 skips its loop.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            var methodName = @"::" + nameof(HandleStatusTimerElapsed);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            if (NetworkProtocol == NetworkProtocolType.TCP)
            {
                base.HandleStatusTimerElapsed(e);
            }
            else
            {
                for (int index = 0; index < AnalogInputCount; index++)
                {
                    AddCommandToTransmitQueue(new IoDeviceLibrary.Protocol.Barix.Commands.GetAnalogInput(index + 1));
                }

                for (int index = 0; index < DigitalInputCount; index++)
                {
                    AddCommandToTransmitQueue(new IoDeviceLibrary.Protocol.Barix.Commands.GetDigitalInputValue(index + 1));
                }

                for (int index = 0; index < DigitalOutputCount; index++)
                {
                    AddCommandToTransmitQueue(new IoDeviceLibrary.Protocol.Barix.Commands.GetDigitalOutput(index + 1));
                }

                for (int index = 0; index < RelayCount; index++)
                {
                    AddCommandToTransmitQueue(new IoDeviceLibrary.Protocol.Barix.Commands.GetRelay(index + 1));
                }

                for (int index = 0; index < TemperatureSensorCount; index++)
                {
                    AddCommandToTransmitQueue(new IoDeviceLibrary.Protocol.Barix.Commands.GetTemperatureSensorValue(index + 1));
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// A null event or empty property name is ignored. The six socket property names are raised
        /// again under the same names on this device, so bindings to the device see socket changes.
        /// All other names, including Loopback and LocalEndPoint, go to the base handler.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var methodName = @"::HandleInterfacePortPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            if (e == null)
                return;

            if (string.IsNullOrEmpty(e.PropertyName))
                return;

            switch (e.PropertyName)
            {
                case (nameof(CommonLibrary.Devices.INetworkDevice.RemoteEndPoint)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.INetworkDevice.RemoteEndPoint));
                    break;
                case (nameof(CommonLibrary.Devices.INetworkSocketDevice.RemoteIpAddress)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.INetworkSocketDevice.RemoteIpAddress));
                    break;
                case (nameof(CommonLibrary.Devices.INetworkSocketDevice.RemotePort)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.INetworkSocketDevice.RemotePort));
                    break;
                case (nameof(CommonLibrary.Devices.INetworkSocketDevice.NetworkProtocol)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.INetworkSocketDevice.NetworkProtocol));
                    break;
                case (nameof(CommonLibrary.Devices.INetworkSocketDevice.SocketTimeOut)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.INetworkSocketDevice.SocketTimeOut));
                    break;
                case (nameof(CommonLibrary.Devices.INetworkSocketDevice.SendBufferSize)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.INetworkSocketDevice.SendBufferSize));
                    break;
                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }

            return;
        }

        /// <summary>
        /// Adds only a trace message; message handling stays in the base class, as it does for the
        /// sent-message override below.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            var methodName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            var methodName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            base.OnDeviceMessageSent(message);
        }

        #endregion

        #region Except for External References
        #region ICommunicationsDevice 

        /// <summary>
        /// The base comparison must pass first, and then both objects must be of this class. Only
        /// the remote address and port are compared beyond the base, so MacAddress and WebPagePort
        /// do not affect equality.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            var baseEquals = base.Equals(a, b);
            if (baseEquals == false)
            {
                return (false);
            }

            var device1 = a as BarionetIoNetworkDevice;
            var device2 = b as BarionetIoNetworkDevice;

            if (device1 == null || device2 == null)
            {
                return (false);
            }

            if (device1.RemoteIpAddress != device2.RemoteIpAddress)
            {
                return (false);
            }
            if (device1.RemotePort != device2.RemotePort)
            {
                return (false);
            }

            return (true);
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Called once per element, dispatching on element name. WebPagePort uses int.Parse, so
        /// non-numeric text throws FormatException, whereas the legacy string loader skips a bad
        /// number. declaredType keeps the raw text for the trace.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            var methodName = @"::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            string declaredType = string.Empty;

            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, SourcelID.DeviceErrors, className + methodName +
                        ": " + reader.Name + ": " + MacAddress);
                    break;
                case XML_WebPagePort:
                    declaredType = GetXmlText(reader);
                    WebPagePort = int.Parse(declaredType);
                    Debugging.TRACE_EVENT(TraceEventType.Information, SourcelID.DeviceErrors, className + methodName +
                        ": " + reader.Name + ": " + declaredType);
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }

            return;
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException on a duplicate key, so the base class must not
        /// already add either of these keys. WebPagePort is stored as a boxed int.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            var methodName = @"::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            base.ToHashtable(hashtable);
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        /// <summary>
        /// Called once per entry. A key that is not a string makes the cast throw
        /// InvalidCastException, and unrecognized keys go to the base class.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            var methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            string fieldName = (string)entry.Key;

            switch (fieldName)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;
                case XML_WebPagePort:
                    // The value must be a boxed double, which is then truncated to an int; for
                    // example, 8080.0 becomes 8080. Unboxing a boxed int here throws
                    // InvalidCastException.
                    WebPagePort = (int)(Double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }

            return;
        }
        #endregion
        #endregion
    }
}
