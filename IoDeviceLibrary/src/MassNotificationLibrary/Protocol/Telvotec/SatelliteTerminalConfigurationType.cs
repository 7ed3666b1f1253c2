/*
 * Holds one satellite terminal's configuration values and moves them between XML, a Hashtable and
 * a table of differences. WriteXml and ParseXml handle XML, and ParseXml sets one field per call,
 * chosen by the reader's current element name. ToHashtable and FromHashtable use a Hashtable keyed
 * by the same element names. GetDifferences builds a table of only the fields that differ from
 * another instance. Every constructor first calls initializeProperties, so any field not given a
 * value starts at a fixed default, and Equals and GetHashCode compare instances by field values
 * rather than by reference.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [XmlRoot(ElementName = "SatVersion")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SatelliteTerminalConfigurationType : JsonSerializableBase
    {
        private const string className = "SatelliteTerminalConfigurationType";

        /// <summary>
        /// Public element name for the whole configuration; the private names below also serve as
        /// Hashtable keys.
        /// </summary>
        public const string XML_SatelliteTerminalConfiguration = "SatelliteTerminalConfiguration";
        private const string XML_SatelliteTerminalVersion = "SatVersion";
        private const string XML_ConfigFlags = "ConfigFlags";
        private const string XML_ControlPort = "ControlPort";
        private const string XML_PdpAddress = "PdpAddr";
        private const string XML_Latitude = "Latitude";
        private const string XML_Longitude = "Longitude";
        private const string XML_Altitude = "Altitude";
        private const string XML_FtiNumber = "FtiNum";
        private const string XML_SwVersion = "SwVer";
        private const string XML_ManufacturerId = "ManufacturerId";
        private const string XML_ModelId = "ModelId";
        private const string XML_SerialNumber = "SerialNumber";
        private const string XML_WifiSsid = "WifiSsid";
        private const string XML_WifiPassword = "WifiPassword";

        /// <summary>
        /// WriteXml, ParseXml and both Hashtable methods use these same constants, so renaming one
        /// element changes every form at once.
        /// </summary>
        [XmlElement(ElementName = XML_ManufacturerId, IsNullable = false)]
        public SatelliteTerminalManufacturerIdType ManufacturerId { get; set; }

        [XmlElement(ElementName = XML_ModelId, IsNullable = false)]
        public SatelliteTerminalModelIdType ModelId { get; set; }

        /// <summary>
        /// A raw flag word: ToString shows it in hex, while XML and the Hashtables carry it in
        /// decimal.
        /// </summary>
        [XmlElement(ElementName = XML_ConfigFlags, IsNullable = false)]
        public ushort ConfigFlags { get; set; }

        [XmlElement(ElementName = XML_ControlPort, IsNullable = false)]
        public ushort ControlPort { get; set; }

        /// <summary>
        /// Starts as IPAddress.Any, and equals and GetDifferences compare it by value.
        /// </summary>
        [XmlElement(ElementName = XML_PdpAddress, IsNullable = false)]
        public IPAddress PdpAddress { get; set; }

        [XmlElement(ElementName = XML_Latitude, IsNullable = false)]
        public double Latitude { get; set; }

        [XmlElement(ElementName = XML_Longitude, IsNullable = false)]
        public double Longitude { get; set; }

        [XmlElement(ElementName = XML_Altitude, IsNullable = false)]
        public double Altitude { get; set; }

        [XmlElement(ElementName = XML_FtiNumber, IsNullable = false)]
        public uint FtiNumber { get; set; }

        [XmlElement(ElementName = XML_SwVersion, IsNullable = false)]
        public string SwVersion { get; set; }

        [XmlElement(ElementName = XML_WifiSsid, IsNullable = false)]
        public string WifiSsid { get; set; }

        [XmlElement(ElementName = XML_WifiPassword, IsNullable = false)]
        public string WifiPassword { get; set; }

        /// <summary>
        /// Every field holds the value that initializeProperties assigns.
        /// </summary>
        public SatelliteTerminalConfigurationType()
            : base()
        {
            string _METHOD_NAME = "::SatelliteTerminalConfigurationType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            initializeProperties();
        }

        /// <summary>
        /// Assigns each argument as given, with no range checks. pdpAddress needs to be non-null,
        /// because WriteXml and ToHashtable call PdpAddress.ToString().
        /// </summary>
        public SatelliteTerminalConfigurationType(
                SatelliteTerminalManufacturerIdType manufacturerId,
                SatelliteTerminalModelIdType modelId,
                ushort configFlags,
                ushort controlPort,
                IPAddress pdpAddress,
                double latitude,
                double longitude,
                double altitude,
                uint ftiNumber,
                string swVersion,
                string wifiSsid,
                string wifiPassword
            )
        {
            string _METHOD_NAME = "::SatelliteTerminalConfigurationType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            initializeProperties();

            this.ManufacturerId = manufacturerId;
            this.ModelId = modelId;
            this.ConfigFlags = configFlags;
            this.ControlPort = controlPort;
            this.PdpAddress = pdpAddress;
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Altitude = altitude;
            this.FtiNumber = ftiNumber;
            this.SwVersion = swVersion;
            this.WifiSsid = wifiSsid;
            this.WifiPassword = wifiPassword;
        }

        /// <summary>
        /// Copies every field, and a null source leaves the defaults in place. PdpAddress is copied
        /// by reference, so both instances share one IPAddress object; the other fields are values
        /// or immutable strings.
        /// </summary>
        public SatelliteTerminalConfigurationType(SatelliteTerminalConfigurationType details)
            : base()
        {
            string _METHOD_NAME = "::SatelliteTerminalConfigurationType(SatelliteTerminalConfigurationType)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            initializeProperties();

            if (details == null)
            {
                return;
            }

            this.ManufacturerId = details.ManufacturerId;
            this.ModelId = details.ModelId;
            this.ConfigFlags = details.ConfigFlags;
            this.ControlPort = details.ControlPort;
            this.PdpAddress = details.PdpAddress;
            this.Latitude = details.Latitude;
            this.Longitude = details.Longitude;
            this.Altitude = details.Altitude;
            this.FtiNumber = details.FtiNumber;
            this.SwVersion = details.SwVersion;
            this.WifiSsid = details.WifiSsid;
            this.WifiPassword = details.WifiPassword;
        }

        public SatelliteTerminalConfigurationType Clone()
        {
            string _METHOD_NAME = "::Clone";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            // Goes through the copy constructor, so the clone shares PdpAddress with the original.
            return new SatelliteTerminalConfigurationType(this);
        }

        public override string ToString()
        {
            string _METHOD_NAME = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            // ConfigFlags is printed in hex with at least two digits: 10 gives 0x0A and 0x1234
            // stays 0x1234.
            return
                "ManufacturerId: " + ManufacturerId.ToString() +
                ", ModelId: " + ModelId.ToString() +
                ", ConfigFlags: 0x" + ConfigFlags.ToString("X02") +
                ", ControlPort: " + ControlPort +
                ", PdpAddress: " + PdpAddress +
                ", Latitude: " + Latitude +
                ", Longitude: " + Longitude +
                ", Altitude: " + Altitude +
                ", FtiNumber: " + FtiNumber +
                ", SwVersion: " + SwVersion +
                ", WifiSsid: " + WifiSsid +
                ", WifiPassword: " + WifiPassword;
        }

        /// <summary>
        /// A non-null object of another type counts as unequal; a matching instance goes to the
        /// shared field-by-field comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            string _METHOD_NAME = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            if (obj == null)
            {
                return false;
            }

            SatelliteTerminalConfigurationType b = obj as SatelliteTerminalConfigurationType;
            if (b == null)
            {
                return false;
            }

            return equals(this, b);
        }

        /// <summary>
        /// This typed overload skips the type test, treats null as unequal, and otherwise gives the
        /// same result as Equals(object).
        /// </summary>
        public virtual bool Equals(SatelliteTerminalConfigurationType value)
        {
            string _METHOD_NAME = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        public override int GetHashCode()
        {
            string _METHOD_NAME = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            // XORs only four fields, all of which equals also compares, so equal instances always
            // hash alike. Instances that differ only in other fields collide.
            return ManufacturerId.GetHashCode() ^ ModelId.GetHashCode() ^ ControlPort.GetHashCode() ^ FtiNumber.GetHashCode();
        }

        /// <summary>
        /// Writes every field as text in a fixed order. Both enums are written as their numeric
        /// byte values, for example a ManufacturerId with value 3 becomes "3", which matches the
        /// byte.Parse in ParseXml. The doubles use the current culture's format, as double.Parse
        /// does when reading back, so a file written under one decimal separator may not parse
        /// under another.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string _METHOD_NAME = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            WriteString(writer, XML_ManufacturerId, ((byte)ManufacturerId).ToString());
            WriteString(writer, XML_ModelId, ((byte)ModelId).ToString());
            WriteString(writer, XML_ConfigFlags, ConfigFlags.ToString());
            WriteString(writer, XML_ControlPort, ControlPort.ToString());
            WriteString(writer, XML_PdpAddress, PdpAddress.ToString());
            WriteString(writer, XML_Latitude, Latitude.ToString());
            WriteString(writer, XML_Longitude, Longitude.ToString());
            WriteString(writer, XML_Altitude, Altitude.ToString());
            WriteString(writer, XML_FtiNumber, FtiNumber.ToString());
            WriteString(writer, XML_SwVersion, SwVersion);
            WriteString(writer, XML_WifiSsid, WifiSsid);
            WriteString(writer, XML_WifiPassword, WifiPassword);
        }

        /// <summary>
        /// Maps each element name whose field differs from data to this instance's value; an empty
        /// table means no differences.
        /// </summary>
        public Hashtable GetDifferences(SatelliteTerminalConfigurationType data)
        {
            string _METHOD_NAME = "::GetDifferences";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            // A null comparison target reports every field, through ToHashtable.
            if (data == null)
            {
                return this.ToHashtable();
            }

            // Values here keep their runtime types: enum values and an IPAddress object.
            // ToHashtable instead stores bytes and an address string, so code that reads both
            // tables must accept either form.
            Hashtable hashtable = new Hashtable();
            if (ManufacturerId != data.ManufacturerId)
            {
                hashtable.Add(XML_ManufacturerId, ManufacturerId);
            }
            if (ModelId != data.ModelId)
            {
                hashtable.Add(XML_ModelId, ModelId);
            }
            if (ConfigFlags != data.ConfigFlags)
            {
                hashtable.Add(XML_ConfigFlags, ConfigFlags);
            }
            if (ControlPort != data.ControlPort)
            {
                hashtable.Add(XML_ControlPort, ControlPort);
            }
            // Value comparison, so equal addresses held in separate objects are no difference.
            if (!object.Equals(PdpAddress, data.PdpAddress))
            {
                hashtable.Add(XML_PdpAddress, PdpAddress);
            }
            if (Latitude != data.Latitude)
            {
                hashtable.Add(XML_Latitude, Latitude);
            }
            if (Longitude != data.Longitude)
            {
                hashtable.Add(XML_Longitude, Longitude);
            }
            if (Altitude != data.Altitude)
            {
                hashtable.Add(XML_Altitude, Altitude);
            }
            if (FtiNumber != data.FtiNumber)
            {
                hashtable.Add(XML_FtiNumber, FtiNumber);
            }
            // String inequality compares text, so null and an empty string count as a difference.
            if (SwVersion != data.SwVersion)
            {
                hashtable.Add(XML_SwVersion, this.SwVersion);
            }
            if (WifiSsid != data.WifiSsid)
            {
                hashtable.Add(XML_WifiSsid, WifiSsid);
            }
            if (WifiPassword != data.WifiPassword)
            {
                hashtable.Add(XML_WifiPassword, WifiPassword);
            }
            return hashtable;
        }

        /// <summary>
        /// Sets only the field named by the current element, so a field whose element is absent
        /// keeps its current value. Malformed text makes the parse calls throw, and nothing here
        /// catches it.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string _METHOD_NAME = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            string xmlText = String.Empty;

            switch (reader.Name)
            {
                case XML_ManufacturerId:
                    xmlText = GetXmlText(reader);
                    // Casting to the enum accepts any value from 0 to 255, even one with no named
                    // member; text above 255 makes byte.Parse throw OverflowException.
                    ManufacturerId = (SatelliteTerminalManufacturerIdType)byte.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_ModelId:
                    xmlText = GetXmlText(reader);
                    ModelId = (SatelliteTerminalModelIdType)byte.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_ConfigFlags:
                    xmlText = GetXmlText(reader);
                    ConfigFlags = ushort.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_ControlPort:
                    xmlText = GetXmlText(reader);
                    ControlPort = ushort.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_PdpAddress:
                    xmlText = GetXmlText(reader);
                    // Throws FormatException for text that is not a valid address.
                    PdpAddress = IPAddress.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_Latitude:
                    xmlText = GetXmlText(reader);
                    Latitude = double.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_Longitude:
                    xmlText = GetXmlText(reader);
                    Longitude = double.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_Altitude:
                    xmlText = GetXmlText(reader);
                    Altitude = double.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_FtiNumber:
                    xmlText = GetXmlText(reader);
                    // uint.Parse rejects negative text and values above 4294967295.
                    FtiNumber = uint.Parse(xmlText);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_SwVersion:
                    xmlText = GetXmlText(reader);
                    SwVersion = xmlText;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_WifiSsid:
                    xmlText = GetXmlText(reader);
                    WifiSsid = xmlText;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name + ": " + xmlText);
                    break;

                case XML_WifiPassword:
                    xmlText = GetXmlText(reader);
                    WifiPassword = xmlText;
                    // Only the element name is traced, so the password text stays out of the log.
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME + ": " + reader.Name);
                    break;

                default:
                    // Unknown elements are logged as errors, and no field changes.
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + _METHOD_NAME + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Adds every field under its element name. Enums are stored as bytes and PdpAddress as its
        /// string form, so the table holds only numbers and strings. The table must not already
        /// hold any of these keys, because Hashtable.Add throws on a duplicate key.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string _METHOD_NAME = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            hashtable.Add(XML_ManufacturerId, (byte)ManufacturerId);
            hashtable.Add(XML_ModelId, (byte)ModelId);
            hashtable.Add(XML_ConfigFlags, ConfigFlags);
            hashtable.Add(XML_ControlPort, ControlPort);
            hashtable.Add(XML_PdpAddress, PdpAddress.ToString());
            hashtable.Add(XML_Latitude, Latitude);
            hashtable.Add(XML_Longitude, Longitude);
            hashtable.Add(XML_Altitude, Altitude);
            hashtable.Add(XML_FtiNumber, FtiNumber);
            hashtable.Add(XML_SwVersion, this.SwVersion);
            hashtable.Add(XML_WifiSsid, WifiSsid);
            hashtable.Add(XML_WifiPassword, WifiPassword);
        }

        /// <summary>
        /// Sets the one field named by entry.Key. Each numeric entry must be boxed as a double,
        /// because the (double) unboxing throws InvalidCastException for any other boxed type.
        /// Values are then narrowed by cast, so 502.0 becomes ControlPort 502 and 3.7 becomes 3.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string _METHOD_NAME = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            // A key that is not a string throws InvalidCastException here.
            string id = (string)entry.Key;

            switch (id)
            {
                case XML_ManufacturerId:
                    ManufacturerId = (SatelliteTerminalManufacturerIdType)(byte)((double)entry.Value);
                    break;

                case XML_ModelId:
                    ModelId = (SatelliteTerminalModelIdType)(byte)((double)entry.Value);
                    break;

                case XML_ConfigFlags:
                    ConfigFlags = (ushort)((double)entry.Value);
                    break;

                case XML_ControlPort:
                    ControlPort = (ushort)((double)entry.Value);
                    break;

                case XML_PdpAddress:
                    // A null value or malformed address text makes IPAddress.Parse throw.
                    PdpAddress = IPAddress.Parse((string)entry.Value);
                    break;

                case XML_Latitude:
                    Latitude = (double)entry.Value;
                    break;

                case XML_Longitude:
                    Longitude = (double)entry.Value;
                    break;

                case XML_Altitude:
                    Altitude = (double)entry.Value;
                    break;

                case XML_FtiNumber:
                    FtiNumber = (uint)((double)entry.Value);
                    break;

                case XML_SwVersion:
                    SwVersion = (string)entry.Value;
                    break;

                case XML_WifiSsid:
                    WifiSsid = (string)entry.Value;
                    break;

                case XML_WifiPassword:
                    WifiPassword = (string)entry.Value;
                    break;

                default:
                    // Unknown keys are logged and ignored.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + _METHOD_NAME);
                    break;
            }
        }

        private void initializeProperties()
        {
            string _METHOD_NAME = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            this.ManufacturerId = SatelliteTerminalManufacturerIdType.none;
            this.ModelId = SatelliteTerminalModelIdType.unknown;
            this.ConfigFlags = 0x0000;
            this.ControlPort = 0;
            this.PdpAddress = IPAddress.Any;
            this.Latitude = 0.0;
            this.Longitude = 0.0;
            this.Altitude = 0.0;
            this.FtiNumber = 0;
            this.SwVersion = string.Empty;
            this.WifiSsid = string.Empty;
            this.WifiPassword = string.Empty;
        }

        /// <summary>
        /// Compares field by field in declaration order and returns false at the first mismatch.
        /// </summary>
        private bool equals(SatelliteTerminalConfigurationType a, SatelliteTerminalConfigurationType b)
        {
            string _METHOD_NAME = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (a.ManufacturerId != b.ManufacturerId)
            {
                return false;
            }

            if (a.ModelId != b.ModelId)
            {
                return false;
            }

            if (a.ConfigFlags != b.ConfigFlags)
            {
                return false;
            }

            if (a.ControlPort != b.ControlPort)
            {
                return false;
            }

            // Value comparison, so equal addresses held in separate objects match.
            if (!object.Equals(a.PdpAddress, b.PdpAddress))
            {
                return false;
            }

            // Doubles are compared with !=, so a NaN coordinate makes an instance unequal even to
            // itself, because NaN != NaN is true.
            if (a.Latitude != b.Latitude)
            {
                return false;
            }

            if (a.Longitude != b.Longitude)
            {
                return false;
            }

            if (a.Altitude != b.Altitude)
            {
                return false;
            }

            if (a.FtiNumber != b.FtiNumber)
            {
                return false;
            }

            // String fields compare by text, so null and an empty string differ here too.
            if (a.SwVersion != b.SwVersion)
            {
                return false;
            }

            if (a.WifiSsid != b.WifiSsid)
            {
                return false;
            }

            if (a.WifiPassword != b.WifiPassword)
            {
                return false;
            }

            return true;
        }
    }
}
