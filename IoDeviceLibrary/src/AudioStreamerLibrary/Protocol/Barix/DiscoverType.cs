/*
 * Turns a device discovery reply into a record of text fields and compares such records. The
 * XDocument constructor starts from the initializeProperties defaults, then copies each known
 * child element of the root into the matching property and logs any other child. The same
 * properties also carry XmlSerializer attributes for callers that deserialize instead. Equals,
 * GetHashCode and GetDifferences all work over the same eleven properties, which leave out
 * FirmwareType, so two replies that differ only in firmware type count as equal.
 */
using System.Collections;      // Hashtable()
using System.Xml.Linq;
using System.Xml.Serialization;  // XmlElement
using CommonLibrary;           // Debugging

namespace AudioStreamerLibrary.Protocol.Barix
{
    /// <summary>
    /// Maps a discovery reply from a streaming box, and keeps every field as the raw text the
    /// device sent. The XDocument constructor also accepts a TELVOTEC root, which the XmlRoot
    /// attribute alone would not accept.
    /// </summary>
    [XmlRoot("EXSTREAMER", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DiscoverType
    {
        private const string className = "DiscoverType";

        /// <summary>
        /// Alternate root name, checked only when no EXSTREAMER root is present.
        /// </summary>
        private const string XML_TELVOTEC = "TELVOTEC";
        
        /// <summary>
        /// Also the default ProductId set by initializeProperties.
        /// </summary>
        private const string XML_EXSTREAMER = "EXSTREAMER";
        private const string XML_HWTYPE = "HWTYPE";
        private const string XML_CODECTYPE = "CODECTYPE";
        private const string XML_SOFTWARE = "SOFTWARE";
        private const string XML_FIRMWARE = "FIRMWARE";
        private const string XML_FWVERSION = "FWVERSION";
        private const string XML_IP = "IP";
        private const string XML_MAC = "MAC";
        private const string XML_NAME = "NAME";
        private const string XML_SYNCIP = "SYNCIP";
        private const string XML_SYNCPORT = "SYNCPORT";
        private const string XML_TIME = "TIME";

        /// <summary>
        /// Holds the local name of the root element actually found, EXSTREAMER or TELVOTEC. It is
        /// excluded from XML mapping because it comes from the element name, not from a child
        /// element.
        /// </summary>
        [XmlIgnore]
        public string ProductId { get; private set; }
        /// <summary>
        /// IsNullable makes XmlSerializer write a null property as an element marked xsi:nil and
        /// read such an element back as null.
        /// </summary>
        [XmlElement(XML_HWTYPE, IsNullable = true)]
        public string HardwareType { get; set; }
        [XmlElement(XML_SOFTWARE, IsNullable = true)]
        public string Software { get; set; }
        [XmlElement(XML_CODECTYPE, IsNullable = true)]
        public string CodecType { get; set; }
        /// <summary>
        /// Not set by initializeProperties, so it stays null until a FIRMWARE element is read; it
        /// takes no part in Equals, GetHashCode or GetDifferences.
        /// </summary>
        [XmlElement(XML_FIRMWARE, IsNullable = true)]
        public string FirmwareType { get; set; }
        [XmlElement(XML_FWVERSION, IsNullable = true)]
        public string FirmwareVersion { get; set; }
        [XmlElement(XML_IP, IsNullable = true)]
        public string IpAddress { get; set; }
        [XmlElement(XML_MAC, IsNullable = true)]
        public string MacAddress { get; set; }
        [XmlElement(XML_NAME, IsNullable = true)]
        public string DeviceName { get; set; }
        [XmlElement(XML_SYNCIP, IsNullable = true)]
        public string SyncIp { get; set; }
        [XmlElement(XML_SYNCPORT, IsNullable = true)]
        public string SyncPort { get; set; }
        [XmlElement(XML_TIME, IsNullable = true)]
        public string Time { get; set; }

        /// <summary>
        /// Known FirmwareType values; nothing in this class compares against them.
        /// </summary>
        public const string FIRMWARE_TYPE_BARIX_STANDARD = "Barix Standard Firmware";
        public const string FIRMWARE_TYPE_BARIX_STREAMING_CLIENT = "Streaming Client";
        public const string FIRMWARE_TYPE_TELVOTEC_STREAMING_CLIENT = "TELVOTEC Streaming Client Firmware";
        public const string FIRMWARE_TYPE_TELVOTEC_CUSTOM = "TELVOTEC Custom Firmware";
        public const string FIRMWARE_TYPE_BARIX_SIP_CLIENT = "Barix SIP Client";
        public const string FIRMWARE_TYPE_UNKNOWN = "Unknown Firmware";

        /// <summary>
        /// XmlSerializer also calls this constructor, so deserialized objects start from these
        /// defaults and keep ProductId as EXSTREAMER, because that property is ignored by the
        /// mapping.
        /// </summary>
        public DiscoverType()
        {
            string methodId = "::DiscoverType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            initializeProperties();
        }

        /// <summary>
        /// Fills properties from the document root. When the root is neither EXSTREAMER nor
        /// TELVOTEC, the object keeps its defaults and only an error trace records it.
        /// </summary>
        public DiscoverType(XDocument xdoc)
        {
            string methodId = "::DiscoverType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            initializeProperties();

            // Parse the results
            XElement rootElement = xdoc.Element(XML_EXSTREAMER);
            // The lookup above uses a plain string name, which carries no XML namespace, so a
            // namespaced root matches neither name.
            if (rootElement == null)
            {
                // Some devices answer with a TELVOTEC root instead of EXSTREAMER, and both have
                // the same child layout.
                rootElement = xdoc.Element(XML_TELVOTEC);
                if (rootElement == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 0x0002,
                        className + methodId + ": rootElement == null");
                    return;
                }
            }
                
            // This overwrites the EXSTREAMER default, so a TELVOTEC device reports TELVOTEC here.
            ProductId = rootElement.Name.LocalName;

            // Children are matched by local name only, so a namespace on them is ignored. A
            // repeated element overwrites the earlier value, and Value joins all text inside the
            // element.
            foreach (XElement element in rootElement.Elements())
            {
                string name = element.Name.LocalName;
                switch (name)
                {
                    case XML_HWTYPE:
                        HardwareType = element.Value;
                        break;
                    case XML_CODECTYPE:
                        CodecType = element.Value;
                        break;
                    case XML_SOFTWARE:
                        Software = element.Value;
                        break;
                    case XML_FIRMWARE:
                        FirmwareType = element.Value;
                        break;
                    case XML_FWVERSION:
                        FirmwareVersion = element.Value;
                        break;
                    case XML_IP:
                        IpAddress = element.Value;
                        break;
                    case XML_MAC:
                        MacAddress = element.Value;
                        break;
                    case XML_NAME:
                        DeviceName = element.Value;
                        break;
                    case XML_SYNCIP:
                        SyncIp = element.Value;
                        break;
                    case XML_SYNCPORT:
                        SyncPort = element.Value;
                        break;
                    case XML_TIME:
                        Time = element.Value;
                        break;
                    // Unknown children are only logged, so extra fields from a device do not stop
                    // the parse.
                    default:
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 0x0008,
                            className + methodId + ": unknown discovery field: " + element.Name.LocalName);
                        break;
                }
            }
        }

        /// <summary>
        /// Joins a subset of the fields with commas: Software, CodecType, SyncIp and SyncPort are
        /// left out. Null fields, such as an unread FirmwareType, appear as empty text between the
        /// commas.
        /// </summary>
        public override string ToString()
        {
            string methodId = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            return ProductId + "," + HardwareType + ","
                + FirmwareType + "," + FirmwareVersion
                + "," + IpAddress + "," + MacAddress
                + "," + DeviceName + "," + Time;
        }

        /// <summary>
        /// Derived types pass the as-cast too, so the result depends only on the compared field
        /// values, not on the runtime type.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodId = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            if (obj == null)
            {
                return false;
            }

            DiscoverType data = obj as DiscoverType;

            if (data == null)
            {
                return false;
            }

            return equals(this, data);
        }

