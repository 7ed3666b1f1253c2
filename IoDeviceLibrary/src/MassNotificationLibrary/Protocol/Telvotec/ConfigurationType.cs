/*
 * Holds one device configuration record and converts it between objects, XML elements and
 * hashtable entries through the overrides that the JsonSerializableBase base class expects. The
 * private element-name constants are the shared key set: WriteXml and ParseXml use them as XML
 * element names, ToHashtable and FromHashtable use them as hashtable keys, and GetDifferences
 * reports changes under the same keys. Construction always goes through the parameterless
 * constructor first, so every instance starts from the same defaults before any arguments or
 * copied values are applied. Equality compares every field one by one, while GetHashCode mixes
 * only the two counts.
 */
using System;
using System.Configuration;
using System.Collections;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace MassNotificationLibrary.Protocol.Telvotec {
    /// <summary>
    /// Serialized with "Configuration" as the root element name and hidden from COM clients.
    /// </summary>
    [XmlRoot("Configuration")]
    [ComVisible(false)]
    public class ConfigurationType : JsonSerializableBase {

        #region Member Properties
        /// <summary>
        /// Current Configuration Flags
        /// </summary>
        [XmlElement(XML_ConfigFlags, IsNullable = false)]
        public ConfigFlagsType ConfigFlags { get; set; }

        /// <summary>
        /// Number of Amplifiers
        /// </summary>
        [XmlElement(XML_AmpCount, IsNullable = false)]
        public byte AmplifierCount { get; set; }

        /// <summary>
        /// Number of Drivers
        /// </summary>
        [XmlElement(XML_DriverCount, IsNullable = false)]
        public byte DriverCount { get; set; }

        /// <summary>
        /// Latitude of the TELVOTEC
        /// </summary>
        [XmlElement(XML_Latitude, IsNullable = false)]
        public double Latitude { get; set; }

        /// <summary>
        /// Longitude of the TELVOTEC
        /// </summary>
        [XmlElement(XML_Longitude, IsNullable = false)]
        public double Longitude { get; set; }

        /// <summary>
        /// Firmware Version or Beagle Bone Version
        /// </summary>
        [XmlElement(XML_FwVersion, IsNullable = false)]
        public string FwVersion { get; set; }

        /// <summary>
        /// Name of the TELVOTEC assigned by the User
        /// </summary>
        [XmlElement(XML_Name, IsNullable = false)]
        public string Name { get; set; }

        /// <summary>
        /// Serial Number of the TELVOTEC
        /// </summary>
        [XmlElement(XML_SerialNumber, IsNullable = false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The current 'Forward' Heading of the TELVOTEC
        /// </summary>
        [XmlElement(XML_Heading, IsNullable = false)]
        public double Heading { get; set; }

        /// <summary>
        /// Elevation
        /// </summary>
        [XmlElement(XML_Elevation, IsNullable = false)]
        public double Elevation { get; set; }

        /// <summary>
        /// Control Port
        /// </summary>
        [XmlElement(XML_ControlPort, IsNullable = false)]
        public int ControlPort { get; set; }

        /// <summary>
        /// Stream Port
        /// </summary>
        [XmlElement(XML_StreamPort, IsNullable = false)]
        public int StreamPort { get; set; }

        /// <summary>
        /// Web Page Port
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        /// <summary>
        /// Number of HotSpots. Device will only point to Host IP Addresses that don't match the network devices: Count - 1
        /// </summary>
        [XmlElement(XML_NicCount, IsNullable = false)]
        public int NicCount { get; set; }

        /// <summary>
        /// An bitmask of when a Driver should be muted. Each bit maps to a Driver number
        /// </summary>
        [XmlElement(XML_DriverMuteMask, IsNullable = false)]
        public UInt32 DriverMuteMask { get; set; }
        #endregion Member Properties


        #region XML Variables
        // Strings For XML Parsing
        public const string className = "ConfigurationType";
        /// <summary>
        /// Each constant below is both the XML element name and the hashtable key for one property,
        /// so renaming one changes the wire format of both the XML and the hashtable forms at once.
        /// </summary>
        private const string XML_ConfigFlags = "Flags";
        private const string XML_AmpCount = "AmpCount";
        private const string XML_DriverCount = "DriverCount";
        private const string XML_Latitude = "Latitude";
        private const string XML_Longitude = "Longitude";
        private const string XML_FwVersion = "FwVersion";
        private const string XML_Name = "Name";
        private const string XML_SerialNumber = "SerialNumber";
        private const string XML_Heading = "Heading";
        private const string XML_Elevation = "Elevation";
        /// <summary>
        /// The three port keys are abbreviated on the wire ("CPort", "SPort", "WPPort") even though
        /// the properties use full names.
        /// </summary>
        private const string XML_ControlPort = "CPort";
        private const string XML_StreamPort = "SPort";
        private const string XML_WebPagePort = "WPPort";
        /// <summary>
        /// Unlike the other keys, this one is public, so code outside the class can refer to the
        /// NicCount element or key by name.
        /// </summary>
        public const string XML_NicCount = "NicCount";
        private const string XML_DriverMuteMask = "DriverMuteMask";
        #endregion XML Variables


        #region Constructors
        /// <summary>
        /// Sets the baseline every other constructor relies on: zero counts and coordinates, empty
        /// strings instead of null, a fresh default flags object, and NicCount of 1.
        /// </summary>
        public ConfigurationType() {

            string methodName = "::ConfigurationType()";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // Assigned here so that every construction path, including the chained constructors,
            // carries the same end-element name for the base reader.
            ReadXmlEndElementName = className;
            ConfigFlags = new ConfigFlagsType();
            AmplifierCount = 0;
            DriverCount = 0;
            Latitude = 0.0;
            Longitude = 0.0;
            FwVersion = String.Empty;
            Name = String.Empty;
            SerialNumber = String.Empty;
            Heading = 0.0;
            Elevation = 0.0;
            ControlPort = 0;
            StreamPort = 0;
            WebPagePort = 0;
            // Starts at 1 rather than 0, so a configuration that never receives a NicCount element
            // or key still reports a single NIC.
            NicCount = 1;
            DriverMuteMask = 0;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so defaults are set first and then overwritten
        /// by the arguments; the trailing optional parameters take the same values as those
        /// defaults.
        /// </summary>
        public ConfigurationType( 
                ConfigFlagsValueType configFlags, 
                byte amplifierCount, 
                byte driverCount,
                double latitude,
                double longitude, 
                string fwVersion,
                string name,
                string serialNumber,
                int controlPort = 0,
                int streamPort = 0,
                int webPagePort = 0,
                int nicCount = 1,
                UInt32 driverMuteMask = 0,
                double heading = 0.0, 
                double elevation = 0.0 
            ) : this() {

            string methodName = "::ConfigurationType()";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // The flags enum value is cast to UInt16 to build the flags object, so only its low 16
            // bits reach ConfigFlagsRaw.
            ConfigFlags = new ConfigFlagsType( (UInt16) configFlags );
            AmplifierCount = amplifierCount;
            DriverCount = driverCount;
            Latitude = latitude;
            Longitude = longitude;
            FwVersion = fwVersion;
            Name = name;
            SerialNumber = serialNumber;
            ControlPort = controlPort;
            StreamPort = streamPort;
            WebPagePort = webPagePort;
            NicCount = nicCount;
            DriverMuteMask = driverMuteMask;
            Heading = heading;
            Elevation = elevation;
        }

        /// <summary>
        /// Copies every field from another configuration; on null it returns right after the
        /// chained constructor, leaving a default instance instead of throwing.
        /// </summary>
        public ConfigurationType( ConfigurationType configuration ) : this() {

            string methodName = "::ConfigurationType(ConfigurationType)";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            if (configuration == null) {
                return;
            }

            // The flags object is obtained through its own Clone rather than by sharing the
            // reference, while the strings are assigned directly, which is harmless because .NET
            // strings are immutable.
            ConfigFlags = configuration.ConfigFlags.Clone();
            AmplifierCount = configuration.AmplifierCount;
            DriverCount = configuration.DriverCount;
            Latitude = configuration.Latitude;
            Longitude = configuration.Longitude;
            FwVersion = configuration.FwVersion;
            Name = configuration.Name;
            SerialNumber = configuration.SerialNumber;
            ControlPort = configuration.ControlPort;
            StreamPort = configuration.StreamPort;
            WebPagePort = configuration.WebPagePort;
            NicCount = configuration.NicCount;
            DriverMuteMask = configuration.DriverMuteMask;
            Heading = configuration.Heading;
            Elevation = configuration.Elevation;
        }

        /// <summary>
        /// Produces a copy by calling the copy constructor, so any field added later must also be
        /// copied there or Clone will silently leave it at its default.
        /// </summary>
        public ConfigurationType Clone() {

            string methodName = "::Clone";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            return ( new ConfigurationType( this ) );
        }

        /// <summary>
        /// Builds a single-line summary for logs: coordinates with six decimals ("F6"), heading and
        /// elevation with one ("F1"), and the mute mask as eight uppercase hex digits, so a mask of
        /// 5 prints as 0x00000005.
        /// </summary>
        public override string ToString() {

            string methodName = "::ToString";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            return ("Config Flags: " + ConfigFlags.ToString() + 
                ", Amp Count: " + AmplifierCount.ToString() + 
                ", Driver Count: " + DriverCount.ToString() + 
                ", Latitude: " + Latitude.ToString( "F6" ) + 
                ", Longitude: " + Longitude.ToString( "F6" ) + 
                ", Heading: " + Heading.ToString( "F1" ) + 
                ", Elevation: " + Elevation.ToString( "F1" ) + 
                ", FwVersion: " + FwVersion + 
                ", Name: " + Name + 
                ", SerialNumber: " + SerialNumber + 
                ", ControlPort: " + ControlPort.ToString() +
                ", StreamPort: " + StreamPort.ToString() +
                ", WebPagePort: " + WebPagePort.ToString() +
                ", NicCount: " + NicCount.ToString() +
                ", DriverMuteMask: 0x" + DriverMuteMask.ToString( "X08" ) );
        }
        #endregion Constructors


        #region Overrides
        /// <summary>
        /// Returns false for null and for objects of any other type, otherwise defers to the
        /// field-by-field comparison in equals.
        /// </summary>
        public override bool Equals( System.Object obj ) {

            string methodName = "::Equals";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // If parameter is null, return false.
            if (obj == null) {
                return (false);
            }

            // If parameter cannot be cast to ConfigurationType return false.
            ConfigurationType c = obj as ConfigurationType;
            // Casting to object forces a reference comparison with null, so no overloaded equality
            // operator is involved in this check.
            if ((object) c == null) {
                return (false);
            }

            // Return true if the fields match:
            return (equals( this, c ) );
        }

        /// <summary>
        /// Typed overload that skips the cast; it gives the same result as the object overload for
        /// any ConfigurationType argument.
        /// </summary>
        public virtual bool Equals( ConfigurationType value ) {

            string methodName = "::Equals";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // If parameter is null, return false.
            if (value == null) {
                return (false);
            }

            // Return true if the fields match:
            return (equals( this, value ));
        }

        /// <summary>
        /// Returns only the fields whose values differ from data, keyed by element name and
        /// carrying this instance's values; identical configurations give an empty table. For
        /// example, if only Name and StreamPort differ, the table holds two entries, "Name" and
        /// "SPort", with this object's values.
        /// </summary>
        public Hashtable GetDifferences( ConfigurationType data ) {

            string methodName = "::GetDifferences";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // If parameter is null, return full HashTable
            if (data == null) {
                // With nothing to compare against, every field counts as changed, so the full
                // table of all properties is returned.
                return ( ToHashtable() );
            }

            Hashtable hashtable = new Hashtable();

            // Here the flags value is stored as its decimal string, while all other entries keep
            // their native numeric or string types.
            if (ConfigFlags.ConfigFlagsRaw != data.ConfigFlags.ConfigFlagsRaw) {
                hashtable.Add( XML_ConfigFlags, ConfigFlags.ConfigFlagsRaw.ToString() );
            }

            if (AmplifierCount != data.AmplifierCount) {
                hashtable.Add( XML_AmpCount, AmplifierCount );
            }

            if (DriverCount != data.DriverCount) {
                hashtable.Add( XML_DriverCount, DriverCount );
            }

            // Doubles are compared exactly, so 45.0000001 and 45.0 count as different, and a NaN
            // value always counts as changed.
            if (Latitude != data.Latitude) {
                hashtable.Add( XML_Latitude, Latitude );
            }

            if (Longitude != data.Longitude) {
                hashtable.Add( XML_Longitude, Longitude );
            }

            if (FwVersion != data.FwVersion) {
                hashtable.Add( XML_FwVersion, FwVersion );
            }

            if (Name != data.Name) {
                hashtable.Add( XML_Name, Name );
            }

            if (SerialNumber != data.SerialNumber) {
                hashtable.Add( XML_SerialNumber, SerialNumber );
            }

            if (Heading != data.Heading) {
                hashtable.Add( XML_Heading, Heading );
            }

            if (Elevation != data.Elevation) {
                hashtable.Add( XML_Elevation, Elevation );
            }

            if (ControlPort != data.ControlPort) {
                hashtable.Add( XML_ControlPort, ControlPort );
            }

            if (StreamPort != data.StreamPort) {
                hashtable.Add( XML_StreamPort, StreamPort );
            }

            if (WebPagePort != data.WebPagePort) {
                hashtable.Add( XML_WebPagePort, WebPagePort );
            }

            if (NicCount != data.NicCount) {
                hashtable.Add( XML_NicCount, NicCount );
            }

            if (DriverMuteMask != data.DriverMuteMask) {
                hashtable.Add( XML_DriverMuteMask, DriverMuteMask );
            }

            return ( hashtable );
        }

        /// <summary>
        /// Only the two count fields feed the hash; objects that are equal always share these
        /// counts, so equal objects always hash alike, even though many unequal ones collide.
        /// </summary>
        public override int GetHashCode() {

            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // The driver count is shifted into the second byte so both counts fit in 16 bits
            // without overlapping; for example, 4 amplifiers and 2 drivers give 4 ^ 512 = 516.
            return (AmplifierCount ^ (DriverCount << 8));
        }
        #endregion Overrides


        #region Serializer Methods
        /// <summary>
        /// Writes each property as a text element named by its constant, with numbers in their
        /// default ToString form, including the flags as their raw integer.
        /// </summary>
        public override void WriteXml( XmlWriter writer ) {

            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            WriteString( writer, XML_ConfigFlags, ConfigFlags.ConfigFlagsRaw.ToString() );
            WriteString( writer, XML_AmpCount, AmplifierCount.ToString() );
            WriteString( writer, XML_DriverCount, DriverCount.ToString() );
            // Doubles are written with the current culture's number format, and ParseXml reads
            // them back with double.Parse under the current culture, so the two match only when
            // both run under the same culture.
            WriteString( writer, XML_Latitude, Latitude.ToString() );
            WriteString( writer, XML_Longitude, Longitude.ToString() );
            WriteString( writer, XML_Heading, Heading.ToString() );
            WriteString( writer, XML_Elevation, Elevation.ToString() );
            WriteString( writer, XML_FwVersion, FwVersion );
            WriteString( writer, XML_Name, Name );
            WriteString( writer, XML_SerialNumber, SerialNumber );
            WriteString( writer, XML_Heading, Heading.ToString() );
            WriteString( writer, XML_ControlPort, ControlPort.ToString() );
            WriteString( writer, XML_StreamPort, StreamPort.ToString() );
            WriteString( writer, XML_WebPagePort, WebPagePort.ToString() );
            WriteString( writer, XML_NicCount, NicCount.ToString() );
            WriteString( writer, XML_DriverMuteMask, DriverMuteMask.ToString() );
        }

        /// <summary>
        /// Handles one element at a time, chosen by the reader's current element name; each numeric
        /// case parses the element text, and malformed or out-of-range text makes the Parse call
        /// throw (FormatException or OverflowException) instead of keeping the old value.
        /// </summary>
        protected override void ParseXml( XmlReader reader ) {

            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            string dataText = String.Empty;

            switch (reader.Name) {
                case XML_ConfigFlags:
                    dataText = GetXmlText( reader );
                    // The flags text must fit in an unsigned 16-bit value; for example, "70000"
                    // throws OverflowException.
                    ConfigFlags = new ConfigFlagsType( UInt16.Parse( dataText ) );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                case XML_AmpCount:
                    dataText = GetXmlText( reader );
                    // Both counts are parsed as bytes, so only 0 to 255 is accepted, and "256"
                    // throws.
                    AmplifierCount = Byte.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                case XML_DriverCount:
                    dataText = GetXmlText( reader );
                    DriverCount = Byte.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                case XML_Latitude:
                    dataText = GetXmlText( reader );
                    // Latitude, longitude, heading and elevation all take any double the current
                    // culture can parse, with no range check on degrees.
                    Latitude = double.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                case XML_Longitude:
                    dataText = GetXmlText( reader );
                    Longitude = double.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;
                
                case XML_FwVersion:
                    FwVersion = GetXmlText( reader );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + FwVersion );
                    break;
                
                case XML_Name:
                    Name = GetXmlText( reader );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + Name );
                    break;
                
                case XML_SerialNumber:
                    SerialNumber = GetXmlText( reader );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + SerialNumber );
                    break;

                case XML_Heading:
                    dataText = GetXmlText( reader );
                    Heading = double.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                case XML_Elevation:
                    dataText = GetXmlText( reader );
                    Elevation = double.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;
                
                case XML_ControlPort:
                    dataText = GetXmlText( reader );
                    ControlPort = Int32.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;
                
                case XML_StreamPort:
                    dataText = GetXmlText( reader );
                    StreamPort = Int32.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;
                
                case XML_WebPagePort:
                    dataText = GetXmlText( reader );
                    WebPagePort = Int32.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                case XML_NicCount:
                    dataText = GetXmlText( reader );
                    NicCount = Int32.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                case XML_DriverMuteMask:
                    dataText = GetXmlText( reader );
                    DriverMuteMask = UInt32.Parse( dataText );
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.VERBOSE, className + methodName + ": " + reader.Name + ": " + dataText );
                    break;

                default:
                    // An unrecognized element name is logged as an error and parsing carries on,
                    // so unknown elements never stop the read.
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, TraceEventID.ERROR, className + methodName + ": " + reader.Value + ": " + GetXmlText( reader ) );
                    break;
            }
        }

        /// <summary>
        /// Adds all fifteen properties under their element names; Hashtable.Add throws
        /// ArgumentException on a duplicate key, so the table passed in must not already hold any
        /// of these keys.
        /// </summary>
        protected override void ToHashtable( Hashtable hashtable ) {

            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // Unlike GetDifferences, this stores the raw flags value itself rather than its string
            // form.
            hashtable.Add( XML_ConfigFlags, ConfigFlags.ConfigFlagsRaw );
            hashtable.Add( XML_AmpCount, AmplifierCount );
            hashtable.Add( XML_DriverCount, DriverCount );
            hashtable.Add( XML_Latitude, Latitude );
            hashtable.Add( XML_Longitude, Longitude );
            hashtable.Add( XML_FwVersion, FwVersion );
            hashtable.Add( XML_Name, Name );
            hashtable.Add( XML_SerialNumber, SerialNumber );
            hashtable.Add( XML_Heading, Heading );    
            hashtable.Add( XML_Elevation, Elevation );
            hashtable.Add( XML_ControlPort, ControlPort );
            hashtable.Add( XML_StreamPort, StreamPort );
            hashtable.Add( XML_WebPagePort, WebPagePort );
            hashtable.Add( XML_NicCount, NicCount );
            hashtable.Add( XML_DriverMuteMask, DriverMuteMask );
        }

        /// <summary>
        /// Applies one hashtable entry to the matching property; the key must be a string or the
        /// cast throws InvalidCastException, and unknown keys are only logged.
        /// </summary>
        protected override void FromHashtable( DictionaryEntry entry ) {

            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            string key = (string) entry.Key;

            switch (key) {
                case XML_ConfigFlags:
                    // Every numeric value is unboxed as double first, so the entry must hold a
                    // boxed double; a boxed int or UInt16 throws InvalidCastException even when
                    // the number fits.
                    ConfigFlags = new ConfigFlagsType( (UInt16) (double) entry.Value );
                    break;

                case XML_AmpCount:
                    // After unboxing, the double is narrowed by an explicit cast that drops any
                    // fractional part, so 3.9 becomes 3 amplifiers.
                    AmplifierCount = (Byte) (double) entry.Value;
                    break;

                case XML_DriverCount:
                    DriverCount = (Byte) (double) entry.Value;
                    break;

                case XML_Latitude:
                    // Doubles are unboxed directly with no narrowing, and text values are cast to
                    // string, so a non-string entry for a text field also throws.
                    Latitude = (double) entry.Value;
                    break;

                case XML_Longitude:
                    Longitude = (double) entry.Value;
                    break;

                case XML_FwVersion:
                    // A null entry value is accepted here and leaves FwVersion null, unlike the
                    // constructors, which set it to an empty string.
                    FwVersion = (string)entry.Value;
                    break;

                case XML_Name:
                    Name = (string)entry.Value;
                    break;

                case XML_SerialNumber:
			        SerialNumber = (string)entry.Value;
                    break;

                case XML_ControlPort:
                    ControlPort = (int) (double) entry.Value;
                    break;

                case XML_Heading:       
                    Heading = (double) entry.Value;
                    break;

                case XML_Elevation:
                    Elevation = (double) entry.Value;
                    break;

                case XML_StreamPort:
                    StreamPort = (int) (double) entry.Value;
                    break;

                case XML_WebPagePort:
                    WebPagePort = (int) (double) entry.Value;
                    break;

                case XML_NicCount:
                    NicCount = (int) (double) entry.Value;
                    break;

                case XML_DriverMuteMask:
                    DriverMuteMask = (UInt32) (double) entry.Value;
                    break;

                default:
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, TraceEventID.ERROR, className + methodName );
                    break;
            }
        }
        #endregion 


        #region Utilities
        /// <summary>
        /// Compares the fifteen serialized fields in a fixed order and returns false at the first
        /// mismatch; two nulls are equal and exactly one null is not.
        /// </summary>
        private bool equals( ConfigurationType a, ConfigurationType b ) {
            
            string methodName = "::equals";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, TraceEventID.VERBOSE, className + methodName );

            // If both are null, return true.
            if (a == null && b == null) {
                return (true);
            }

            // If one is null, but not both, return false.
            if (a == null || b == null) {
                return (false);
            }

            // Return true if the fields match:
            if (a.ConfigFlags.ConfigFlagsRaw != b.ConfigFlags.ConfigFlagsRaw)
			{
				// Flags are compared by raw value, so two separate flags objects with the same
				// bits count as equal.
				return false;
			}
			if (a.AmplifierCount != b.AmplifierCount)
			{
				return false;
			}
			if (a.DriverCount != b.DriverCount)
			{
				return false;
			}
			// Exact double comparison: a NaN in any of the four double fields makes the result
			// false, even when an object is compared with itself.
			if (a.Latitude != b.Latitude)
			{
				return false;
			}
			if (a.Longitude != b.Longitude)
			{
				return false;
			}
			// String != compares by value with ordinal rules, so case matters and null does not
			// equal an empty string.
			if (a.FwVersion != b.FwVersion)
			{
				return false;
			}
			if (a.Name != b.Name)
			{
				return false;
			}
			if (a.SerialNumber != b.SerialNumber)
			{
				return false;
			}
			if (a.Heading != b.Heading)
			{
				return false;
			}
			if (a.Elevation != b.Elevation)
			{
				return false;
			}
			if (a.ControlPort != b.ControlPort)
			{
				return false;
			}
			if (a.StreamPort != b.StreamPort)
			{
				return false;
			}
			if (a.WebPagePort != b.WebPagePort)
			{
				return false;
			}
			if (a.NicCount != b.NicCount)
			{
				return false;
			}
			if (a.DriverMuteMask != b.DriverMuteMask)
			{
				return false;
			}
            return true;
        }
        #endregion Utilities
    }
}
