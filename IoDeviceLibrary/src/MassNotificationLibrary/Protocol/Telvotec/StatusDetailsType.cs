/*
 * Holds one status snapshot (acquisition module state, DIO alerts, temperature, battery charge,
 * amplifier and driver counts with their bit masks, and position) and converts it to and from XML,
 * hashtable entries and text. Every constructor runs initializeProperties first, so each instance
 * starts from the same defaults and the same XML end element name before any value is assigned.
 * WriteXml writes one child element per field, and ParseXml reads them back one element at a time
 * by matching the element name. ToHashtable and FromHashtable do the same for hashtable entries
 * keyed by the same element names. Equality and GetDifferences compare field by field, with
 * DioAlerts compared only through its raw flags.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Diagnostics;
using CommonLibrary;
using BaseTypes = CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Object mapping for StatusDetails element
    /// </summary>
    [XmlRoot("StatusDetails")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class StatusDetailsType : JsonSerializableBase
    {
        #region Constants

        /// <summary>
        /// Prefix for every trace message in this class, joined with a method name such as
        /// "::ParseXml".
        /// </summary>
        private const string className = "StatusDetailsType";
        /// <summary>
        /// Matches the XmlRoot name and is stored in ReadXmlEndElementName by initializeProperties.
        /// </summary>
        public const string XML_StatusDetails = "StatusDetails";
        public const string XML_DamStatus = "DamStatus";
        public const string XML_DioAlerts = "DioAlerts";
        public const string XML_DriverCount = "DriverCount";
        public const string XML_DriverStatus = "DriverStatus";
        /// <summary>
        /// The temperature and battery charge element names are private, so only this class refers
        /// to them; the other element names are public.
        /// </summary>
        private const string XML_Temperature = "Temperature";
        private const string XML_BatteryCharge = "BatteryCharge";
        public const string XML_AmpCount = "AmpCount";
        public const string XML_AmpStatus = "AmpStatus";
        public const string XML_Latitude = "Latitude";
        public const string XML_Longitude = "Longitude";
        public const string XML_Heading = "Heading";
        public const string XML_Elevation = "Elevation";

        #endregion

        #region Properties

        // Data Acquisition Module Status
        [XmlElement(XML_DamStatus, IsNullable = false)]
        public DataAcquisitionModuleStatusType DataAcquisitionModuleStatus { get; set; }

        // DIO Alerts
        [XmlElement(XML_DioAlerts, IsNullable = false)]
        public DioAlertsType DioAlerts { get; set; }

        // Temperature
        [XmlElement(XML_Temperature, IsNullable = false)]
        public sbyte Temperature { get; set; }

        // Battery Charge
        [XmlElement(XML_BatteryCharge, IsNullable = false)]
        public byte BatteryCharge { get; set; }

        // Amplifier Count
        [XmlElement(XML_AmpCount, IsNullable = false)]
        public byte AmplifierCount { get; set; }

        // Amplifier Status
        [XmlElement(XML_AmpStatus, IsNullable = false)]
        public BaseTypes.BitMask16 AmplifierStatus { get; set; }

        // Driver Count
        [XmlElement(XML_DriverCount, IsNullable = false)]
        public byte DriverCount { get; set; }

        // Driver Status
        [XmlElement(XML_DriverStatus, IsNullable = false)]
        public BaseTypes.BitMask32 DriverStatus { get; set; }

        // Latitude
        [XmlElement(XML_Latitude, IsNullable = false)]
        public double Latitude { get; set; }

        // Longitude
        [XmlElement(XML_Longitude, IsNullable = false)]
        public double Longitude { get; set; }

        // Compass Heading
        [XmlElement(XML_Heading, IsNullable = false)]
        public double Heading { get; set; }
        
        // Elevation
        [XmlElement(XML_Elevation, IsNullable = false)]
        public double Elevation { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless constructor; XmlSerializer needs one. Every property keeps the default
        /// from initializeProperties until input overwrites it.
        /// </summary>
        public StatusDetailsType()
        {
            var method = "::StatusDetailsType()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            initializeProperties();
        }

        /// <summary>
        /// Builds a snapshot from raw values. The DIO state enum becomes a new DioAlertsType, and
        /// the driver mask arrives as a uint that is cast to BitMask32. Heading and elevation
        /// default to 0.0 when left out.
        /// </summary>
        public StatusDetailsType(
            DataAcquisitionModuleStatusType dataAcquisitionModuleStatus,
            DioAlertsValueType dioState,
            sbyte temperature,
            byte batteryCharge,
            byte amplifierCount,
            BaseTypes.BitMask16 amplifierStatus,
            byte driverCount,
            uint driverStatus,
            double latitude,
            double longitude,
            double heading = 0.0,
            double elevation = 0.0)
        {
            var method = "::StatusDetailsType()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Runs before the assignments below so the end element name is set; the defaults it
            // writes are then replaced.
            initializeProperties();

            DataAcquisitionModuleStatus = dataAcquisitionModuleStatus;
            DioAlerts = new DioAlertsType((byte)dioState);
            Temperature = temperature;
            BatteryCharge = batteryCharge;
            AmplifierCount = amplifierCount;
            AmplifierStatus = amplifierStatus;
            DriverCount = driverCount;
            // A plain uint such as 0x5 becomes a BitMask32 through the type's explicit conversion.
            DriverStatus = (BaseTypes.BitMask32)driverStatus;
            Latitude = latitude;
            Longitude = longitude;
            Elevation = elevation;
            Heading = heading;
        }

        /// <summary>
        /// Copy constructor behind Clone. A null source leaves an instance that holds only the
        /// defaults, and no exception is thrown.
        /// </summary>
        public StatusDetailsType(StatusDetailsType statusDetails)
        {
            var method = "::StatusDetailsType(StatusDetailsType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            initializeProperties();

            if (statusDetails == null)
                return;

            DataAcquisitionModuleStatus = statusDetails.DataAcquisitionModuleStatus;
            // DioAlerts is rebuilt through DioAlertsType's constructor rather than sharing the
            // source's reference; the other fields are assigned directly.
            DioAlerts = new DioAlertsType(statusDetails.DioAlerts);
            Temperature = statusDetails.Temperature;
            BatteryCharge = statusDetails.BatteryCharge;
            AmplifierCount = statusDetails.AmplifierCount;
            AmplifierStatus = statusDetails.AmplifierStatus;
            DriverCount = statusDetails.DriverCount;
            DriverStatus = statusDetails.DriverStatus;
            Latitude = statusDetails.Latitude;
            Longitude = statusDetails.Longitude;
            Heading = statusDetails.Heading;
            Elevation = statusDetails.Elevation;
        }

        /// <summary>
        /// Delegates to the copy constructor, so a clone compares equal to its source whenever all
        /// fields, including DioAlerts' raw flags, carry over.
        /// </summary>
        public StatusDetailsType Clone()
        {
            var method = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            return new StatusDetailsType(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a one-line readable summary. Latitude, longitude and heading show up to seven
        /// decimals and elevation up to two, with trailing zeros dropped: 12.5 prints as "12.5" and
        /// 0 as "0". Battery charge gets a "%" suffix.
        /// </summary>
        public override string ToString()
        {
            var method = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            return "DAM Status: " + DataAcquisitionModuleStatus.ToString() + 
                   ", DIO: " + 
                   DioAlerts.ToString() + 
                   ", Temperature: " + Temperature.ToString() + 
                   ", Batt: " + BatteryCharge.ToString() + "%" + 
                   ", Amp Count: " + AmplifierCount.ToString() + 
                   ", Amp Status: " + AmplifierStatus.ToString() + 
                   ", Driver Count: " + DriverCount.ToString() + 
                   ", Driver Status: 0x" + DriverStatus.ToString("X2") + 
                   ", Latitude: " + Latitude.ToString("0.#######") + 
                   ", Longitude: " + Longitude.ToString("0.#######") +
                   ", Elevation: " + Elevation.ToString("0.##") +
                   ", Heading: " + Heading.ToString("0.#######");
        }

        /// <summary>
        /// Returns false for null or for any object that is not a StatusDetailsType; otherwise
        /// compares field by field through equals.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var method = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            if (obj == null)
            {
                return false;
            }
            var value = obj as StatusDetailsType;
            if (value == null)
                return false;

            return equals(this, value);
        }
        /// <summary>
        /// Typed overload that skips the type test; a null argument gives false.
        /// </summary>
        public virtual bool Equals(StatusDetailsType value)
        {
            var method = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            if (value == null)
                return false;

            return equals(this, value);
        }

        /// <summary>
        /// Hashes only Temperature and BatteryCharge, both of which equals also compares, so equal
        /// objects always hash alike. Example: Temperature 25 and BatteryCharge 80 give 25 ^ (80
        /// &lt;&lt; 8) = 25 ^ 20480 = 20505. Snapshots that differ only in other fields collide.
        /// </summary>
        public override int GetHashCode()
        {
            var method = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            return Temperature ^ (BatteryCharge << 8);
        }

        /// <summary>
        /// Writes the fields as child elements in the same order as the property declarations. The
        /// acquisition module status is written as its numeric byte value, not its name, because
        /// ParseXml reads it back with UInt16.Parse.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            var method = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            WriteString(writer, XML_DamStatus, ((byte)DataAcquisitionModuleStatus).ToString());

            // A null DioAlerts leaves out the whole DioAlerts element; a non-null one is wrapped
            // in its own start and end element and writes its own content.
            if (DioAlerts != null)
            {
                writer.WriteStartElement(XML_DioAlerts);
                DioAlerts.WriteXml(writer);
                writer.WriteEndElement();
            }

            WriteString(writer, XML_Temperature, Temperature.ToString());
            WriteString(writer, XML_BatteryCharge, BatteryCharge.ToString());
            WriteString(writer, XML_AmpCount, AmplifierCount.ToString());
            // ParseXml reads this text back with UInt16.Parse, and the DriverStatus text with
            // UInt32.Parse, so these ToString outputs and those parsers must stay in step.
            WriteString(writer, XML_AmpStatus, AmplifierStatus.ToString());
            WriteString(writer, XML_DriverCount, DriverCount.ToString());
            WriteString(writer, XML_DriverStatus, DriverStatus.ToString());
            // These doubles are formatted with the current culture, and ParseXml parses them with
            // double.Parse under the current culture, so a round trip expects the same culture on
            // both sides.
            WriteString(writer, XML_Latitude, Latitude.ToString());
            WriteString(writer, XML_Longitude, Longitude.ToString());
            WriteString(writer, XML_Heading, Heading.ToString());
            WriteString(writer, XML_Elevation, Elevation.ToString());
        }

        // Returns differences with respect to data
        public Hashtable GetDifferences(StatusDetailsType data)
        {
            var method = "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // With nothing to compare against, every field is reported through the base
            // ToHashtable.
            if (data == null)
                return (ToHashtable());

            // Only fields that differ get a key, and each value is taken from this instance.
            // Example: if only AmplifierCount differs, 2 here and 3 in data, the result holds just
            // AmpCount = 2.
            Hashtable hashtable = new Hashtable();
            
            if (AmplifierCount != data.AmplifierCount)
                hashtable.Add(XML_AmpCount, AmplifierCount);

            // The changed mask is reported as a list built from the first AmplifierCount bits of
            // this instance.
            if (AmplifierStatus != data.AmplifierStatus)
                hashtable.Add(XML_AmpStatus, AmplifierStatus.ToArrayList(AmplifierCount));

            // The status goes in as its enum name here, while ToHashtable stores it as a number.
            if (DataAcquisitionModuleStatus != data.DataAcquisitionModuleStatus)
                hashtable.Add(XML_DamStatus, DataAcquisitionModuleStatus.ToString());

            if (DriverCount != data.DriverCount)
                hashtable.Add(XML_DriverCount, DriverCount);

            if (DriverStatus != data.DriverStatus)
                hashtable.Add(XML_DriverStatus, DriverStatus.ToArrayList(DriverCount));

            if (BatteryCharge != data.BatteryCharge)
                hashtable.Add(XML_BatteryCharge, BatteryCharge);

            if (Temperature != data.Temperature)
                hashtable.Add(XML_Temperature, Temperature);

            // Both this instance and data must have a non-null DioAlerts at this point, because
            // DioFlagsRaw is read from each without a check.
            if (DioAlerts.DioFlagsRaw != data.DioAlerts.DioFlagsRaw)
                hashtable.Add(XML_DioAlerts, DioAlerts.ToHashtable());

            // Doubles are compared exactly, so any difference in the last digit counts, and a NaN
            // value is reported on every call because NaN never equals itself.
            if (Latitude != data.Latitude)
                hashtable.Add(XML_Latitude, Latitude);

            if (Longitude != data.Longitude)
                hashtable.Add(XML_Longitude, Longitude);

            if (Heading != data.Heading)
                hashtable.Add(XML_Heading, Heading);
            
            if (Elevation != data.Elevation)
                hashtable.Add(XML_Elevation, Elevation);

            return hashtable;
        }

        /// <summary>
        /// Handles one child element per call, chosen by reader.Name. Integer parsers throw
        /// FormatException on non-numeric text and OverflowException on values outside their type's
        /// range.
        /// </summary>
        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            var method = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            string value = String.Empty;
            switch (reader.Name)
            {
                case XML_DamStatus:
                    value = GetXmlText(reader);
                    // The text is parsed as a UInt16 and then narrowed to byte before becoming the
                    // enum; in an unchecked context only the low 8 bits are kept, so "300" becomes
                    // 44.
                    DataAcquisitionModuleStatus = (DataAcquisitionModuleStatusType)(byte)UInt16.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_DioAlerts:
                    // A fresh DioAlertsType replaces the current one and reads its own nested
                    // content from the reader.
                    DioAlerts = new DioAlertsType();
                    DioAlerts.ReadXml(reader);
                    break;

                case XML_Temperature:
                    value = GetXmlText(reader);
                    // SByte.Parse accepts -128 through 127; "200" throws OverflowException.
                    Temperature = SByte.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_BatteryCharge:
                    value = GetXmlText(reader);
                    BatteryCharge = Byte.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_AmpCount:
                    value = GetXmlText(reader);
                    AmplifierCount = Byte.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_AmpStatus:
                    value = GetXmlText(reader);
                    // Values up to 65535 fit; the number is turned into a BitMask16 through its
                    // explicit conversion.
                    AmplifierStatus = (BaseTypes.BitMask16)UInt16.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_DriverCount:
                    value = GetXmlText(reader);
                    DriverCount = Byte.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_DriverStatus:
                    value = GetXmlText(reader);
                    DriverStatus = (BaseTypes.BitMask32)UInt32.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_Latitude:
                    value = GetXmlText(reader);
                    Latitude = double.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_Longitude:
                    value = GetXmlText(reader);
                    Longitude = double.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_Heading:
                    value = GetXmlText(reader);
                    Heading = double.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                case XML_Elevation:
                    value = GetXmlText(reader);
                    Elevation = double.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + value);
                    break;

                default:
                    // An unrecognised element changes no field; its text is read through
                    // GetXmlText only to go into the error trace.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + method + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Fills the given hashtable with every field under its element name. The status is stored
        /// as a UInt16 number, the masks as lists sized by their counts, and the other values in
        /// their own types.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            var method = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // Casting to byte first and then widening to UInt16 stores the plain numeric value of
            // the enum.
            hashtable.Add(XML_DamStatus, (UInt16)(byte)DataAcquisitionModuleStatus);

            // A null DioAlerts leaves out the DioAlerts key.
            if (DioAlerts != null)
                hashtable.Add(XML_DioAlerts, DioAlerts.ToHashtable());

            hashtable.Add(XML_Temperature, Temperature);
            hashtable.Add(XML_BatteryCharge, BatteryCharge);
            hashtable.Add(XML_AmpCount, AmplifierCount);
            // FromHashtable accepts this list form back, or a plain number.
            hashtable.Add(XML_AmpStatus, AmplifierStatus.ToArrayList(AmplifierCount));
            hashtable.Add(XML_DriverCount, DriverCount);
            hashtable.Add(XML_DriverStatus, DriverStatus.ToArrayList(DriverCount));
            hashtable.Add(XML_Latitude, Latitude);
            hashtable.Add(XML_Longitude, Longitude);
            hashtable.Add(XML_Heading, Heading);
            hashtable.Add(XML_Elevation, Elevation);
        }

        /// <summary>
        /// Applies one hashtable entry. Numbers are unboxed as double, so each numeric value must
        /// be a boxed double; a boxed byte or UInt16, as ToHashtable stores, would throw
        /// InvalidCastException. The key must be a string.
        /// </summary>
        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
        {
            var method = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            string value = (string)entry.Key;

            switch (value)
            {
                case XML_DamStatus:
                    // A double such as 3.0 goes to UInt16, then byte, then the enum, giving value
                    // 3; a fractional part is truncated.
                    DataAcquisitionModuleStatus = (DataAcquisitionModuleStatusType)(byte)(UInt16)((double)entry.Value);
                    break;
                case XML_DioAlerts:
                    // DioAlerts is replaced before the type check, so a value that is not a
                    // Hashtable leaves a default DioAlerts and logs an error.
                    DioAlerts = new DioAlertsType();
                    if (entry.Value is Hashtable)
                        DioAlerts.FromHashtable((Hashtable)entry.Value);
                    else
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + method);
                    break;

                case XML_Temperature:
                    // The double is truncated toward zero, so -5.7 becomes -5.
                    Temperature = (sbyte)((double)entry.Value);
                    break;

                case XML_BatteryCharge:
                    BatteryCharge = (byte)((double)entry.Value);
                    break;

                case XML_AmpCount:
                    AmplifierCount = (byte)((double)entry.Value);
                    break;

                case XML_AmpStatus:
                    // A list updates the mask through FromArrayList; any other value must be a
                    // boxed double and replaces the whole mask.
                    if (entry.Value is ArrayList)
                        AmplifierStatus.FromArrayList(entry.Value as ArrayList);
                    else
                        AmplifierStatus = (BaseTypes.BitMask16)(UInt16)((double)entry.Value);
                    break;

                case XML_DriverCount:
                    DriverCount = (byte)((double)entry.Value);
                    break;

                case XML_DriverStatus:
                    // Same two forms as the amplifier mask, but a numeric value is narrowed to
                    // UInt32.
                    if (entry.Value is ArrayList)
                        DriverStatus.FromArrayList(entry.Value as ArrayList);
                    else
                        DriverStatus = (BaseTypes.BitMask32)(UInt32)((double)entry.Value);
                    break;

                case XML_Latitude:
                    Latitude = ((double)entry.Value);
                    break;

                case XML_Longitude:
                    Longitude = ((double)entry.Value);
                    break;

                case XML_Heading:
                    Heading = (double)entry.Value;
                    break;
                    
                case XML_Elevation:
                    Elevation = (double)entry.Value;
                    break;

                default:
                    // Unknown keys change no field and are traced as errors.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + method);
                    break;
            }
        }

        /// <summary>
        /// Sets the defaults every constructor starts from. A field whose element or key never
        /// appears in the input keeps the value set here, for example Inactive for the acquisition
        /// module status and zero for every number.
        /// </summary>
        private void initializeProperties()
        {
            var method = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            ReadXmlEndElementName = XML_StatusDetails;

            this.DataAcquisitionModuleStatus = DataAcquisitionModuleStatusType.Inactive;
            // A non-null DioAlerts by default means new instances can be compared and written
            // without a DioAlerts null check.
            this.DioAlerts = new DioAlertsType();
            this.Temperature = 0;
            this.BatteryCharge = 0;
            this.AmplifierCount = 0;
            this.AmplifierStatus = (BaseTypes.BitMask16)(UInt16)0x0;
            this.DriverCount = 0;
            this.DriverStatus = (BaseTypes.BitMask32)0x0u;
            this.Latitude = 0;
            this.Longitude = 0;
            this.Heading = 0;
            this.Elevation = 0;
        }

        /// <summary>
        /// Shared comparison for both Equals overloads, which already rule out a null argument. It
        /// returns false at the first field that differs.
        /// </summary>
        private bool equals(StatusDetailsType a, StatusDetailsType b)

        {
            var method = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + method);

            // If both are null then assume Equals
            if (a == null && b == null)
                return true;

            // If one is null but not both, return false.
            if (a == null || b == null)
                return false;

            if (a.DataAcquisitionModuleStatus != b.DataAcquisitionModuleStatus) return false;
            
            // When both sides have DioAlerts, only the raw flags are compared; when both are null
            // they count as equal, and when just one is null the objects differ.
            if (a.DioAlerts != null && b.DioAlerts != null)
            {
                if (a.DioAlerts.DioFlagsRaw != b.DioAlerts.DioFlagsRaw)
                    return false;
            }
            else if (a.DioAlerts != null || b.DioAlerts != null)
                return false;

            if (a.Temperature != b.Temperature) return false;
            if (a.BatteryCharge != b.BatteryCharge) return false;
            if (a.AmplifierCount != b.AmplifierCount) return false;
            if (a.AmplifierStatus != b.AmplifierStatus) return false;
            if (a.DriverCount != b.DriverCount) return false;
            if (a.DriverStatus != b.DriverStatus) return false;

            // Exact double comparison, so a NaN coordinate makes an object unequal even to itself.
            if (a.Latitude != b.Latitude) return false;
            if (a.Longitude != b.Longitude) return false;
            if (a.Elevation != b.Elevation) return false;
            if (a.Heading != b.Heading) return false;

            return true;
        }

        #endregion
    }
}