        /// <summary>
        /// Typed overload that does the same field comparison without a cast.
        /// </summary>
        public virtual bool Equals(DiscoverType value)
        {
            string methodId = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// This hashes the same fields that Equals compares, so two objects that Equals calls equal
        /// hash alike. Keep that in mind before changing fields of objects used as dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            string methodId = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            // unchecked lets the multiply-and-add wrap around on overflow instead of throwing.
            // Example of one step: hash 17 with a null first field becomes 17 * 31 + 0 = 527.
            unchecked
            {
                int hash = 17;
                // The array order fixes each field's weight, so the same text moved to a different
                // property gives a different hash.
                foreach (string field in new string[] { ProductId, Software, HardwareType, CodecType,
                    FirmwareVersion, IpAddress, MacAddress, DeviceName, SyncIp, SyncPort, Time })
                {
                    hash = hash * 31 + (field == null ? 0 : field.GetHashCode());
                }
                return hash;
            }
        }

        /// <summary>
        /// Returns a table mapping property name to this object's value for every compared field
        /// that differs from data; matching objects yield an empty table. Values come only from
        /// this side, and a null field is stored as a null value.
        /// </summary>
        public Hashtable GetDifferences(DiscoverType data)
        {
            string methodId = "::GetDifferences";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            Hashtable differences = new Hashtable();
            // A null argument is replaced by fresh defaults. The result then lists every field
            // that is not an empty string, plus ProductId when it is not EXSTREAMER.
            if (data == null)
            {
                data = new DiscoverType();
            }

            if (ProductId != data.ProductId)
            {
                differences.Add("ProductId", ProductId);
            }

            if (Software != data.Software)
            {
                differences.Add("Software", Software);
            }

            if (HardwareType != data.HardwareType)
            {
                differences.Add("HardwareType", HardwareType);
            }

            if (CodecType != data.CodecType)
            {
                differences.Add("CodecType", CodecType);
            }

            if (FirmwareVersion != data.FirmwareVersion)
            {
                differences.Add("FirmwareVersion", FirmwareVersion);
            }

            if (IpAddress != data.IpAddress)
            {
                differences.Add("IpAddress", IpAddress);
            }

            if (MacAddress != data.MacAddress)
            {
                differences.Add("MacAddress", MacAddress);
            }

            if (DeviceName != data.DeviceName)
            {
                differences.Add("DeviceName", DeviceName);
            }

            if (SyncIp != data.SyncIp)
            {
                differences.Add("SyncIp", SyncIp);
            }

            if (SyncPort != data.SyncPort)
            {
                differences.Add("SyncPort", SyncPort);
            }

            if (Time != data.Time)
            {
                differences.Add("Time", Time);
            }

            return differences;
        }

