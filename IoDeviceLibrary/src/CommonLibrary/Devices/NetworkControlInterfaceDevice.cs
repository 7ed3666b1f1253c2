/*
 * Shows the settings of its control socket as device properties and keeps a MAC address and a web
 * page port of its own. Each socket-backed property forwards to ControlSocket; while there is
 * none, it returns a placeholder and ignores writes. InitializeProperties, which runs from the
 * base constructor, installs a socket control port when there is no usable port.
 * Connect(ipAddress, port) sets the remote address and then runs the inherited Connect sequence.
 * Equality with network devices and discovery responses, and the XML and hashtable forms, extend
 * the base ones with the MAC address and web page port.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A control device reached over a control socket: the socket settings of the port shown as
    /// device properties, the MAC address and web page port of the device, and Connect(ip, port).
    /// </summary>
    [XmlRoot("NetworkControlInterfaceDevice")]
    [ComVisible(false)]
    public class NetworkControlInterfaceDevice : ControlInterfaceDevice, INetworkControlDevice, INetworkSocketDevice
    {
        /// <summary>
        /// Prefix of the trace lines and the end element name for ReadXml.
        /// </summary>
        private const string className = "NetworkControlInterfaceDevice";
        /// <summary>
        /// These names are used as XML element names, hashtable keys and raised property names
        /// alike.
        /// </summary>
        protected const string XML_MacAddress = "MacAddress";
        protected const string XML_WebPagePort = "WebPagePort";

        private string macAddress;
        private int webPagePort;

        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            // With no ControlSocket, the getters return placeholders (unknown, -1, null or empty)
            // and the setters do nothing, so a value set before a socket exists is lost.
            get { return (ControlSocket == null) ? NetworkProtocolType.unknown : ControlSocket.NetworkProtocol; }
            set { if (ControlSocket != null) ControlSocket.NetworkProtocol = value; }
        }

        [XmlIgnore]
        public int SocketTimeOut
        {
            // -1 here means there is no socket, not a configured value.
            get { return (ControlSocket == null) ? -1 : ControlSocket.SocketTimeOut; }
            set { if (ControlSocket != null) ControlSocket.SocketTimeOut = value; }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get { return (ControlSocket == null) ? -1 : ControlSocket.SendBufferSize; }
            set { if (ControlSocket != null) ControlSocket.SendBufferSize = value; }
        }

        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return (ControlSocket == null) ? null : ControlSocket.RemoteEndPoint; }
            set { if (ControlSocket != null) ControlSocket.RemoteEndPoint = value; }
        }

        [XmlIgnore]
        public virtual string RemoteIpAddress
        {
            get { return (ControlSocket == null) ? string.Empty : ControlSocket.RemoteIpAddress; }
            set { if (ControlSocket != null) ControlSocket.RemoteIpAddress = value; }
        }

        [XmlIgnore]
        public virtual int RemotePort
        {
            get { return (ControlSocket == null) ? -1 : ControlSocket.RemotePort; }
            set { if (ControlSocket != null) ControlSocket.RemotePort = value; }
        }

        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            // Read-only: the local end is chosen by the socket, not set by the device.
            get { return (ControlSocket == null) ? null : ControlSocket.LocalEndPoint; }
        }

        [XmlElement(XML_MacAddress)]
        public virtual string MacAddress
        {
            get { return macAddress; }
            set
            {
                if (macAddress != value)
                {
                    macAddress = value;
                    OnPropertyChanged(XML_MacAddress);
                }
            }
        }

        [XmlElement(XML_WebPagePort)]
        public virtual int WebPagePort
        {
            get { return webPagePort; }
            set
            {
                if (webPagePort != value)
                {
                    webPagePort = value;
                    OnPropertyChanged(XML_WebPagePort);
                }
            }
        }

        public NetworkControlInterfaceDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::NetworkControlInterfaceDevice()");
        }

        public NetworkControlInterfaceDevice(INetworkControlDevice device)
            : base(device)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::NetworkControlInterfaceDevice(INetworkControlDevice)");
            // A null source keeps the defaults.
            if (device == null)
            {
                return;
            }
            // RemoteEndPoint takes effect only if a ControlSocket exists at this point; otherwise
            // its setter ignores it.
            MacAddress = device.MacAddress;
            WebPagePort = device.WebPagePort;
            RemoteEndPoint = device.RemoteEndPoint;
        }

        /// <summary>Connects the control socket to ipAddress:port.</summary>
        public virtual void Connect(string ipAddress, int port)
        {
            const string methodName = "::Connect(string, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + methodName);
            // Checks that a socket exists before checking whether it is open. An open socket
            // throws, so a live connection is never pointed at another address.
            if (ControlSocket == null)
            {
                throw new NullReferenceException(className + methodName + ": ControlSocket == null");
            }
            if (ControlSocket.Connected)
            {
                throw new InvalidOperationException(className + methodName + ": ControlSocket.Connected == true");
            }
            // The address is set before Connect, so the open uses the new endpoint.
            RemoteIpAddress = ipAddress;
            RemotePort = port;
            Connect();
        }

        public virtual bool Equals(INetworkDevice value)
        {
            if (value == null)
            {
                return false;
            }
            // Matches on address, MAC address, description and name; ports are ignored.
            return (RemoteIpAddress == value.RemoteIpAddress) && (MacAddress == value.MacAddress)
                && (DeviceDescription == value.DeviceDescription) && (DeviceName == value.DeviceName);
        }

        public virtual bool Equals(IDiscoveryResponse value)
        {
            if (value == null)
            {
                return false;
            }
            // Either of the response's ports can match. Example: with RemotePort 5000, a response
            // with ControlPort 4000 and StreamPort 5000 matches if the address and MAC address
            // match too.
            return (RemoteIpAddress == value.IpAddress) && ((RemotePort == value.ControlPort) || (RemotePort == value.StreamPort))
                && (MacAddress == value.MacAddress);
        }

        public override bool Equals(object obj)
        {
            // Kept as in the base, so equality through object stays name and description only, and
            // the hash stays consistent with it.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Appends the name, the remote address and the port to the base text; with no socket,
            // the tail reads ",Amp,,-1" for a device named Amp.
            return base.ToString() + "," + DeviceName + "," + RemoteIpAddress + "," + RemotePort.ToString();
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
            // Written as decimal text; ParseXml reads it back with int.Parse.
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InitializeProperties");
            // The base defaults come first, then the port, and then the end element name, which
            // replaces the base one.
            base.InitializeProperties();
            if ((InterfacePort == null) || InterfacePort.Disposed)
            {
                // Assigned through the property, so the new port gets this device as Parent and
                // its events are subscribed.
                InterfacePort = new InterfaceSocketControl();
            }
            InterfacePortType = InterfacePortTypes.socket_interface;
            macAddress = string.Empty;
            webPagePort = 0;
            ReadXmlEndElementName = className;
        }

        protected override void ParseXml(XmlReader reader)
        {
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    break;
                case XML_WebPagePort:
                    // int.Parse throws FormatException on empty or non-numeric text and
                    // OverflowException on a value outside the int range.
                    WebPagePort = int.Parse(GetXmlText(reader));
                    break;
                default:
                    // Every other element goes to the base, which handles name, description and
                    // port.
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            base.ToHashtable(hashtable);
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            switch ((string)entry.Key)
            {
                case XML_MacAddress:
                    MacAddress = (string)entry.Value;
                    break;
                case XML_WebPagePort:
                    // The boxed value is unboxed as a double and then truncated, so 8080.0 gives
                    // 8080; a boxed value of any other type throws InvalidCastException.
                    WebPagePort = (int)(double)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
    }
}
