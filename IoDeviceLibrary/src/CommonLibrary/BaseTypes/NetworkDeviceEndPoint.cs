using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// IP end point of a network device: an IPEndPoint that also keeps the address as text, parses
    /// "address:port" and "scheme://address:port" strings and reads and writes itself as XML or as a
    /// hashtable.
    /// </summary>
    [ComVisible(false)]
    public class NetworkDeviceEndPoint : IPEndPoint
    {
        private const string className = "NetworkDeviceEndPoint";
        protected const string XML_IpAddress = "IpAddress";
        protected const string XML_Port = "Port";

        /// <summary>False until an address is given, so an empty end point reads as an empty address.</summary>
        private bool addressSet;

        /// <summary>The address as text; an empty string when no address was given.</summary>
        public string AddressString
        {
            get
            {
                if (!addressSet && IPAddress.Any.Equals(Address))
                {
                    return string.Empty;
                }
                return Address.ToString();
            }
            set
            {
                // Null or "" returns the end point to the unset state, so AddressString reads ""
                // again.
                if (string.IsNullOrEmpty(value))
                {
                    Address = IPAddress.Any;
                    addressSet = false;
                    return;
                }
                // ParseAddress throws before anything is assigned, so a failed lookup leaves
                // Address and addressSet as they were.
                Address = ParseAddress(value);
                addressSet = true;
            }
        }

        public NetworkDeviceEndPoint()
            : base(IPAddress.Any, 0)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::NetworkDeviceEndPoint()");
        }

        public NetworkDeviceEndPoint(IPAddress address, int port)
            : base(address, port)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::NetworkDeviceEndPoint(IPAddress, int)");
            addressSet = true;
        }

        public NetworkDeviceEndPoint(string address, int port)
            : base(IPAddress.Any, port)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::NetworkDeviceEndPoint(string, int)");
            AddressString = address;
        }

        /// <summary>
        /// Parses "address", "address:port" or "scheme://address:port[/path]", for example
        /// "udp://239.1.1.1:5004". Throws FormatException when the address is not valid.
        /// </summary>
        public static NetworkDeviceEndPoint Parse(string value)
        {
            const string methodName = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + methodName + ": " + value);

            if (string.IsNullOrWhiteSpace(value))
            {
                throw new FormatException(className + methodName + ": empty end point");
            }
            string text = value.Trim();
            int schemeEnd = text.IndexOf("://", StringComparison.Ordinal);
            if (schemeEnd >= 0)
            {
                text = text.Substring(schemeEnd + 3);
            }
            int pathStart = text.IndexOf('/');
            if (pathStart >= 0)
            {
                text = text.Substring(0, pathStart);
            }
            // Without a colon the port stays 0.
            int port = 0;
            // The last colon is the port separator. IPv6 text is split wrongly here, but the
            // family check below rejects it anyway.
            int colon = text.LastIndexOf(':');
            if (colon >= 0)
            {
                port = int.Parse(text.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture);
                text = text.Substring(0, colon);
            }
            // MinPort and MaxPort come from IPEndPoint: 0 and 65535.
            if ((port < MinPort) || (port > MaxPort))
            {
                throw new FormatException(className + methodName + ": invalid port in " + value);
            }
            IPAddress address;
            // Unlike AddressString, Parse does no DNS lookup, so host names are rejected. Only
            // IPv4 is accepted.
            if (!IPAddress.TryParse(text, out address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new FormatException(className + methodName + ": invalid address in " + value);
            }
            return new NetworkDeviceEndPoint(address, port);
        }

        /// <summary>Writes the address and port elements into the element the caller opened.</summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::WriteXml");
            // An unset address is written as an empty element, which reads back as unset.
            writer.WriteElementString(XML_IpAddress, AddressString);
            // Invariant culture matches the int.Parse in ParseXmlValue.
            writer.WriteElementString(XML_Port, Port.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads the child elements of the element the reader stands on, up to its end element.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::ReadXml");
            // This skips the declaration, whitespace and comments so the reader stands on the
            // element itself.
            reader.MoveToContent();
            // A self-closing element has no end element to wait for. Reading on would consume the
            // nodes that follow it.
            if (reader.IsEmptyElement)
            {
                return;
            }
            // Depth and name are recorded so that a nested child with the same name does not end
            // the loop early.
            int depth = reader.Depth;
            string endElementName = reader.Name;
            while (reader.Read())
            {
                if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == depth) && (reader.Name == endElementName))
                {
                    return;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    string name = reader.Name;
                    // An empty child such as <Port/> yields "", which ParseXmlValue then handles
                    // like any other text.
                    string text = reader.IsEmptyElement ? string.Empty : reader.ReadElementContentAsString();
                    ParseXmlValue(name, text);
                }
            }
        }

        /// <summary>Sets the member named by an element or a hashtable key.</summary>
        protected virtual void ParseXmlValue(string name, string text)
        {
            // Unknown names fall through and are ignored at this level.
            switch (name)
            {
                case XML_IpAddress:
                    // An empty text resets the address to unset.
                    AddressString = text;
                    break;
                case XML_Port:
                    // The IPEndPoint.Port setter throws ArgumentOutOfRangeException outside
                    // 0..65535, and empty text throws FormatException.
                    Port = int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    break;
            }
        }

        public virtual Hashtable ToHashtable()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::ToHashtable");
            Hashtable hashtable = new Hashtable();
            hashtable.Add(XML_IpAddress, AddressString);
            hashtable.Add(XML_Port, Port);
            return hashtable;
        }

        public virtual void FromHashtable(Hashtable hashtable)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::FromHashtable");
            // A null table leaves the end point unchanged.
            if (hashtable == null)
            {
                return;
            }
            foreach (DictionaryEntry entry in hashtable)
            {
                // Values go through text so they share the XML parsing rules. A null value becomes
                // "", and a non-string key throws InvalidCastException.
                ParseXmlValue((string)entry.Key, Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Resolves a host name when the text is not a dotted address.</summary>
        private static IPAddress ParseAddress(string value)
        {
            IPAddress address;
            // Text already in address form needs no lookup.
            if (IPAddress.TryParse(value, out address))
            {
                return address;
            }
            // This takes the first IPv4 address in the order DNS returns them and skips IPv6. An
            // unknown host throws SocketException from Dns.
            foreach (IPAddress hostAddress in Dns.GetHostAddresses(value))
            {
                if (hostAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    return hostAddress;
                }
            }
            throw new FormatException(className + "::ParseAddress: no IPv4 address for " + value);
        }
    }
}