        /// <summary>
        /// The compared properties get empty strings rather than null, so with the XDocument
        /// constructor a missing element and an empty one end up with the same value and compare
        /// equal.
        /// </summary>
        private void initializeProperties()
        {
            string methodId = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            ProductId = XML_EXSTREAMER;
            Software = string.Empty;
            HardwareType = string.Empty;
            CodecType = string.Empty;
            FirmwareVersion = string.Empty;
            IpAddress = string.Empty;
            MacAddress = string.Empty;
            DeviceName = string.Empty;
            SyncIp = string.Empty;
            SyncPort = string.Empty;
            Time = string.Empty;
        }

        /// <summary>
        /// Uses the string equality operator, which is ordinal and case-sensitive, and stops at the
        /// first field that differs.
        /// </summary>
        private bool equals(DiscoverType a, DiscoverType b)
        {
            string methodId = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x0010, className + methodId);

            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a == null) || (b == null))
            {
                return false;
            }

            if (a.ProductId != b.ProductId)
            {
                return false;
            }

            if (a.Software != b.Software)
            {
                return false;
            }

            if (a.HardwareType != b.HardwareType)
            {
                return false;
            }

            if (a.CodecType != b.CodecType)
            {
                return false;
            }

            if (a.FirmwareVersion != b.FirmwareVersion)
            {
                return false;
            }

            if (a.IpAddress != b.IpAddress)
            {
                return false;
            }

            if (a.MacAddress != b.MacAddress)
            {
                return false;
            }

            if (a.DeviceName != b.DeviceName)
            {
                return false;
            }

            if (a.SyncIp != b.SyncIp)
            {
                return false;
            }

            if (a.SyncPort != b.SyncPort)
            {
                return false;
            }

            if (a.Time != b.Time)
            {
                return false;
            }

            return true;
        }
    }
}
