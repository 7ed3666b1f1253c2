using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace NmeaLibrary.Devices
{
    /// <summary>
    /// Class for a radar device that you use with NetworkSockets.
    /// \includedoc "Contents.cd"
    /// </summary>
    [XmlRoot("NmeaRadarNetworkDevice")]
    [ComVisible(false)]
    public sealed class NmeaRadarNetworkDevice : NmeaRadarDevice, INmeaRadarNetworkDevice
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public NmeaRadarNetworkDevice()
        {
            const string THIS_METHOD = "::NmeaRadarNetworkDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

        } // NmeaRadarNetworkDevice


        #endregion // Constructors


        #region Constants

        /// <summary>
        /// The name of the class, for propogating custom <c>Exception</c> messages.
        /// </summary>
        new public const String className = "NmeaRadarNetworkDevice";


        /// <summary>
        /// The default port to use for the Control service.
        /// </summary>
        public const Int32 DEFAULT_RADAR_CONTROL_PORT = 1100;


        /// <summary>
        /// The default port to use for the Web Application service.
        /// </summary>
        public const Int32 DEFAULT_RADAR_WEB_APP_PORT = 0;


        /// <summary>
        /// The default IP address to use.
        /// </summary>
        public const string DEFAULT_RADAR_REMOTE_IP_ADDRESS = "127.0.0.1";


        /// <summary>
        /// The default network protocol to use.
        /// </summary>
        public const NetworkProtocolType DEFAULT_RADAR_NETWORK_PROTOCOL = NetworkProtocolType.UDP;


        /// <summary>
        /// The default socket timeout to use.
        /// </summary>
        public const Int32 DEFAULT_SOCKET_TIMEOUT = 3000; /// 3 seconds.


        /// <summary>
        /// The default buffer size. 
        /// </summary>
        public const Int32 DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024 * 1; /// 1KB.


        #endregion // Constants


        #region Constants - XML Element Tags

        /// <summary>
        /// \internal
        /// <para>Do not document constant.</para>
        /// </summary>
        private const string XML_MacAddress = "MacAddress";

        
        /// <summary>
        /// \internal
        /// <para>Do not document constant.</para>
        /// </summary>
        private const string XML_WebPagePort = "WebPagePort";


        #endregion // Constants - XML Element Tags


        #region Fields

        #endregion // Fields


        #region Properties

        /// <summary>
        /// Returns the ControlSocket object class as a InterfaceSocketControl object class.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSocketControl ControlSocket
        {
            get
            {
                // Null when InterfacePort is missing or is not a socket control, so every
                // socket-backed property below checks for null first and falls back to a default
                // value.
                return InterfacePort as IInterfaceSocketControl;

            } // get
        } // Property: ControlSocket


        /// <summary>
        /// Sets and gets the raw <c>MacAddress</c>.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }


        /// <summary>
        /// Gets or sets the port number to use for the Web Application (not used).
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }


        /// <summary>
        /// Gets and sets the <c>RemoteEndPoint</c>.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                // With no socket, reads give a neutral value and writes are silently dropped, so
                // setting a value before InterfacePort exists has no effect.
                if (ControlSocket == null)
                {
                    return null;
                }

                return ControlSocket.RemoteEndPoint;
            } // get


            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                // Loopback is worked out from the new address and the current protocol before the
                // endpoint is stored. A null endpoint clears Loopback.
                updateLoopback(value?.Address, NetworkProtocol);

                ControlSocket.RemoteEndPoint = value;

            } // set

        } // RemoteEndPoint


        /// <summary>
        /// Gets and sets the <c>RemoteIpAddress</c>.
        /// </summary>
        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                if (ControlSocket == null)
                {
                    return String.Empty;
                }

                return ControlSocket.RemoteIpAddress;
            } // get


            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                // IPAddress.Parse throws on null or malformed text before the socket is touched,
                // so a bad address leaves both RemoteIpAddress and Loopback unchanged.
                updateLoopback(IPAddress.Parse(value), NetworkProtocol);

                ControlSocket.RemoteIpAddress = value;

            } // set

        } // Property: RemoteIpAddress


        /// <summary>
        /// Gets and sets the <c>RemotePort</c>.
        /// </summary>
        [XmlIgnore]
        public int RemotePort
        {
            get
            {
                if (ControlSocket == null)
                {
                    return 0;
                }

                return ControlSocket.RemotePort;
            } // get


            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.RemotePort = value;

            } // set

        } // Property: RemotePort


        /// <summary>
        /// For UDP only - true if loopback is enabled on socket.  By default it is normally disabled.
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                if (ControlSocket == null)
                {
                    return false;
                }

                return ControlSocket.Loopback;

            } // get

            // Private setter: Loopback is only derived through updateLoopback, from the protocol
            // and the remote address.
            private set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.Loopback = value;

            } // set

        } // Property: Loopback


        /// <summary>
        /// Sets and gets the <c>NetworkProtocol</c>.
        /// </summary>
        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get
            {
                if (ControlSocket == null)
                {
                    return NetworkProtocolType.unknown;
                }

                return ControlSocket.NetworkProtocol;
            } // get


            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                updateLoopback(RemoteEndPoint?.Address, value);

                ControlSocket.NetworkProtocol = value;

            } // set

        } // Property: NetworkProtocol


        /// <summary>
        /// Sets and gets the <c>SocketTimeOut</c>.
        /// </summary>
        [XmlIgnore]
        public Int32 SocketTimeOut
        {
            get
            {
                if (ControlSocket == null)
                {
                    // -1 marks that no socket is present. It is not a valid timeout.
                    return -1;
                }

                return ControlSocket.SocketTimeOut;
            } // get


            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.SocketTimeOut = value;

            } // set

        } // Property: SocketTimeOut


        /// <summary>
        /// Sets and gets the <c>SendBufferSize</c>.
        /// </summary>
        [XmlIgnore]
        public Int32 SendBufferSize
        {
            get
            {
                if (ControlSocket == null)
                {
                    return -1;
                }

                return ControlSocket.SendBufferSize;
            } // get


            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.SendBufferSize = value;

            } // set

        } // Property: SendBufferSize


        /// <summary>
        /// Gets the local <c>EndPoint</c> assigned to the socket.
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                if (ControlSocket == null)
                {
                    return null;
                }

                return ControlSocket.LocalEndPoint;

            } // get

        } // Property: LocalEndPoint


        #endregion // Properties


        #region Methods


        /// <summary>
        /// Connects the software to the Hardware by the IP address and port number that are passed.
        /// The connection does not have to be complete before the method returns.
        /// However, the connection and Query process needs to get started as soon as possible.
        /// <para>Returns nothing.</para>
        /// </summary>
        /// <param name="ipAddress">Input.  The IP address of the radar.</param>
        /// <param name="port">Input.  The port for transmitting control information.</param>
        /// <exception cref="System.NullReferenceException">Thrown when the Control network socket port is null.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when control port is already opened.</exception>
        /// <exception cref="System.Exception">Thrown when any other error occurred while connected.</exception>
        public void Connect(string ipAddress, Int32 port)
        {
            const string THIS_METHOD = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // NullReferenceException is raised on purpose when InterfacePort is not a socket
            // control, because the documented contract promises it.
            if (ControlSocket == null)
            {
                throw new NullReferenceException(className + THIS_METHOD + ": ControlSocket == null");
            }

            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(className + THIS_METHOD + ": ControlSocket.Connected == true");
            }


            // Observers are told about the Connecting state before the connect attempt, which may
            // block or throw. A null property name raises a change for all properties.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged((string)null);

            try
            {
                ControlSocket.Connect(ipAddress, port);

                // Connect can return before the link is up. In that case the state stays
                // Connecting, and it is not set to Connected here.
                if (ControlSocket.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception e)
            {
                // The state is recorded before rethrowing. "throw e" resets the stack trace to
                // this frame.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }

        } // Connect


        /// <summary>
        /// Adds options settings defined in project properties.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string THIS_METHOD = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, MSGTYPE_INFORMATION, className + THIS_METHOD);

            try
            {
                // The base load runs first. The device-level defaults below then override whatever
                // the base applied.
                base.LoadOptionSettings();

                // OptionSettings have already been loaded once (in base class).  
                // We are going to update this device with the current settings.

                RemotePort = DataManager.Instance.SettingDefaultPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                string networkProtocol = DataManager.Instance.SettingDefaultNetworkProtocol;
                NetworkProtocolType protocol = NetworkProtocolType.unknown;
				// Parsing ignores case, so "udp" and "UDP" both parse. A failed parse leaves
				// protocol at unknown and falls through to the TCP fallback below.
				if (!Enum.TryParse<NetworkProtocolType>(networkProtocol, true, out protocol))
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, MSGTYPE_WARNING, className + THIS_METHOD + ": unknown network protocol.");
				}

                // Both unknown and RTP are replaced with TCP, so a device loaded from options
                // never ends up on RTP or on an unset protocol.
                if (protocol == NetworkProtocolType.unknown || protocol == NetworkProtocolType.RTP)
                {
                    protocol = NetworkProtocolType.TCP;
                }

                // The protocol is set last so that updateLoopback uses the remote address as
                // already configured.
                NetworkProtocol = protocol;
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed. Settings applied before the failing one
                // stay in place, and the rest keep their previous values.
                Debugging.TRACE_EVENT(TraceEventType.Error, MSGTYPE_ERROR, className + THIS_METHOD + ": Error loading option settings: " + e.ToString());
            }

        } // LoadOptionSettings


        #region Overridden Methods


        /// <summary>
        /// Returns a <c>String</c> containing the class information in a comma-delimited list.
        /// </summary>
        /// <returns>Returns a comma-delimited <c>String</c> array.</returns>
        public override String ToString()
        {
            const string THIS_METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            return (DeviceDescription + "," +
                RemoteIpAddress + "," +
                RemotePort.ToString());
        } // ToString


        /// <summary>
        /// Returns an <c>Object</c> containing the class information in comma-delimited list array of <c>Strings</c>.
        /// </summary>
        /// <returns>Returns a comma-delimited list as a <c>String</c> array.</returns>
        /// <remarks>This collection of <c>String</c>s will be used to Initialize(Int32) the class if a new instance of this class is created.</remarks>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override String[] ToStringArray()
        {
            const string THIS_METHOD = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // Seven slots in a fixed order. InitializeProperties(StringCollection, int) reads them
            // back in this same order.
            String[] radarStr = new String[7];
            {
                radarStr[0] = DeviceName;     // Device Name
                radarStr[1] = RemoteIpAddress;     // Remote IP Address
                radarStr[2] = RemotePort.ToString();     // Remote Port
                // Slot 3 is kept empty so that the later indexes stay where they were.
                radarStr[3] = String.Empty;    //  free
                radarStr[4] = MacAddress;     // Mac Address
                radarStr[5] = DeviceDescription; // Device Description

                // Optionally empty:
                radarStr[6] = WebPagePort.ToString();        // Web Page Port
            }

            return radarStr;
        } // ToStringArray


        /// <summary>
        /// Initializes the <c>Class</c> with values specified.
        /// </summary>
        /// <param name="propertiesList">This method will initialize the class in the order specified,
        /// or if in a directory TYPE of format, in alphabetical order by property name.</param>
        /// <param name="startIndex">The number of indexes that were initialized.</param>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", true)]
        public override Int32 InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            const string THIS_METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            Int32 count = startIndex;

            // Consumes exactly seven entries from startIndex. A shorter list throws from the
            // indexer.
            DeviceName = propertiesList[count++];
            RemoteIpAddress = propertiesList[count++];
            Int32 port;

            // A non-numeric port leaves RemotePort unchanged.
            if (Int32.TryParse(propertiesList[count++], out port))
            {
                RemotePort = port;
            }
            // Skips slot 3. Its parsed value is ignored.
            Int32.TryParse(propertiesList[count++], out port);
            MacAddress = propertiesList[count++];
            DeviceDescription = propertiesList[count++];
            if (Int32.TryParse(propertiesList[count++], out port))
            {
                WebPagePort = port;
            }

            // The number of entries consumed, which is always 7 when no exception is thrown.
            return count - startIndex;

        } // InitializeProperties


        // A bit redundant.
        /// <summary>
        /// Returns true when both values are the equal.
        /// </summary>
        /// <param name="value">Required.  The <c>IDiscoveryResponse</c> arguments.</param>
        /// <returns>Returns a <c>Boolean</c> value.</returns>
        public bool Equals(IDiscoveryResponse value)
        {
            const string THIS_METHOD = "::Equals(IDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            throw new NotImplementedException(className + THIS_METHOD);
        } // Equals


        // A bit redundant.
        /// <summary>
        /// Returns true when both values are the equal.
        /// </summary>
        /// <param name="value">Required.  The <c>INetworkDevice</c> arguments.</param>
        /// <returns>Returns a <c>Boolean</c> value.</returns>
        public bool Equals(INetworkDevice value)
        {
            const string THIS_METHOD = "::Equals(INetworkDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            throw new NotImplementedException(className + THIS_METHOD);
        } // Equals


        /// <summary>
        /// Writes the base elements first, then the radar-specific ones. ParseXml matches these
        /// element names and passes everything else to the base.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            const string THIS_METHOD = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // Write common elements.
            base.WriteXml(writer);

            // Write Radar elements.
            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());

        } // WriteXml


        #endregion // Overridden Methods


        #region Methods - Protected


        /// <summary>
        /// Initializes the object's properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string THIS_METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            base.InitializeProperties();

            // A disposed port is replaced as well, so calling this again after disposal gets a
            // fresh socket control.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketControl();
            }

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // These defaults need the control socket assigned above. Without it the setters are
            // ignored.
            RemotePort = DEFAULT_RADAR_CONTROL_PORT;
            NetworkProtocol = DEFAULT_RADAR_NETWORK_PROTOCOL;
            WebPagePort = DEFAULT_RADAR_WEB_APP_PORT;

            MacAddress = String.Empty;

            // Needed to fix Serializable/Deserialization error.
            ReadXmlEndElementName = className;

            // Try to get data from Project Options.
            LoadOptionSettings();

        } // InitializeProperties


        /// <summary>
        /// Opens the Network Socket connection.
        /// </summary>
        protected override void OpenConnection()
        {
            const string THIS_METHOD = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // Recomputes Loopback just before opening, in case the address or protocol changed
            // without going through the setters.
            updateLoopback(RemoteEndPoint?.Address, NetworkProtocol);

            base.OpenConnection();
        }
        

        /// <summary>
        /// Virtual method for setting up device communications upon connection.  Override by derived classes for querying device status or other required behaviors.
        /// </summary>
        protected override void StartupQuery()
        {
            const string THIS_METHOD = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            base.StartupQuery();


            Debugging.TRACE_EVENT(TraceEventType.Critical, MSGTYPE_INFORMATION, EndpointDescription + ": " + className + THIS_METHOD + ": Sending dummy message to start listening.");

            // A single zero byte is queued so that the socket starts a transmit, which lets it
            // begin receiving data.
            DeviceCommand command = new DeviceCommand(new Byte[1], 0, 1);

            ControlSocket.AddCommandToTransmitQueue(command);

            Debugging.TRACE_EVENT(TraceEventType.Start, MSGTYPE_START, EndpointDescription + ": " + className + THIS_METHOD + ": Waiting for data.");

        } // StartupQuery
        

        /// <summary>
        /// Called when the device has recieved a message.
        /// </summary>
        /// <param name="message">Required.  Received message from the device.</param>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            const string THIS_METHOD = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            base.OnDeviceMessageReceived(message);
        } // OnDeviceMessageReceived


        /// <summary>
        /// Called when the device has sent a message.
        /// </summary>
        /// <param name="message">Required.  Sent message to the device.</param>
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            const string THIS_METHOD = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            base.OnDeviceMessageSent(message);

        } // OnDeviceMessageSent


        /// <summary>
        /// Handle property changed events from the InterfacePort.
        /// </summary>
        /// <param name="sender">The object that has updated.</param>
        /// <param name="e">The event parameters have been changed.</param>
        protected override void HandleInterfacePortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            const string THIS_METHOD = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            if (e == null)
            {
                return;
            }

            // A null or empty name means "all properties" and is not forwarded here.
            if (String.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
                // Socket property names are re-raised under the same names on this device, so
                // bindings to the device update too.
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

        } // HandleInterfacePortPropertyChanged


        #endregion // Methods - Protected


        #region Methods - Private

        /// <summary>
        /// Updates <c>Loopback</c> to true if the protocol is UDP and the address for IPv4 is in the range 127.0.0.0 - 127.255.255.255 or for IPv6 it is exactly ::1.
        /// </summary>
        /// <param name="address">Optional.  The address of the end point.</param>
        /// <param name="protocol">Required.  The network protocol used for the connection.</param>
        private void updateLoopback(IPAddress address, NetworkProtocolType protocol)
        {
            const string THIS_METHOD = "::updateLoopback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // UDP only. IPAddress.IsLoopback covers IPv4 127.x.x.x and IPv6 ::1. Any other case,
            // including a null address, sets false.
            if ((protocol == NetworkProtocolType.UDP) && address != null && IPAddress.IsLoopback(address))
            {
                Loopback = true;
            }
            else
            {
                Loopback = false;
            }

        } // updateLoopback


        #endregion // Methods - Private


        #region Methods - Equals

        /// <summary>
        /// Compares two <c>NetworkDevice</c> objects.
        /// </summary>
        /// <param name="a">Required.  A <c>NetworkDevice</c> class.</param>
        /// <param name="b">Required.  A second <c>NetworkDevice</c> class.</param>
        /// <returns>Returns true when the objects are equal.</returns>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const string THIS_METHOD = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // Equality also needs the base comparison and both objects to be this exact type. Only
            // IP and port are compared beyond that, so MacAddress and WebPagePort do not count.
            if (!base.Equals(a, b))
            {
                return false;
            }

            NmeaRadarNetworkDevice d1 = a as NmeaRadarNetworkDevice;
            NmeaRadarNetworkDevice d2 = b as NmeaRadarNetworkDevice;
            if (d1 == null || d2 == null)
            {
                return false;
            }

            if (
                    !(d1.RemoteIpAddress == d2.RemoteIpAddress) ||
                    !(d1.RemotePort == d2.RemotePort)
               )
            {
                return false;
            }

            return true;
        } // Equals


        #endregion // Methods - Equals


        #region Methods - Xml


        /// <summary>
        /// Parses the XML data provided.
        /// </summary>
        /// <param name="reader">The 'openned for reading' XML reader.</param>
        protected override void ParseXml(XmlReader reader)
        {
            const string THIS_METHOD = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            String msgString = String.Empty;
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, MSGTYPE_VERBOSE, className + THIS_METHOD + ": " + reader.Name + ": " + MacAddress);
                    break;
                case XML_WebPagePort:
                    msgString = GetXmlText(reader);
                    // Int32.Parse throws on empty or non-numeric text, so a malformed WebPagePort
                    // element stops the parse.
                    WebPagePort = Int32.Parse(msgString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, MSGTYPE_VERBOSE, className + THIS_METHOD + ": " + reader.Name + ": " + msgString);
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }

        } // ParseXml


        #region Methods - Json

        /// <summary>
        /// Converts this object to a <c>Hashtable</c>, used for Json serialization.
        /// </summary>
        /// <param name="hashtable">Required.  The <c>Hashtable</c> to populate.</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string THIS_METHOD = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            base.ToHashtable(hashtable);

            // Hashtable.Add throws if the base has already added either key.
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);

        } // ToHashtable


        /// <summary>
        /// Populates this object from a <c>Hashtable</c>, used for Json deserialization.
        /// </summary>
        /// <param name="entry">Required.  The <c>DictionaryEntry</c> to use for populating.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string THIS_METHOD = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            String key = (String)entry.Key;

            switch (key)
            {
                case (XML_MacAddress):
                    MacAddress = (String)entry.Value;
                    break;
                case (XML_WebPagePort):
                    // JSON numbers arrive as Double, so the value is unboxed as Double and then
                    // truncated. For example, 8080.0 becomes 8080 and 80.9 becomes 80. Any other
                    // boxed type throws InvalidCastException.
                    WebPagePort = (Int32)(Double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }

        } // FromHashtable

        #endregion // Methods - Json


        #endregion // Methods - Xml


        #endregion // Methods

    } // class
} // Namespace: NmeaLibrary.Devices
