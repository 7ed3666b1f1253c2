/*
 * Represents an audio amplifier reached over a network socket, built on the shared
 * AudioAmplifierDevice behaviour. Its socket properties pass straight through to InterfacePort
 * viewed as an IInterfaceSocketControl. When that port is missing or of another kind, reads return
 * a fallback and writes are dropped. InitializeProperties creates a socket control if needed and
 * applies built-in defaults, then LoadOptionSettings overwrites them from the stored settings.
 * Connect drives ConnectionState around the socket's own connect call. Socket property changes are
 * re-raised under the device's matching names, and XML and hashtable serialisation add MacAddress
 * and WebPagePort while passing everything else to the base class.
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
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace AudioAmplifierLibrary.Devices
{
    [XmlRootAttribute("AudioAmplifierNetworkDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AudioAmplifierNetworkDevice : AudioAmplifierDevice, IAudioAmplifierNetworkDevice
    {
        #region class fields

        /// <summary>
        /// Used in trace text and assigned to ReadXmlEndElementName in InitializeProperties. It has
        /// the same text as the XmlRoot name given to the class.
        /// </summary>
        public const string className = "AudioAmplifierNetworkDevice";

        public const CommonLibrary.IO.NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

        /// <summary>
        /// Remote port applied by InitializeProperties, which LoadOptionSettings then replaces with
        /// the configured default port.
        /// </summary>
        public const int DEFAULT_AUDIO_AMPLIFIER_CONTROL_PORT = 10001;

        /// <summary>
        /// Obviously, the Lantronix network appliance.
        /// </summary>
        public const int LANTRONIX_WEB_SERVER_PORT = 8063;

        public const int DEFAULT_SOCKET_TIMEOUT = 3000; // milliseconds

        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Element name and hashtable key for MacAddress. WriteXml, ParseXml, ToHashtable and
        /// FromHashtable all use this one constant, so changing it changes the stored format for
        /// all four.
        /// </summary>
        private const string XML_MacAddress = "MacAddress";

        /// <summary>
        /// Element name and hashtable key for WebPagePort, shared the same way by the four
        /// serialisation methods.
        /// </summary>
        private const string XML_WebPagePort = "WebPagePort";

        #endregion class fields

        #region class properties

        /// <summary>
        /// Resolved on every access with an as-cast, so it is null whenever InterfacePort is null
        /// or is not a socket control. Every property below checks for that before forwarding.
        /// </summary>
        [XmlIgnore]
        private CommonLibrary.IO.IInterfaceSocketControl ControlSocket
        {
            get { return this.InterfacePort as CommonLibrary.IO.IInterfaceSocketControl; }
        }

        #endregion class properties

        #region public properties

        /// <summary>
        /// The factory serial number of the network appliance module.
        /// Three of these numbers are printed on the side of the seven-segment LEDs,
        /// e.g.: "BA 00 3E BF 7E".
        /// The other number is the last three bytes of the MAC address,
        /// e.g.: 00-20-4A-BF-7E-E7 --> "BF 7E E7".
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Stored on the device itself rather than in the socket, so unlike the socket-backed
        /// properties below it keeps its value when no socket control exists.
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort
        {
            get;
            set;
        }

        /// <summary>
        /// The value lives in the socket control, not in this device. Without a socket control,
        /// reads give null and writes are ignored.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                if (ControlSocket == null)
                {
                    return null;
                }

                return ControlSocket.RemoteEndPoint;
            }
            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.RemoteEndPoint = value;
            }
        }

        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                if (ControlSocket == null)
                {
                    return string.Empty;
                }

                return ControlSocket.RemoteIpAddress;
            }
            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.RemoteIpAddress = value;
            }
        }

        /// <summary>
        /// Returns 0 when no socket control is attached, which is how ToString ends up showing port
        /// 0.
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
            }
            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.RemotePort = value;
            }
        }

        /// <summary>
        /// Read-only here; the value comes only from the socket control, and false is the fallback
        /// without one.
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
            }
        }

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
            }
            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.NetworkProtocol = value;
            }
        }

        /// <summary>
        /// -1 is the fallback when no socket control is attached; writes are dropped in that case.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                if (ControlSocket == null)
                {
                    return -1;
                }

                return ControlSocket.SocketTimeOut;
            }
            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.SocketTimeOut = value;
            }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if (ControlSocket == null)
                {
                    return -1;
                }

                return ControlSocket.SendBufferSize;
            }
            set
            {
                if (ControlSocket == null)
                {
                    return;
                }

                ControlSocket.SendBufferSize = value;
            }
        }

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
            }
        }
        #endregion properties

        #region public methods

        /// <summary>
        /// Constructor
        /// </summary>
        public AudioAmplifierNetworkDevice()
        {
            const string THIS_METHOD = "::AudioAmplifierNetworkDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);
        }

        /// <summary>
        /// Throws before changing any state if no socket control is attached or it is already
        /// connected. The state goes to Connecting first. After the socket's Connect returns, it
        /// becomes Connected only if the socket reports a connection; otherwise it is left at
        /// Connecting here.
        /// </summary>
        public void Connect(string ipAddress, int port)
        {
            const string THIS_METHOD = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            if (ControlSocket == null)
            {
                throw new NullReferenceException(className + THIS_METHOD + ": ControlSocket == null");
            }

            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(className + THIS_METHOD + ": ControlSocket.Connected == true");
            }

            // Interim (i.e., not Cannot_Connect) ConnectionStates:
            // Needed if the SocketInterface does not already have these values set:
            // 
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged();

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
                // Cannot_Connect is recorded before the exception is rethrown, so the device state
                // shows the failure even though the caller also receives the exception.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string THIS_METHOD = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + THIS_METHOD);

            // Everything runs inside one try. An exception from the settings store or from a
            // setter is only logged, and any settings applied before it stay in effect.
            try
            {
                // Base settings load first, and the socket values below are applied on top of
                // them.
                base.LoadOptionSettings();

                // The current (i.e., not default) ControlSocket settings will be returned:
                // 
                this.RemotePort = DataManager.Instance.SettingDefaultPort;
                // These setters forward to the socket control. With none attached, only
                // WebPagePort, a plain property, keeps its new value.
                this.SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                this.SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                this.WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                // The protocol setting is a string that is parsed case-insensitively into
                // NetworkProtocolType. For example, "rtp" parses to RTP and is then replaced by
                // TCP below.
                string pingUpdateRateStr = DataManager.Instance.SettingDefaultNetworkProtocol;
                NetworkProtocolType protocol = NetworkProtocolType.unknown;
                // A failed parse is only logged. Whatever TryParse left in protocol still goes
                // through the fallback check that follows.
                if (!System.Enum.TryParse(pingUpdateRateStr, true, out protocol))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + THIS_METHOD + ": unknown network protocol.");
                }
                if (protocol == NetworkProtocolType.unknown ||
                    protocol == NetworkProtocolType.RTP)
                {
                    // Not supported by this device so revert to default:
                    protocol = NetworkProtocolType.TCP;
                }

                // Applied last, after the fallback, so this method never hands unknown or RTP to
                // the socket.
                this.NetworkProtocol = protocol;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + THIS_METHOD + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            const string THIS_METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Comma-joined description, remote IP and remote port. With no socket control, a
            // device described as "Amp" gives "Amp,,0".
            return DeviceDescription + ","
                + RemoteIpAddress + ","
                + RemotePort.ToString();
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call to it fails to compile.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override string[] ToStringArray()
        {
            const string THIS_METHOD = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Items need to correspond with ListViewDeviceItems-indexes enum type:
            string[] str = new string[7];

            // Slots are filled by ListViewDeviceItemIndexes position, not by order. The MacAddress
            // slot stays empty, MacAddress goes into SerialNumber, DeviceDescription into
            // VendorName and WebPagePort into VendorUrl.
            str[(int)ListViewDeviceItemIndexes.Description] = this.DeviceName;
            str[(int)ListViewDeviceItemIndexes.IpAddress] = this.RemoteIpAddress;
            str[(int)ListViewDeviceItemIndexes.Port] = this.RemotePort.ToString();
            str[(int)ListViewDeviceItemIndexes.MacAddress] = string.Empty;
            str[(int)ListViewDeviceItemIndexes.SerialNumber] = this.MacAddress;
            str[(int)ListViewDeviceItemIndexes.VendorName] = this.DeviceDescription;
            str[(int)ListViewDeviceItemIndexes.VendorUrl] = this.WebPagePort.ToString();

            return str;
        }

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            const string THIS_METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Reads seven consecutive entries starting at startIndex and returns the count
            // consumed, 7. If fewer than seven entries remain, the StringCollection indexer throws
            // ArgumentOutOfRangeException.
            int i = startIndex;

            this.DeviceName = propertiesList[i++]; // index 0

            this.RemoteIpAddress = propertiesList[i++]; // index 1

            int iTemp = 0;
            // The port changes only when the entry parses as an int; otherwise the previous value
            // is kept. Entry 6 follows the same rule for WebPagePort.
            bool test = int.TryParse(propertiesList[i++], out iTemp); // index 2
            if (test)
            {
                this.RemotePort = iTemp;
            }

            test = int.TryParse(propertiesList[i++], out iTemp); // index 3

            this.MacAddress = propertiesList[i++]; // index 4

            this.DeviceDescription = propertiesList[i++]; // index 5

            test = int.TryParse(propertiesList[i++], out iTemp); // index 6
            if (test)
            {
                this.WebPagePort = iTemp;
            }

            // Remember to return the number of audio device properties (in the StringCollection) that were consumed:
            return (i - startIndex);
        }

        /// <summary>
        /// Compare this AudioAmplifierDevice to a IDiscoveryResponse by comparing their unique properties
        /// defined by the IDiscoveryResponse Interface.
        /// </summary>
        /// <param name="value">A IDiscoveryResponse.</param>
        /// <returns></returns>
        public bool Equals(IDiscoveryResponse value)
        {
            const string THIS_METHOD = "::Equals(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Derived from the INetworkDevice interface:
            throw new NotImplementedException(className + THIS_METHOD);
        }

        /// <summary>
        /// Used for devices whose ControlSocket has an IP endpoint.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Equals(INetworkDevice value)
        {
            const string THIS_METHOD = "::Equals(INetworkDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            throw new NotImplementedException(className + THIS_METHOD);
        }

        #region IXmlSerializable methods

        /// <summary>
        /// for XML file settings and session recording.
        /// </summary>
        /// <remarks>
        /// ".WriteXml()" must be overridden by each device class.
        /// </remarks>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            const string THIS_METHOD = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Base elements are written first, then this class's two elements. Their names are the
            // same constants ParseXml switches on when reading back.
            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, this.MacAddress);

            // Written as decimal text, which ParseXml reads back with int.Parse.
            WriteString(writer, XML_WebPagePort, this.WebPagePort.ToString());
        }

        #endregion IXmlSerializable methods

        #endregion public methods

        #region protected methods

        protected override void InitializeProperties()
        {
            const string THIS_METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Base initialisation runs first and may supply an InterfacePort. That port is kept
            // unless it is null or already disposed.
            base.InitializeProperties();

            // InterfacePort is supplied by the Device base class:
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                // Created before the setters below so they have a socket control to reach. If
                // these setters ran without one, RemotePort and NetworkProtocol would be silently
                // dropped.
                this.InterfacePort = new InterfaceSocketControl();
            }
           
            // This class inherits from the ICommunicationsDevice and implements the ISocketDevice interface:
            this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            // Built-in default only. LoadOptionSettings at the end overwrites it, so 10001
            // survives only if the setting holds that value.
            this.RemotePort = DEFAULT_AUDIO_AMPLIFIER_CONTROL_PORT;
            this.NetworkProtocol = NetworkProtocolType.TCP;

            this.WebPagePort = LANTRONIX_WEB_SERVER_PORT;
            this.MacAddress = string.Empty;

            // Used to signify the end of the XML properties of the derived device class:
            // 
            this.ReadXmlEndElementName = className;

            // Called last so the stored settings override the defaults set above.
            LoadOptionSettings();
        }

        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            const string THIS_METHOD = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Adds only a trace line; all handling of received and sent messages stays in the base
            // class.
            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            const string THIS_METHOD = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            base.OnDeviceMessageSent(message);
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string THIS_METHOD = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // A null argument or an empty property name is ignored entirely; neither reaches the
            // base handler.
            if (e == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            // Socket property names are re-raised under the same name on this device, so anything
            // bound to the device sees changes made inside the socket control. Every other name
            // goes to the base handler.
            switch (e.PropertyName)
            {
                case "RemoteEndPoint": OnPropertyChanged("RemoteEndPoint"); break;
                case "RemoteIpAddress": OnPropertyChanged("RemoteIpAddress"); break;
                case "RemotePort": OnPropertyChanged("RemotePort"); break;
                case "NetworkProtocol": OnPropertyChanged("NetworkProtocol"); break;
                case "SocketTimeOut": OnPropertyChanged("SocketTimeOut"); break;
                case "SendBufferSize": OnPropertyChanged("SendBufferSize"); break;
                default: base.HandleInterfacePortPropertyChanged(sender, e); break;
            }
        }

        /// <summary>
        /// Compare this device to another device.
        /// This is used in the AudioAmplifierDevice(a) == operator and in the Equals() method.
        /// This does not consider any unique serial numbers--since those are application-level configuration files.
        /// Handles any network-socket-device-specific properties.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            // Devices are equal only when the base properties, the remote IP text and the remote
            // port all match. For example, the same address with ports 10001 and 10002 gives
            // false.
            const string THIS_METHOD = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // Compare the base class properties:
            // This already checked for both null and reference:
            if (!base.Equals(a, b))
            {
                return false;
            }

            // Cast the IInterfaceDevice references into SocketInterface-references:
            AudioAmplifierNetworkDevice aa = a as AudioAmplifierNetworkDevice;
            // The as-cast yields null for any object not of this class, and the check below turns
            // that into false.
            AudioAmplifierNetworkDevice bb = b as AudioAmplifierNetworkDevice;

            // Now compare only the specific SocketInterface properties:
            if (aa == null || bb == null)
            {
                // This should never happen since InterfaceDevice-properties must have already matched.
                return false;
            }

            // Do not compare LocalEndPoint or Socket !
            if (aa.RemoteIpAddress != bb.RemoteIpAddress)
            {
                // The IP addresses are compared as strings with !=, which is ordinal and
                // case-sensitive, so two differently written forms of one address count as
                // different.
                return false;
            }

            if (aa.RemotePort != bb.RemotePort)
            {
                return false;
            }

            // Device properties match so return true (unless have not reached the end of this function):
            // 
            return true;
        }

        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            const string THIS_METHOD = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            string value = string.Empty;

            // Called with the reader positioned on one element. Names other than the two below go
            // to the base parser.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    this.MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16,
                        className + THIS_METHOD + ": " + reader.Name + ": " + MacAddress);
                    break;

                case XML_WebPagePort:
                    value = GetXmlText(reader);
                    // int.Parse throws FormatException on non-numeric text, and nothing in this
                    // method catches it.
                    this.WebPagePort = int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16,
                        className + THIS_METHOD + ": " + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="hashtable"></param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string THIS_METHOD = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            base.ToHashtable(hashtable);

            // Hashtable.Add throws ArgumentException on a key that is already present, so
            // base.ToHashtable must not add these two keys.
            hashtable.Add(XML_MacAddress, this.MacAddress);
            hashtable.Add(XML_WebPagePort, this.WebPagePort);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entry"></param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string THIS_METHOD = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            switch ((string)entry.Key)
            {
                case XML_MacAddress:
                    this.MacAddress = (string)entry.Value;
                    break;

                case XML_WebPagePort:
                    // The boxed value must be exactly a double, because unboxing to any other type
                    // throws InvalidCastException. The cast to int then truncates, so both 8063.0
                    // and 8063.9 become 8063.
                    this.WebPagePort = (int)(double)entry.Value;
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion protected methods
    }
}
