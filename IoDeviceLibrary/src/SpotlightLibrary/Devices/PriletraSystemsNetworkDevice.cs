/*
 * Represents a laser device reached over a network socket. It adds socket settings and a MAC
 * address to the shared device base. Each socket property passes through to InterfacePort when
 * that object is an IInterfaceSocketControl. When it isn't, reads return a placeholder (null,
 * empty, 0, -1 or unknown) and writes are dropped. InitializeProperties keeps a live port or
 * creates a new socket interface, applies built-in defaults, and then calls LoadOptionSettings so
 * stored DataManager options win. Connect moves ConnectionState through Connecting to Connected or
 * Cannot_Connect. MacAddress and WebPagePort round-trip through XML, hashtable and string-array
 * forms, and port property changes are re-raised on the device under the same names.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

using System.Net;

using X = System.Xml;
using IO = System.IO;
using DIAG = System.Diagnostics;

namespace SpotlightLibrary.Devices
{
    [XmlRoot("PriletraSystemsNetworkDevice")]
    [ComVisible(false)]
    public class PriletraSystemsNetworkDevice
        : PriletraSystemsDevice, 
        ILaserNetworkDevice, 
        ISpotlightNetworkDevice
    {
        #region Constants

        /// <summary>
        /// Prefixes every trace message and also becomes ReadXmlEndElementName in
        /// InitializeProperties, so it must match the XmlRoot name above.
        /// </summary>
        public const string className = "PriletraSystemsNetworkDevice";

        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        
        /// <summary>
        /// Starting values that InitializeProperties gives RemotePort and WebPagePort;
        /// LoadOptionSettings then replaces both from DataManager unless it throws before reaching
        /// them.
        /// </summary>
        public const Int32 DEFAULT_LASER_CONTROL_PORT = 10000;
        public const Int32 BARIX_WEB_SERVER_PORT = 8062;

        public const Int32 DEFAULT_SOCKET_TIMEOUT = 3000;
        public const Int32 DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        #endregion

        #region Member Variables

        [XmlIgnore]
        protected IInterfaceSocketControl SocketPort
        {
            // Null whenever InterfacePort is missing or is some other kind of control, and every
            // socket property below checks this rather than throwing.
            get
            {
                return InterfacePort as IInterfaceSocketControl;
            }
        }

        /// <summary>
        /// Element and key names shared by WriteXml, ParseXml, ToHashtable and FromHashtable, so
        /// what one writes the other can match by name.
        /// </summary>
        const String XML_MacAddress = "MacAddress";
        const String XML_WebPagePort = "WebPagePort";

        #endregion

        #region Public Properties

        /// <summary>
        /// Kept on this object, not on the socket; InitializeProperties resets it to an empty
        /// string.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable=false)]
        public String MacAddress { get; set; }
        
        /// <summary>
        /// Kept on this object rather than on the socket; it starts at BARIX_WEB_SERVER_PORT and is
        /// then overwritten from DataManager, XML, a hashtable or a string list.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public Int32 WebPagePort { get; set; }

        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            // Null means no socket control is attached, not that the endpoint is unset.
            get
            {
                if(SocketPort == null) {
                    return null;
                }
                return SocketPort.RemoteEndPoint;
            }
            // Assigning while SocketPort is null is silently ignored, so the value is lost rather
            // than kept for later.
            set
            {
                if(SocketPort == null) {
                    return;
                }
                SocketPort.RemoteEndPoint = value;
            }
        }

        [XmlIgnore]
        public String RemoteIpAddress        
        {
            // Returns an empty string instead of null without a port, so ToString and Equals can
            // concatenate and compare without null checks; two portless devices therefore compare
            // equal on this field.
            get
            {
                if(SocketPort == null) {
                    return String.Empty;
                }
                return SocketPort.RemoteIpAddress;
            }
            set
            {
                if(SocketPort == null) {
                    return;
                }
                SocketPort.RemoteIpAddress = value;
            }
        }

        [XmlIgnore]
        public Int32 RemotePort        
        {
            // 0 without a port, which is also what ToString and ToStringArray then show.
            get
            {
                if(SocketPort == null) {
                    return 0;
                }
                return SocketPort.RemotePort;
            }
            set
            {
                if(SocketPort == null) {
                    return;
                }
                SocketPort.RemotePort = value;
            }
        }

        [XmlIgnore]
        protected Boolean Loopback
        {
            // Read-only and false without a port; nothing in this class sets it.
            get
            {
                if(SocketPort == null) {
                    return false;
                }
                return SocketPort.Loopback;
            }
        }

        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            // Returns unknown without a port; LoadOptionSettings never stores unknown itself
            // because it maps that case to TCP.
            get
            {
                if(SocketPort == null) {
                    return NetworkProtocolType.unknown;
                }
                return SocketPort.NetworkProtocol;
            }
            set
            {
                if(SocketPort == null) {
                    return;
                }
                SocketPort.NetworkProtocol = value;
            }
        }

        [XmlIgnore]
        public Int32 SocketTimeOut
        {
            // -1 marks a missing port, distinct from any real timeout value.
            get
            {
                if(SocketPort == null) {
                    return -1;
                }
                return SocketPort.SocketTimeOut;
            }
            set
            {
                if(SocketPort == null) {
                    return;
                }
                SocketPort.SocketTimeOut = value;
            }
        }

        [XmlIgnore]
        public Int32 SendBufferSize
        {
            // -1 marks a missing port, as with SocketTimeOut.
            get
            {
                if(SocketPort == null) {
                    return -1;
                }
                return SocketPort.SendBufferSize;
            }
            set
            {
                if(SocketPort == null) {
                    return;
                }
                SocketPort.SendBufferSize = value;
            }
        }

        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            // Read-only; null without a port.
            get
            {
                if(SocketPort == null) {
                    return null;
                }
                return SocketPort.LocalEndPoint;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only traces; the socket defaults are applied by the InitializeProperties override, not
        /// here.
        /// </summary>
        public PriletraSystemsNetworkDevice()
            : base()
        {                                   
            String mName = "::PriletraSystemsNetworkDevice";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Preconditions are checked before ConnectionState changes: no socket control throws
        /// NullReferenceException and an already-open socket throws InvalidOperationException,
        /// leaving the state untouched in both cases.
        /// </summary>
        public virtual void Connect(string ipAddress, int port)
        {
            String mName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            if(SocketPort == null) {
                throw new NullReferenceException(className + mName + ": SocketPort == null");
            }

            if(SocketPort.Connected) {
                throw new InvalidOperationException(className + mName + ": SocketPort.Connected == true");
            }

            ConnectionState = ConnectionStateType.Connecting;
            // A null property name tells INotifyPropertyChanged listeners that every property may
            // have changed, so bound views refresh as a whole.
            OnPropertyChanged(null);

            try
            {
                SocketPort.Connect(ipAddress, port);

                // If the port returns without an exception but still reports not connected,
                // ConnectionState stays at Connecting.
                if(SocketPort.Connected) {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch(Exception ex)
            {
                // The state is set to Cannot_Connect before the exception propagates, so callers
                // that catch it see the failed state.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// Applies stored options after the base ones. Any exception is traced and swallowed, so
        /// settings assigned before the failure stay applied and the rest keep their earlier
        /// values.
        /// </summary>
        public override void LoadOptionSettings()
        {
            String mName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Information, DebugLevels.Lvl3_General, className + mName);

            try
            {
                base.LoadOptionSettings();

                RemotePort = DataManager.Instance.SettingDefaultLaserPort;
                SendBufferSize = DataManager.Instance.SettingDefaultLaserSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultLaserSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultLaserWebPagePort;

                // The parse ignores case, so "tcp" yields TCP. On failure TryParse sets the out
                // value to the enum's default, which this method then treats like any other parsed
                // value.
                String networkProtocolName = DataManager.Instance.SettingDefaultLaserNetworkProtocol;
                NetworkProtocolType networkProtocolType = NetworkProtocolType.unknown;
                if (Enum.TryParse<NetworkProtocolType>(networkProtocolName, true, out networkProtocolType) == false)
                {
                    Debugging.TRACE_EVENT(DIAG.TraceEventType.Warning, DebugLevels.Lvl7_Exceptions, className + mName + ": unknown network protocol.");
                }

                // Unknown and RTP both fall back to TCP, so a stored "RTP" ends up as TCP and the
                // socket is never set to either of those from options.
                if (networkProtocolType == NetworkProtocolType.unknown ||
                    networkProtocolType == NetworkProtocolType.RTP)
                {
                    networkProtocolType = NetworkProtocolType.TCP;
                }

                NetworkProtocol = networkProtocolType;
            }
            catch(Exception ex)
            {
                Debugging.TRACE_EVENT(DIAG.TraceEventType.Error, DebugLevels.Lvl4_Errors, className + mName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Joins the base text with IP address, port and MAC using commas; with no port this gives
        /// base text followed by ",,0," plus the MAC.
        /// </summary>
        public override String ToString()
        {
            String mName = "::ToString";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            return base.ToString() + "," + 
                this.RemoteIpAddress + "," + 
                this.RemotePort.ToString() + "," +
                this.MacAddress;
        }

        /// <summary>
        /// Seven slots whose order InitializeProperties(StringCollection, Int32) reads back: name,
        /// IP, port, an empty slot, MAC, description, web page port.
        /// </summary>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
        public override String[] ToStringArray()
        {
            String mName = "::ToStringArray";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            String[] mArray = new String[7];
            mArray[0] = this.DeviceName;
            mArray[1] = this.RemoteIpAddress;
            mArray[2] = this.RemotePort.ToString();
            mArray[3] = String.Empty;
            mArray[4] = this.MacAddress;
            mArray[5] = this.DeviceDescription;
            mArray[6] = this.WebPagePort.ToString();

            return mArray;
        }

        /// <summary>
        /// Reads seven consecutive entries from startIndex in ToStringArray order and always
        /// returns 7 so the caller can advance its index. If fewer than seven remain, the
        /// StringCollection indexer throws ArgumentOutOfRangeException partway through, after
        /// earlier fields are already set.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public override Int32 InitializeProperties(StringCollection propertiesList, Int32 startIndex)
        {
            String mName = "::InitializeProperties";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            Int32 current = startIndex;
            this.DeviceName = propertiesList[current++];
            this.RemoteIpAddress = propertiesList[current++];

            Int32 tempValue;
            Boolean tryParse = Int32.TryParse(propertiesList[current++], out tempValue);
            // A non-numeric port entry leaves RemotePort at its current value rather than failing.
            if (tryParse == true)
            {
                this.RemotePort = tempValue;
            }

            // This consumes the slot that ToStringArray leaves empty, keeping the following
            // entries aligned.
            tryParse = Int32.TryParse(propertiesList[current++], out tempValue);

            this.MacAddress = propertiesList[current++];
            this.DeviceDescription = propertiesList[current++];
            tryParse = Int32.TryParse(propertiesList[current++], out tempValue);
            if (tryParse == true)
            {
                this.WebPagePort = tempValue;
            }

            return (current - startIndex);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Base elements are written first, then the two fields added here under the names ParseXml
        /// switches on.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            String mName = "::WriteXml";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// An existing, undisposed InterfacePort is reused so a live connection isn't replaced; a
        /// null or disposed one is swapped for a new socket control before any socket property is
        /// set, since those setters do nothing without it.
        /// </summary>
        protected override void InitializeProperties()
        {
            String mName = "::InitializeProperties";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            base.InitializeProperties();

            if (this.InterfacePort == null || this.InterfacePort.Disposed == true)
            {
                this.InterfacePort = new InterfaceSocketControl();
            }

            this.InterfacePortType = InterfacePortTypes.socket_interface;
            this.DeviceDescription  =   DEFAULT_DEVICE_DESCRIPTION;
            this.NetworkProtocol    =   NetworkProtocolType.TCP;
            this.RemotePort         =   DEFAULT_LASER_CONTROL_PORT;
            this.WebPagePort        =   BARIX_WEB_SERVER_PORT;
            this.MacAddress         =   String.Empty;
            this.ReadXmlEndElementName = className;
            // Runs last so stored options override the constants assigned just above.
            this.LoadOptionSettings();
        }

        /// <summary>
        /// Adds tracing only; handling is left to the base class.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            String mName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            String mName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Re-raises socket property changes as changes of the device's own properties of the same
        /// name, so listeners bound to the device see them; other names go to the base handler. A
        /// null argument or an empty name is dropped here and never reaches the base handler.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String mName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            if (e == null) { return; }
            if (String.IsNullOrEmpty(e.PropertyName) == true) { return; }

            String propertyName = e.PropertyName;
            switch (propertyName)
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
        /// Equal only if the base check passes, both objects are this type, and IP address and port
        /// match. MAC, web page port and protocol are not compared, so two devices at the same
        /// address and port with different MACs are equal.
        /// </summary>
        protected override Boolean Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            String mName = "::Equals";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            if (base.Equals(a, b) == false) {
                return false;
            }

            PriletraSystemsNetworkDevice device_1 = a as PriletraSystemsNetworkDevice;
            PriletraSystemsNetworkDevice device_2 = b as PriletraSystemsNetworkDevice;
            if (device_1 == null || device_2 == null) {
                return false;
            }

            if (device_1.RemoteIpAddress != device_2.RemoteIpAddress) {
                return false;
            }

            if (device_1.RemotePort != device_2.RemotePort) {
                return false;
            }            

            return true;
        }

        protected override void ParseXml(X.XmlReader reader)
        {
            String mName = "::ParseXml";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            String xmlText = String.Empty;

            // Called once per element. Names not handled here fall through to the base parser.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = base.GetXmlText(reader);
                    Debugging.TRACE_EVENT(DIAG.TraceEventType.Information, DebugLevels.Lvl8_NetworkSockets, className + mName + ": " + reader.Name + ": " + MacAddress);
                    break;

                case XML_WebPagePort:
                    xmlText = base.GetXmlText(reader);
                    // Int32.Parse throws FormatException on non-numeric text, and that exception
                    // leaves this method.
                    WebPagePort = Int32.Parse(xmlText);
                    Debugging.TRACE_EVENT(DIAG.TraceEventType.Information, DebugLevels.Lvl8_NetworkSockets, className + mName + ": " + reader.Name + ": " + xmlText);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            String mName = "::ToHashtable";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            base.ToHashtable(hashtable);            
            // Hashtable.Add throws ArgumentException if the key already exists, so these names
            // must not also be added by the base. WebPagePort is stored as a boxed Int32.
            hashtable.Add(PriletraSystemsNetworkDevice.XML_MacAddress, MacAddress);
            hashtable.Add(PriletraSystemsNetworkDevice.XML_WebPagePort, WebPagePort);
        }

        /// <summary>
        /// Handles one entry at a time. A key that isn't a string makes the cast throw
        /// InvalidCastException, and the MacAddress value must be a string or null.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String mName = "::FromHashtable";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            String entryKey = (String)entry.Key;
            switch (entryKey)
            {
                case PriletraSystemsNetworkDevice.XML_MacAddress:
                    this.MacAddress = (String)entry.Value;
                    break;

                case PriletraSystemsNetworkDevice.XML_WebPagePort:
                    // Converts the stored value, so a boxed Int32, such as the one written by
                    // ToHashtable, or a boxed Double is accepted.
                    this.WebPagePort = Convert.ToInt32(entry.Value);
                    break;
                
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion
    }
}
