/*
 * Keeps the settings for a device reached over a DTMF control channel, and passes its network
 * endpoint properties through to the interface port when that port implements
 * IInterfaceDtmfControl. InitializeProperties makes sure such a port exists and applies hard-coded
 * defaults. It then calls LoadOptionSettings, so stored application settings replace those
 * defaults. Connect drives ConnectionState through Connecting to Connected, or to Cannot_Connect
 * on an exception. MacAddress and WebPagePort are the only values this class adds to
 * serialization; both the XML path (WriteXml/ParseXml) and the hashtable path
 * (ToHashtable/FromHashtable) handle those two and hand every other element or key to the base
 * class.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using System.Net;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;

using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

using NAudio;
using NAudio.Telvotec;
using NAudio.Telvotec.IO;

namespace MassNotificationLibrary.Devices
{ 
    #region Interface MassNotificationDevice

    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class TelvotecMassNotificationDtmfDevice : TelvotecMassNotificationDevice, ITelvotecMassNotificationDtmfDevice
    {
        /// <summary>
        /// Used as the prefix of every trace message here, and as ReadXmlEndElementName, so XML
        /// reading stops at an end element with exactly this name; changing the value changes the
        /// expected end tag.
        /// </summary>
        public const String className = "TelvotecMassNotificationDtmfDevice";

        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        /// <summary>
        /// Only DEFAULT_CONTROL_PORT and DEFAULT_WEB_SERVER_PORT are applied in
        /// InitializeProperties, and LoadOptionSettings replaces both with stored settings right
        /// afterwards.
        /// </summary>
        public const int DEFAULT_CONTROL_PORT = 10000;
        public const int DEFAULT_WEB_SERVER_PORT = 8060;
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        #region XML Serialization/Deserialization properties

        /// <summary>
        /// These element names are also the keys used by ToHashtable and FromHashtable, so renaming
        /// one changes both the XML and the hashtable format.
        /// </summary>
        private const String XML_MacAddress = "MacAddress";
        [System.Xml.Serialization.XmlElement(XML_MacAddress, IsNullable = false)]
        public String MacAddress { get; set; }

        private const String XML_WebPagePort = "WebPagePort";
        [System.Xml.Serialization.XmlElement(XML_WebPagePort, IsNullable = false)]
        public Int32 WebPagePort { get; set; }
        #endregion  XML Serialization/Deserialization properties

        /// <summary>
        /// Yields null when InterfacePort is unset or is not an IInterfaceDtmfControl. Every
        /// wrapper property below then returns a fallback value (null, empty string, 0, false,
        /// unknown or -1), and its setter drops the assigned value without raising an error.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private IInterfaceDtmfControl DtmfAudioChannel
        {
            get { return InterfacePort as IInterfaceDtmfControl; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint 
        {
            get
            {
                if (DtmfAudioChannel == null)
                {
                    return null;
                }
                return DtmfAudioChannel.RemoteEndPoint;
            }
            set
            {
                if (DtmfAudioChannel != null)
                {
                    DtmfAudioChannel.RemoteEndPoint = value;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public String RemoteIpAddress
        {
            get
            {
                if (DtmfAudioChannel == null)
                {
                    return String.Empty;
                }
                return DtmfAudioChannel.RemoteIpAddress;
            }
            set
            {
                if (DtmfAudioChannel != null)
                {
                    DtmfAudioChannel.RemoteIpAddress = value;
                }
            }
        }

        /// <summary>
        /// Returns 0 when there is no DTMF channel, so a 0 here can mean "no channel" rather than a
        /// configured port.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int RemotePort
        {
            get
            {
                if (DtmfAudioChannel == null)
                {
                    return 0;
                }
                return DtmfAudioChannel.RemotePort;
            }
            set
            {
                if (DtmfAudioChannel != null)
                {
                    DtmfAudioChannel.RemotePort = value;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        private bool Loopback
        {
            get
            {
                if (DtmfAudioChannel == null)
                {
                    return false;
                }
                return DtmfAudioChannel.Loopback;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get
            {
                if (DtmfAudioChannel == null)
                {
                    return NetworkProtocolType.unknown;
                }
                return DtmfAudioChannel.NetworkProtocol;
            }
            set
            {
                if (DtmfAudioChannel != null)
                {
                    DtmfAudioChannel.NetworkProtocol = value;
                }
            }
        }

        /// <summary>
        /// Returns -1 without a channel; SendBufferSize below uses the same -1 fallback.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                if (DtmfAudioChannel == null)
                {
                    return -1;
                }
                return DtmfAudioChannel.SocketTimeOut;
            }
            set
            {
                if (DtmfAudioChannel != null)
                {
                    DtmfAudioChannel.SocketTimeOut = value;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if (DtmfAudioChannel == null)
                {
                    return -1;
                }
                return DtmfAudioChannel.SendBufferSize;
            }
            set
            {
                if (DtmfAudioChannel != null)
                {
                    DtmfAudioChannel.SendBufferSize = value;
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Constructor:
        ///     In a normal C# application, do not create more than one instance of this class.
        /// </summary>
        public TelvotecMassNotificationDtmfDevice()
        {
            const String MethodName = "::TelvotecMassNotificationDtmfDevice";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);
        }

        /// <summary>
        /// Connect to another device.  
        /// There is a blocking call to get a response from the device, and returns the result.
        /// This method is originally designed to be used by Load Settings from ConnectMenu.
        /// </summary>
        /// <param name="ipAddress">⇒ an IP address</param>
        /// <param name="port">⇒ port to listen on</param>
        public void Connect(String ipAddress, int port)
        {
            const String MethodName = "::Connect(String, int)";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // Connect needs an existing, not yet connected channel; both checks throw before
            // ConnectionState is changed.
            if (DtmfAudioChannel == null)
            {
                throw new NullReferenceException(className + MethodName + ": DtmfAudioChannel == null");
            }

            if (DtmfAudioChannel.Connected)
            {
                throw new InvalidOperationException(className + MethodName + ": DtmfAudioChannel.Connected == true");
            }

            // Listeners are notified of Connecting before the blocking channel call. Later state
            // changes in this method are assigned without a further OnPropertyChanged call here.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged();

            try
            {
                DtmfAudioChannel.Connect(ipAddress, port);
                // ConnectionState moves to Connected only if the channel reports itself connected
                // after the call returns.
                if (DtmfAudioChannel.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
                return;
            }
            catch (Exception e)
            {
                // Any exception from the channel sets Cannot_Connect and is passed on to the
                // caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        public override void LoadOptionSettings()
        {
            const String MethodName = "::LoadOptionSettings";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.EVENT_LOGGED, className + MethodName);
            try
            {
                // Base settings load first, and then the channel-specific values are overwritten
                // from DataManager. Each assignment to a channel property is ignored if no DTMF
                // channel exists yet.
                base.LoadOptionSettings();

                RemotePort = DataManager.Instance.SettingDefaultPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                String networkProtocolString = DataManager.Instance.SettingDefaultNetworkProtocol;
                NetworkProtocolType networkProtocol = NetworkProtocolType.unknown;
                // The parse ignores case; for example "tcp" and "TCP" both parse to TCP. A failed
                // parse is only traced, and the check below decides the value that is kept.
                if (!Enum.TryParse<NetworkProtocolType>(networkProtocolString, true, out networkProtocol))
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + MethodName + ": unknown network protocol.");
                }
                // Both unknown and RTP are replaced by TCP, so this control channel is never set
                // to RTP from settings; for example a stored "rtp" ends up as TCP.
                if ((networkProtocol == NetworkProtocolType.unknown) || (networkProtocol == NetworkProtocolType.RTP))
                {
                    networkProtocol = NetworkProtocolType.TCP;
                }

                NetworkProtocol = networkProtocol;
            }
            catch (Exception e)
            {
                // Exceptions are traced and swallowed, so any settings assigned before the failure
                // stay in effect and the caller sees no error.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + MethodName + ": Error loading option settings: " + e.ToString());
            }
        }

        #region IXmlSerializable, IJsonSerializable implementation

        public override String ToString()
        {
            const String MethodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // Appends comma-separated remote IP, remote port and MAC to the base text; without a
            // channel, the IP part is empty and the port is 0.
            return (base.ToString() + "," + RemoteIpAddress + "," + RemotePort + "," + MacAddress);
        }

        public bool Equals(CommonLibrary.Protocol.IDiscoveryResponse value)
        {
            const String MethodName = "::Equals(IDiscoveryResponse)";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            throw new NotImplementedException(className + MethodName);
        }

        /// <summary>
        /// Compare the appropriate properties between 'this' and value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Equals(INetworkDevice value)
        {
            const String MethodName = "::Equals(INetworkDevice)";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            throw new NotImplementedException(className + MethodName);
        }

        /// <summary>
        /// Transform this object into it's XML representation and write to the stream
        /// </summary>
        /// <param name="writer"></param>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            const String MethodName = "::WriteXml";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // Base elements are written first, then the two elements of this class. WebPagePort is
            // written as decimal text, which ParseXml reads back with Int32.Parse.
            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        protected override void InitializeProperties()
        {
            const String MethodName = "::InitializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // The description is set before base initialization runs, so the base sees this
            // device's description while it initializes.
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            base.InitializeProperties();

            // The port must exist before the assignments below, because the channel setters ignore
            // values when no IInterfaceDtmfControl port is present. A disposed port is replaced
            // with a new one.
            if ((InterfacePort == null) || (InterfacePort.Disposed))
            {
                InterfacePort = new InterfaceDtmfControl();
            }

            // These hard defaults apply only until LoadOptionSettings runs at the end, which
            // overwrites RemotePort, NetworkProtocol and WebPagePort from stored settings.
            RemotePort = DEFAULT_CONTROL_PORT;
            NetworkProtocol = NetworkProtocolType.TCP;

            WebPagePort = DEFAULT_WEB_SERVER_PORT;

            MacAddress = String.Empty;

            ReadXmlEndElementName = className;

            LoadOptionSettings();
        }

        protected override void OnDeviceMessageReceived(CommonLibrary.Protocol.IDeviceMessage message)
        {
            const String MethodName = "::OnDeviceMessageReceived";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(CommonLibrary.Protocol.IDeviceMessage message)
        {
            const String MethodName = "::OnDeviceMessageSent";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            base.OnDeviceMessageSent(message);
        }

        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const String MethodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            // Base equality is checked first. After that, both objects must be this type, and only
            // remote IP address and remote port are compared; MacAddress and WebPagePort do not
            // affect the result.
            if (!base.Equals(a, b))
            {
                return false;
            }

            TelvotecMassNotificationDtmfDevice dtmfA = a as TelvotecMassNotificationDtmfDevice;
            TelvotecMassNotificationDtmfDevice dtmfB = b as TelvotecMassNotificationDtmfDevice;

            if ((dtmfA == null) || (dtmfB == null))
            {
                return false;
            }

            if (dtmfA.RemoteIpAddress != dtmfB.RemoteIpAddress)
            {
                return false;
            }

            if (dtmfA.RemotePort != dtmfB.RemotePort)
            {
                return false;
            }

            return true;
        }
        #endregion IXmlSerializable, IJsonSerializable implementation

        /// <summary>
        /// Deserialization functionality
        /// </summary>
        /// <param name="reader">from a document or string</param>
        protected override void ParseXml(XmlReader reader)
        {
            const String MethodName = "::ParseXml";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            String value = String.Empty;
            // Dispatches on the current element name. Unknown names go to the base parser, so this
            // override only needs to handle its own two elements.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName + ": " + reader.Name + ": " + MacAddress);
                    break;
                case XML_WebPagePort:
                    value = GetXmlText(reader);
                    // Non-numeric text makes Int32.Parse throw FormatException, which is not
                    // caught here.
                    WebPagePort = Int32.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName + ": " + reader.Name + ": " + value);
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            const string MethodName = "::ToHashtable";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            base.ToHashtable(hashtable);

            // Hashtable.Add throws ArgumentException if the base already added the same key, so
            // these key names must stay distinct from the base keys.
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            const String MethodName = "::FromHashtable";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.EVENT_NON_LOGGED, className + MethodName);

            string entryKey = (string)entry.Key;
            switch (entryKey)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;
                case XML_WebPagePort:
                    // Unboxing needs the stored value to be a boxed double; a boxed int would
                    // throw InvalidCastException. The cast to int truncates, so 8060.0 becomes
                    // 8060 and 8060.9 also becomes 8060.
                    WebPagePort = (int)(double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
    }
    #endregion Interface MassNotificationDevice
}
