using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// A multicast group: its end point, a group name and whether the group is in use.
    /// </summary>
    [ComVisible(false)]
    public class MulticastEndPoint : NetworkDeviceEndPoint
    {
        /// <summary>
        /// Trace text prefix for this class. The XML element names below double as hashtable keys,
        /// so a rename changes both formats at once.
        /// </summary>
        private const string className = "MulticastEndPoint";
        private const string XML_Enabled = "Enabled";
        private const string XML_GroupName = "GroupName";

        public bool Enabled { get; set; }

        public string GroupName { get; set; }

        public MulticastEndPoint()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::MulticastEndPoint()");
            GroupName = string.Empty;
        }

        /// <summary>
        /// The base constructor may resolve a host name by DNS. It throws FormatException when no
        /// IPv4 address is found.
        /// </summary>
        public MulticastEndPoint(bool enabled, string groupName, string ipAddress, int port)
            : base(ipAddress, port)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::MulticastEndPoint(bool, string, string, int)");
            Enabled = enabled;
            // A null group name is stored as empty, the same as with the default constructor.
            GroupName = groupName ?? string.Empty;
        }

        public override void WriteXml(XmlWriter writer)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::WriteXml");
            // The base writes IpAddress and Port first. Element order does not matter on reading,
            // since ParseXmlValue dispatches by name.
            base.WriteXml(writer);
            // This writes "True" or "False", which bool.Parse reads back.
            writer.WriteElementString(XML_Enabled, Enabled.ToString());
            writer.WriteElementString(XML_GroupName, GroupName ?? string.Empty);
        }

        protected override void ParseXmlValue(string name, string text)
        {
            switch (name)
            {
                case XML_Enabled:
                    // An empty element arrives as "" and throws FormatException here.
                    Enabled = bool.Parse(text);
                    break;
                case XML_GroupName:
                    GroupName = text;
                    break;
                default:
                    // Names not handled here, such as IpAddress and Port, go to the base.
                    base.ParseXmlValue(name, text);
                    break;
            }
        }

        public override Hashtable ToHashtable()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::ToHashtable");
            Hashtable hashtable = base.ToHashtable();
            hashtable.Add(XML_Enabled, Enabled);
            // A null GroupName is added as null. FromHashtable turns it into "" through
            // Convert.ToString.
            hashtable.Add(XML_GroupName, GroupName);
            return hashtable;
        }
    }
}
