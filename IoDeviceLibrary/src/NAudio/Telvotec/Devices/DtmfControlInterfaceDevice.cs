/*
 * Describes a network control device that talks through a DTMF interface port and persists its own
 * MAC address and web page port through XML and hashtable round trips. The remote connection
 * settings are not stored here: those properties forward to the InterfacePort when it implements
 * IInterfaceDtmfControl, and return fixed fallback values otherwise. InitializeProperties makes
 * sure a live port exists before it pushes defaults into it. Connect moves ConnectionState through
 * connecting to connected or failed. Property changes raised by the port are re-raised by the
 * device under the same names.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using NAudio.Telvotec.IO;

namespace NAudio.Telvotec.Devices
{
    [Serializable, ComVisible(false)]
    [XmlRoot(DtmfControlInterfaceDevice.className)]
    public class DtmfControlInterfaceDevice : ControlInterfaceDevice, IDtmfControlInterfaceDevice
    {
        #region constant, readonly and static field definitions

        private const string className = "DtmfControlInterfaceDevice";

        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

        /// <summary>
        /// transmit and receive socket timeout on DtmfChannel in milliseconds.
        /// </summary>
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;

        /// <summary>
        /// transmit socket buffer size on DtmfChannel in bytes.
        /// </summary>
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        private const string DEFAULT_DEVICE_DESCRIPTION = "generic network control device";

        #endregion

        #region protected xml Element name constants

        protected const string XML_MacAddress = "MacAddress";
        protected const string XML_WebPagePort = "WebPagePort";

        #endregion

        #region public properties
        [XmlIgnore()]
        protected IInterfaceDtmfControl DtmfChannel
        {
            // Null when no port is set or when the port does not implement IInterfaceDtmfControl,
            // so every forwarding property below checks for it.
            get { return (InterfacePort as IInterfaceDtmfControl); }
        }

        private string macAddress;

        [XmlElement(ElementName = XML_MacAddress, IsNullable = false)]
        public string MacAddress
        {
            get { return macAddress; }
            set
            {
                // Only a real change updates the field and raises PropertyChanged named after the
                // XML element, so assigning the same value again is silent.
                if (macAddress != value)
                {
                    macAddress = value;
                    OnPropertyChanged(XML_MacAddress);
                }
            }
        }
        #region webPagePort
        private int webPagePort;

        [XmlElement(ElementName = XML_WebPagePort, IsNullable = false)]
        public virtual int WebPagePort
        {
            get { return (webPagePort); }
            set
            {
                if (webPagePort != value)
                {
                    webPagePort = value;
                    OnPropertyChanged(XML_WebPagePort);
                }
            }
        }
        #endregion webPagePort
        /// <summary>
        /// Not serialized, because the value lives in the channel: with no channel the getter
        /// yields null and the setter drops the value.
        /// </summary>
        [XmlIgnore()]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                if (DtmfChannel == null) return null;
                return DtmfChannel.RemoteEndPoint;
            }
            set { if (DtmfChannel != null) DtmfChannel.RemoteEndPoint = value; }
        }

        [XmlIgnore()]
        public virtual string RemoteIpAddress
        {
            get
            {
                // Fallbacks used without a channel are string.Empty here, 0 for the port, false
                // for Loopback, unknown for the protocol, and -1 for the timeout and buffer size.
                if (DtmfChannel == null) return string.Empty;
                return DtmfChannel.RemoteIpAddress;
            }
            set
            {
                if (DtmfChannel != null) DtmfChannel.RemoteIpAddress = value;
            }
        }

        [XmlIgnore()]
        public int RemotePort
        {
            get { if (DtmfChannel == null) return 0; return DtmfChannel.RemotePort; }
            set { if (DtmfChannel != null) DtmfChannel.RemotePort = value; }
        }

        [XmlIgnore()]
        protected bool Loopback
        {
            get { if (DtmfChannel == null) return false; return DtmfChannel.Loopback; }
        }

        [XmlIgnore()]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                if (DtmfChannel == null) return NetworkProtocolType.unknown;
                return DtmfChannel.NetworkProtocol;
            }
            set { if (DtmfChannel != null) DtmfChannel.NetworkProtocol = value; }
        }

        /// <summary>
        /// transmit and receive socket timeout on DtmfChannel in milliseconds.
        /// </summary>
        [XmlIgnore()]
        public int SocketTimeOut
        {
            get { if (DtmfChannel == null) return -1; return DtmfChannel.SocketTimeOut; }
            set { if (DtmfChannel != null) DtmfChannel.SocketTimeOut = value; }
        }

        /// <summary>
        /// transmit socket buffer size on DtmfChannel in bytes.
        /// </summary>
        [XmlIgnore()]
        public int SendBufferSize
        {
            get { if (DtmfChannel == null) return -1; return DtmfChannel.SendBufferSize; }
            set { if (DtmfChannel != null) DtmfChannel.SendBufferSize = value; }
        }

        #endregion public properties

        #region constructors and destructor

        public DtmfControlInterfaceDevice()
        {
            const string mn = "::DtmfControlInterfaceDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
        }

        public DtmfControlInterfaceDevice(IDtmfControlInterfaceDevice device)
            : base(device)
        {
            const string mn = "::DtmfControlInterfaceDevice(IControlInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            // The remote settings below pass through the forwarding setters, so they land only if
            // the port left by the base constructor implements IInterfaceDtmfControl and are
            // discarded otherwise. RemoteEndPoint is assigned after the address and port, so it is
            // applied last.
            MacAddress = device.MacAddress;
            WebPagePort = device.WebPagePort;
            RemoteIpAddress = device.RemoteIpAddress;
            RemotePort = device.RemotePort;
            RemoteEndPoint = device.RemoteEndPoint;
            NetworkProtocol = device.NetworkProtocol;
            SocketTimeOut = device.SocketTimeOut;
            SendBufferSize = device.SendBufferSize;
        }

        #endregion constructors and destructor

        #region public methods

        public virtual void Connect(string ipAddress, int port)
        {
            const string mn = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            // Preconditions are that a channel exists and is not already connected; each failure
            // throws before ConnectionState is changed.
            if (DtmfChannel == null) throw new NullReferenceException(className + mn + ": DtmfChannel == null");
            if (DtmfChannel.Connected) throw new InvalidOperationException(className + mn + ": DtmfChannel.Connected == true");

            ConnectionState = ConnectionStateType.Connecting;

            try
            {
                ((IInterfaceDtmf)DtmfChannel).Connect(ipAddress, port);
                // If Connect returns without the channel reporting Connected, ConnectionState
                // stays at Connecting.
                if (DtmfChannel.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception)
            {
                // Any failure marks the device Cannot_Connect, and the bare throw rethrows the
                // same exception with its stack intact.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw;
            }
        }

        public override void LoadOptionSettings()
        {
            const string mn = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_INITIALIZATION, className + mn);
            // Errors from the base loader are logged and swallowed, so InitializeProperties, which
            // calls this last, is not aborted by them.
            try
            {
                base.LoadOptionSettings();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DIAG_ERROR, className + mn + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            const string mn = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            // Appends the address, port and MAC address, comma-separated, to the base text.
            // Without a channel the address is empty and the port shows 0.
            return base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;
        }

        public virtual bool Equals(INetworkDevice value)
        {
            const string mn = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            // Returns false for a null argument or when this instance is not an INetworkDevice;
            // otherwise it defers to the two-argument comparison.
            if (value == null) return false;
            INetworkDevice target = this as INetworkDevice;
            if (target == null) return false;
            return Equals(target, value);
        }

        public override void WriteXml(XmlWriter writer)
        {
            const string mn = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            // Base elements are written first, then MacAddress and WebPagePort, which ParseXml
            // matches by element name.
            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        #endregion public methods

        #region protected methods

        protected override void InitializeProperties()
        {
            const string mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            base.InitializeProperties();
            // Defaults fill in only what is missing: the description only if it is empty, and a
            // new InterfaceDtmf only if the port is absent or disposed.
            if (string.IsNullOrEmpty(DeviceDescription)) DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceDtmf();
            }
            // Set after the port is ensured so that the forwarding setter has a port to reach.
            // This replaces any protocol an existing channel already had.
            NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;
            // Assigned to the field rather than the property, so no PropertyChanged is raised
            // during initialization.
            macAddress = string.Empty;
            ReadXmlEndElementName = className;
            LoadOptionSettings();
        }

        /// <summary>
        /// Two nulls are equal. Otherwise the address, MAC address, description and name must all
        /// match by ordinal string comparison, and ports and protocol are ignored. For example, the
        /// same address and MAC address with different DeviceName values gives false.
        /// </summary>
        protected bool Equals(INetworkDevice a, INetworkDevice b)
        {
            const string mn = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            if (a.RemoteIpAddress != b.RemoteIpAddress) return false;
            if (a.MacAddress != b.MacAddress) return false;
            if (a.DeviceDescription != b.DeviceDescription) return false;
            if (a.DeviceName != b.DeviceName) return false;
            return true;
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string mn = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            // Null arguments and empty names are ignored. The six remote settings are re-raised
            // from this device so that listeners on the device see changes made in the channel,
            // and any other name goes to the base handler.
            if (e == null) return;
            if (string.IsNullOrEmpty(e.PropertyName)) return;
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

        protected override void ParseXml(XmlReader reader)
        {
            const string mn = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            string text = string.Empty;
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_DEVICES, className + mn + ": " + reader.Name + ": " + MacAddress);
                    break;
                // int.Parse throws FormatException or OverflowException on text such as an empty
                // element, so bad input fails here. The text "8080" sets WebPagePort to 8080.
                case XML_WebPagePort: text = GetXmlText(reader); WebPagePort = int.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_DEVICES, className + mn + ": " + reader.Name + ": " + text);
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            const string mn = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            // Hashtable.Add throws ArgumentException if the base has already added either key.
            base.ToHashtable(hashtable);
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string mn = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_DEVICES, className + mn);
            string key = (string)entry.Key;
            switch (key)
            {
                case XML_MacAddress: MacAddress = (string)entry.Value; break;
                // The value must be a boxed double, because unboxing a boxed int with this cast
                // throws InvalidCastException. The fraction is truncated toward zero, so 8080.0
                // gives 8080 and 80.9 gives 80.
                case XML_WebPagePort: WebPagePort = (int)(double)entry.Value; break;
                default: base.FromHashtable(entry); break;
            }
        }

        #endregion protected methods
    }
}
