/*
 * Holds one snapshot of a satellite terminal's detailed status: operational state, fault flags,
 * signal readings, counters, a Unix-seconds timestamp, GPS fix, beam type and network login state.
 * It converts that snapshot between object, XML and hashtable forms. WriteXml writes each field as
 * a text element, with enums as their numeric values, and ParseXml reads them back one element at
 * a time by switching on the element name. ToHashtable and FromHashtable do the same for tables
 * keyed by the same element names. Equals and GetHashCode cover eleven fields, while
 * GetDifferences also checks NetStatus and returns only the fields that changed.
 */
using System;
using System.Collections;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

namespace MassNotificationLibrary.Protocol.Telvotec {
    /// <summary>
    /// The root element name matches XML_SatelliteTerminalDetails, and each property's XmlElement
    /// name matches the key used by WriteXml, ParseXml and the hashtable methods. That lets the
    /// same names identify a field in every form.
    /// </summary>
    [XmlRootAttribute("SatDetails")]
    [ComVisible(false)]
    public class SatelliteTerminalDetailedStatusType : JsonSerializableBase {
        /// <summary>
        /// Prefix joined with each method's MethodName constant in every trace call, giving entries
        /// such as "SatelliteTerminalDetailedStatusType::Clone".
        /// </summary>
        private const string className = "SatelliteTerminalDetailedStatusType";

        public const int DATA_LENGTH = 14;

        /// <summary>
        /// The satellite details XML node.
        /// </summary>
        public const string XML_SatelliteTerminalDetails = "SatDetails";
        /// <summary>
        /// The general status String for the satellite terminal.
        /// </summary>
        public const string XML_Status = "Status";
        /// <summary>
        /// The fault detain from the satellite terminal.
        /// </summary>
        public const string XML_FaultDetail = "FaultDetail";
        /// <summary>
        /// The temperature from the satellite terminal.
        /// </summary>
        private const string XML_Temperature = "Temp";
        /// <summary>
        /// The Es/N0 value from the satellite terminal.
        /// </summary>
        private const string XML_Esn0 = "Esn0";
        /// <summary>
        /// The receive quality of the signal from the satellite terminal.
        /// </summary>
        private const string XML_RxQuality = "RxQuality";
        /// <summary>
        /// The received signal strength indication from the satellite terminal.
        /// </summary>
        private const string XML_Rssi = "Rssi";
        /// <summary>
        /// The count of dropped packets communicating to the satellite geryway.
        /// - Reset to 0 on satellite terminal clock deltas
        /// </summary>
        private const string XML_RxDropped = "RxDropped";
        /// <summary>
        /// The TX attenuation setting in usage from the satellite gateway.
        /// True TX Power = 15 - attenuation  
        /// </summary>
        private const string XML_TxAttenuation = "TxAttenuation";
        /// <summary>
        /// The last updated satellite terminal timestamp.
        /// </summary>
        private const string XML_Timestamp = "Timestamp";
        /// <summary>
        /// The GPS fix information from the satellite terminal.
        /// </summary>
        private const string XML_GpsFix = "GpsFix";
        /// <summary>
        /// The current Rx antennae state from the satellite terminal.
        /// </summary>
        private const String XML_RxBeamType = "RxBeamType";

        /// <summary>
        /// Public, like XML_Status and XML_FaultDetail, so callers can look up the NetStatus entry
        /// in a table returned by GetDifferences or ToHashtable; the other keys are private.
        /// </summary>
        public const String XML_NetStatus = "NetStatus";

        /// <summary>
        /// Gets or sets the operational status.
        /// </summary>
        [XmlElement(XML_Status, IsNullable = false)]
        public OperationalStatusType Status {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the fault detail.
        /// </summary>
        /// <value>
        /// The fault detail.
        /// </value>
        [XmlElement(XML_FaultDetail, IsNullable = false)]
        public SatelliteTerminalFaultFlagsValueType FaultDetail {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the temperature.
        /// </summary>
        /// <value>
        /// The temperature.
        /// </value>
        [XmlElement(XML_Temperature, IsNullable = false)]
        public Double Temperature {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ES n0.
        /// </summary>
        /// <value>
        /// The ES n0.
        /// </value>
        [XmlElement(XML_Esn0, IsNullable = false)]
        public Double Esn0 {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the RSSI.
        /// </summary>
        /// <value>
        /// The RSSI.
        /// </value>
        [XmlElement(XML_Rssi, IsNullable = false)]
        public Double Rssi {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tx attenuation.
        /// </summary>
        /// <value>
        /// The tx attenuation.
        /// </value>
        [XmlElement(XML_TxAttenuation, IsNullable = false)]
        public Double TxAttenuation {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>
        /// The timestamp.
        /// </value>
        [XmlElement(XML_Timestamp, IsNullable = false)]
        public UInt32 Timestamp {
            get;
            set;
        }

        /// <summary>
        /// The zero point for Timestamp: seconds are counted from midnight UTC at the start of
        /// 1970, so the DateTime built from it carries DateTimeKind.Utc.
        /// </summary>
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Excluded from XML serialization because it is computed from Timestamp. Only the raw
        /// seconds value is stored, so the two can never disagree.
        /// </summary>
        [XmlIgnore]
        public DateTime DateTime {
            get {
                // Worked example: a Timestamp of 86400 gives exactly one day after the epoch, and
                // 0 gives the epoch itself. The largest UInt32 is about 136 years of seconds, so
                // AddSeconds stays within the DateTime range for any Timestamp.
                return epoch.AddSeconds(Timestamp);
            }
        }

        /// <summary>
        /// Gets or sets the gps fix.
        /// </summary>
        /// <value>
        /// The gps fix.
        /// </value>
        [XmlElement(XML_GpsFix, IsNullable = false)]
        public Byte GpsFix {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the rx beam.
        /// </summary>
        /// <value>
        /// The rx beam.
        /// </value>
        [XmlElement(XML_RxBeamType, IsNullable = false)]
        public String RxBeamType {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the receive quality.
        /// </summary>
        /// <value>
        /// The receive quality.
        /// </value>
        [XmlElement(XML_RxQuality, IsNullable = false)]
        public Byte RxQuality {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the receive dropped.
        /// </summary>
        /// <value>
        /// The receive dropped.
        /// </value>
        [XmlElement(XML_RxDropped, IsNullable = false)]
        public UInt32 RxDropped {
            get;
            set;
        }

        [XmlElement(XML_NetStatus, IsNullable = false)]
        public LoginStateType NetStatus {
            get;
            set; }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SatelliteTerminalDetailedStatusType"/> class.
        /// </summary>
        public SatelliteTerminalDetailedStatusType() {
            const String MethodName = "::SatelliteTerminalDetailedStatusType()";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            // Resets every field except NetStatus, so a default-built instance reports INACTIVE,
            // no faults, zero readings and an empty beam type rather than null.
            initializeProperties();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SatelliteTerminalDetailedStatusType"/> class.
        /// </summary>
        /// <param name="status">status.</param>
        /// <param name="faultDetail">The fault detail.</param>
        /// <param name="temperature">The temperature.</param>
        /// <param name="esn0">The esn0.</param>
        /// <param name="rxQuality">The rx quality.</param>
        /// <param name="rssi">The rssi.</param>
        /// <param name="txAttenuation">The tx attenuation.</param>
        /// <param name="rxDropped">The rx dropped.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="gpsFix">The gps fix.</param>
        /// <param name="rxBeamType">The rx beam.</param>
        public SatelliteTerminalDetailedStatusType(OperationalStatusType status, SatelliteTerminalFaultFlagsValueType faultDetail, Double temperature, Double esn0, Byte rxQuality, Double rssi, UInt32 rxDropped, Double txAttenuation, UInt32 timestamp, Byte gpsFix, String rxBeamType, LoginStateType netStatus) {
            // Parameters are positional and their order differs from the property declarations:
            // rxQuality comes before rssi, and rxDropped comes before txAttenuation. Callers
            // passing arguments by position must follow this signature.
            const String MethodName = "::SatelliteTerminalDetailedStatusType()";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            // Runs before the assignments below, so every field still ends up with the value
            // supplied by the caller. The reset only matters for fields a future edit might forget
            // to assign.
            initializeProperties();
            Status = status;
            FaultDetail = faultDetail;
            Temperature = temperature;
            Esn0 = esn0;
            RxQuality = rxQuality;
            Rssi = rssi;
            RxDropped = rxDropped;
            TxAttenuation = txAttenuation;
            Timestamp = timestamp;
            GpsFix = gpsFix;
            RxBeamType = rxBeamType;
            NetStatus = netStatus;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SatelliteTerminalDetailedStatusType"/> class.
        /// </summary>
        /// <param name="details">The details.</param>
        /// <returns></returns>
        public SatelliteTerminalDetailedStatusType(SatelliteTerminalDetailedStatusType details) {
            // Copy constructor used by Clone. All fields are value types or an immutable string,
            // so copying them field by field leaves the new instance fully independent of the
            // source.
            const String MethodName = "::SatelliteTerminalDetailedStatusType(SatelliteTerminalDetailedStatusType)";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            initializeProperties();
            // A null source is not an error: the result keeps the defaults set by
            // initializeProperties, so new SatelliteTerminalDetailedStatusType(null) equals a
            // default-built instance.
            if (details == null) {
                return;
            }

            Status = details.Status;
            FaultDetail = details.FaultDetail;
            Temperature = details.Temperature;
            Esn0 = details.Esn0;
            RxQuality = details.RxQuality;
            Rssi = details.Rssi;
            RxDropped = details.RxDropped;
            RxDropped = details.RxDropped;
            TxAttenuation = details.TxAttenuation;
            Timestamp = details.Timestamp;
            GpsFix = details.GpsFix;
            RxBeamType = details.RxBeamType;
            NetStatus = details.NetStatus;
        }
        #endregion


        #region Public Functions
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="SatelliteTerminalDetailedStatusType"/>.
        /// </returns>
        public SatelliteTerminalDetailedStatusType Clone() {
            const String MethodName = "::Clone";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            // Delegates to the copy constructor, so a field added to the class must also be copied
            // there or clones will silently carry the default value.
            return new SatelliteTerminalDetailedStatusType(this);
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override String ToString() {
            const String MethodName = "::ToString";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            // Renders the enums by name, unlike WriteXml, which writes their numeric values.
            // Doubles use the current culture's format. A null RxBeamType concatenates as an empty
            // string, so this method does not throw on it.
            return "Status: " + Status.ToString() + ", FaultDetail: " + FaultDetail.ToString() + ", Temperature: " + Temperature.ToString() + ", Esn0: " + Esn0.ToString() + ", RxQuality: " + RxQuality.ToString() + ", Rssi: " + Rssi.ToString() + ", RxDropped: " + RxDropped.ToString() + ", TxAttenuation: " + TxAttenuation.ToString() + ", Timestamp: " + Timestamp.ToString() + ", GpsFix: " + GpsFix.ToString() + ", RxBeamType: " + RxBeamType + ", NetStatus: " + NetStatus.ToString();
        }

        /// <summary>
        /// The as-cast below also accepts instances of a derived class, so a subclass compares
        /// equal whenever the shared fields match.
        /// </summary>
        public override Boolean Equals(object obj) {
            const String MethodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            if (obj == null) {
                return false;
            }

            // An object of another type yields null here and so returns false rather than
            // throwing.
            SatelliteTerminalDetailedStatusType other = obj as SatelliteTerminalDetailedStatusType;
            if (other == null) {
                return false;
            }

            return equals(this, other);
        }

        /// <summary>
        /// Typed overload that skips the cast. Both overloads share the private equals helper, so
        /// they always agree.
        /// </summary>
        public virtual Boolean Equals(SatelliteTerminalDetailedStatusType value) {
            const String MethodName = "::Equals";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            if (value == null) {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Any field added to equals must also be mixed in here, or equal instances could hash
        /// differently.
        /// </summary>
        public override Int32 GetHashCode() {
            const String MethodName = "::GetHashCode";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            // The hash comes from the same fields that Equals compares, so equal instances give
            // equal hash codes.
            unchecked {
                // Standard 17/31 combine. The unchecked block lets the multiplications wrap on
                // overflow instead of throwing, which is expected for hash arithmetic.
                Int32 hash = 17;
                hash = hash * 31 + Status.GetHashCode();
                hash = hash * 31 + FaultDetail.GetHashCode();
                hash = hash * 31 + Temperature.GetHashCode();
                hash = hash * 31 + Esn0.GetHashCode();
                hash = hash * 31 + RxQuality.GetHashCode();
                hash = hash * 31 + Rssi.GetHashCode();
                hash = hash * 31 + RxDropped.GetHashCode();
                hash = hash * 31 + TxAttenuation.GetHashCode();
                hash = hash * 31 + Timestamp.GetHashCode();
                hash = hash * 31 + GpsFix.GetHashCode();
                // Handles a null RxBeamType so hashing never throws. Null and an empty string
                // still differ, because String.Empty hashes to its own string hash, not zero.
                hash = hash * 31 + (RxBeamType == null ? 0 : RxBeamType.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// Every element is written as text, and enums are cast to the same numeric types that
        /// ParseXml parses back: Byte for Status and NetStatus, UInt16 for FaultDetail. Changing
        /// one side without the other breaks round trips.
        /// </summary>
        public override void WriteXml(XmlWriter writer) {
            const String MethodName = "::WriteXml";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            WriteString(writer, XML_Status, ((Byte)Status).ToString());
            WriteString(writer, XML_FaultDetail, ((UInt16)FaultDetail).ToString());
            // Double.ToString uses the current culture. The text round-trips through Double.Parse
            // in ParseXml only when both sides run under a culture with the same decimal
            // separator.
            WriteString(writer, XML_Temperature, Temperature.ToString());
            WriteString(writer, XML_Esn0, Esn0.ToString());
            WriteString(writer, XML_RxQuality, RxQuality.ToString());
            WriteString(writer, XML_Rssi, Rssi.ToString());
            WriteString(writer, XML_RxDropped, RxDropped.ToString());
            WriteString(writer, XML_TxAttenuation, TxAttenuation.ToString());
            WriteString(writer, XML_Timestamp, Timestamp.ToString());
            WriteString(writer, XML_GpsFix, GpsFix.ToString());
            // Written as-is without conversion; RxBeamType is the only string field and is empty,
            // not null, unless a caller assigned null.
            WriteString(writer, XML_RxBeamType, RxBeamType);
            WriteString(writer, XML_NetStatus, ((Byte)NetStatus).ToString());
        }

        /// <summary>
        /// Gets the differences between me and the value passed in.
        /// </summary>
        /// <param name="data">The data to update me with.</param>
        /// <returns>A Hashtable of the items that are different.</returns>
        public Hashtable GetDifferences(SatelliteTerminalDetailedStatusType data) {
            // Compares this instance against data and records this instance's own values, not
            // data's, for each field that differs. The result therefore describes what must be
            // applied to data to make it match this one.
            const String MethodName = "::GetDifferences";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            // With no baseline to compare against, every field counts as changed, so the method
            // returns the whole table produced by ToHashtable instead of a partial one.
            if (data == null) {
                return ToHashtable();
            }

            Hashtable output = new Hashtable();
            // Enums are stored with the same numeric casts as ToHashtable, so a consumer can treat
            // a difference table like a full one, key by key.
            if (Status != data.Status) {
                output.Add(XML_Status, (Byte)Status);
            }
            if (FaultDetail != data.FaultDetail) {
                output.Add(XML_FaultDetail, (UInt16)FaultDetail);
            }
            // Uses the double != operator, so a NaN reading always counts as changed, even when
            // both sides are NaN.
            if (Temperature != data.Temperature) {
                output.Add(XML_Temperature, Temperature);
            }
            if (Esn0 != data.Esn0) {
                output.Add(XML_Esn0, Esn0);
            }
            if (RxQuality != data.RxQuality) {
                output.Add(XML_RxQuality, RxQuality);
            }
            if (Rssi != data.Rssi) {
                output.Add(XML_Rssi, Rssi);
            }
            if (RxDropped != data.RxDropped) {
                output.Add(XML_RxDropped, RxDropped);
            }
            if (TxAttenuation != data.TxAttenuation) {
                output.Add(XML_TxAttenuation, TxAttenuation);
            }
            if (Timestamp != data.Timestamp) {
                output.Add(XML_Timestamp, Timestamp);
            }
            if (GpsFix != data.GpsFix) {
                output.Add(XML_GpsFix, GpsFix);
            }
            // String != compares contents, not references, so two separately built but equal beam
            // names count as unchanged.
            if (RxBeamType != data.RxBeamType) {
                output.Add(XML_RxBeamType, RxBeamType);
            }
            // NetStatus is checked here even though equals ignores it. Two instances can therefore
            // be Equal yet still produce a non-empty difference table holding only NetStatus. This
            // entry stores the LoginStateType value itself, unlike the Byte cast used for it in
            // ToHashtable.
            if(NetStatus != data.NetStatus) {
                output.Add(XML_NetStatus, NetStatus);
            }
            return output;
        }
        #endregion

        #region Serializable
        /// <summary>
        /// Handles one element per call: reader.Name selects the field, and GetXmlText supplies its
        /// text. The parse result overwrites only that field, so elements missing from the input
        /// keep their current values.
        /// </summary>
        protected override void ParseXml(XmlReader reader) {
            const String MethodName = "::ParseXml";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            string value = String.Empty;

            switch (reader.Name) {
                case XML_Status:
                    value = GetXmlText(reader);
                    // Byte.Parse throws FormatException on non-numeric text and OverflowException
                    // above 255; nothing here catches either. The enum cast accepts any byte,
                    // including values with no named member.
                    Status = (OperationalStatusType)Byte.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_FaultDetail:
                    value = GetXmlText(reader);
                    // Parsed as UInt16 to match the width used by WriteXml, so flag values up to
                    // 65535 survive the round trip.
                    FaultDetail = (SatelliteTerminalFaultFlagsValueType)UInt16.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_Temperature:
                    value = GetXmlText(reader);
                    // Parsed with the current culture, so text such as "1.5" needs a culture that
                    // uses '.' as its decimal separator, as the writer did.
                    Temperature = Double.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_Esn0:
                    value = GetXmlText(reader);
                    Esn0 = Double.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_RxQuality:
                    value = GetXmlText(reader);
                    RxQuality = Byte.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_Rssi:
                    value = GetXmlText(reader);
                    Rssi = Double.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_RxDropped:
                    value = GetXmlText(reader);
                    RxDropped = UInt32.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_TxAttenuation:
                    value = GetXmlText(reader);
                    TxAttenuation = Double.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_Timestamp:
                    value = GetXmlText(reader);
                    Timestamp = UInt32.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_GpsFix:
                    value = GetXmlText(reader);
                    GpsFix = Byte.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_RxBeamType:
                    value = GetXmlText(reader);
                    // Taken verbatim, so whitespace or an empty element becomes the beam type
                    // as-is.
                    RxBeamType = value;
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                case XML_NetStatus:
                    value = GetXmlText(reader);
                    // Read as Byte, matching the Byte cast in WriteXml and ToHashtable.
                    NetStatus = (LoginStateType)Byte.Parse(value);
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)CommonLibrary.Debugging.EventId.Information, className + MethodName + ": " + reader.Name + ": " + value);
                    break;

                // An unknown element is logged as an error and skipped rather than rejected, so
                // extra elements in the input do not stop parsing of the known ones.
                default:
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)CommonLibrary.Debugging.EventId.UnhandledException, className + MethodName + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Adds every field, NetStatus included, under its element name. Hashtable.Add throws
        /// ArgumentException on a duplicate key, so the caller's table must not already hold any of
        /// these names.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable) {
            const String MethodName = "::ToHashtable";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            hashtable.Add(XML_Status, (Byte)Status);
            hashtable.Add(XML_FaultDetail, (UInt16)FaultDetail);
            hashtable.Add(XML_Temperature, Temperature);
            hashtable.Add(XML_Esn0, Esn0);
            hashtable.Add(XML_RxQuality, RxQuality);
            hashtable.Add(XML_Rssi, Rssi);
            hashtable.Add(XML_RxDropped, RxDropped);
            hashtable.Add(XML_TxAttenuation, TxAttenuation);
            hashtable.Add(XML_Timestamp, Timestamp);
            hashtable.Add(XML_GpsFix, GpsFix);
            hashtable.Add(XML_RxBeamType, RxBeamType);
            // Narrowed to Byte, the same width as the NetStatus element in WriteXml.
            hashtable.Add(XML_NetStatus, (Byte)(UInt16)NetStatus);
        }

        /// <summary>
        /// Called once per table entry. Each numeric case unboxes entry.Value as Double before
        /// narrowing, so numbers must arrive boxed as double; a boxed byte or int there throws
        /// InvalidCastException.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry) {
            const String MethodName = "::FromHashtable";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            String key = (String)entry.Key;
            switch (key) {
                case XML_Status:
                    // The double-to-Byte cast truncates any fraction, so 2.9 becomes status 2. An
                    // out-of-range double gives an undefined value in an unchecked context.
                    Status = (OperationalStatusType)((Byte)(Double)entry.Value);
                    break;

                case XML_FaultDetail:
                    FaultDetail = (SatelliteTerminalFaultFlagsValueType)((UInt16)(Double)entry.Value);
                    break;

                case XML_Temperature:
                    // Double fields unbox directly, because their stored type already matches.
                    Temperature = (Double)entry.Value;
                    break;

                case XML_Esn0:
                    Esn0 = (Double)entry.Value;
                    break;

                case XML_RxQuality:
                    RxQuality = (Byte)(Double)entry.Value;
                    break;

                case XML_Rssi:
                    Rssi = (Double)entry.Value;
                    break;

                case XML_RxDropped:
                    // Truncates toward zero, so a counter arriving as 5.0 becomes 5 and 5.7 also
                    // becomes 5.
                    RxDropped = (UInt32)(Double)entry.Value;
                    break;

                case XML_TxAttenuation:
                    TxAttenuation = (Double)entry.Value;
                    break;

                case XML_Timestamp:
                    // The timestamp travels as a double. Doubles hold every UInt32 exactly, so
                    // whole-second values come back unchanged.
                    Timestamp = (UInt32)(Double)entry.Value;
                    break;

                case XML_GpsFix:
                    GpsFix = (Byte)(Double)entry.Value;
                    break;

                case XML_RxBeamType:
                    // The cast passes null through, so a null entry leaves RxBeamType null rather
                    // than empty. A non-string value throws InvalidCastException.
                    RxBeamType = (String)entry.Value;
                    break;

                case XML_NetStatus:
                    // Narrowed through UInt16, not Byte as in ParseXml. Both reach the same enum
                    // for values from 0 to 255.
                    NetStatus = (LoginStateType)((UInt16)(double)entry.Value);
                    break;

                // Unknown keys are only logged, so a table may carry extra entries without failing
                // the load.
                default:
                    CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)CommonLibrary.Debugging.EventId.UnhandledException, className + MethodName);
                    break;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Initializes the properties.
        /// </summary>
        private void initializeProperties() {
            // Sets the baseline shared by every constructor. NetStatus is not touched here, so it
            // keeps its current value, which is the enum's zero value on a fresh instance.
            const String MethodName = "::initializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);
            Status = OperationalStatusType.INACTIVE;
            FaultDetail = SatelliteTerminalFaultFlagsValueType.none;
            Temperature = 0.0;
            Esn0 = 0.0;
            RxQuality = 0;
            Rssi = 0.0;
            RxDropped = 0;
            TxAttenuation = 0.0;
            Timestamp = 0;
            GpsFix = 0;
            // Empty rather than null, so a default instance serializes an empty RxBeamType element
            // and compares equal to another default instance.
            RxBeamType = String.Empty;
        }

        /// <summary>
        /// Compares field by field and stops at the first mismatch. Both public Equals overloads
        /// pass this and a non-null other, so in practice only the field checks decide the result.
        /// </summary>
        private Boolean equals(SatelliteTerminalDetailedStatusType a, SatelliteTerminalDetailedStatusType b) {
            const String MethodName = "::equals";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)CommonLibrary.Debugging.EventId.Entering, className + MethodName);            
            // Two nulls count as equal, and exactly one null as unequal, so the helper is
            // symmetric.
            if ((a == null) && (b == null)) {
                return true;
            }

            if ((a == null) || (b == null)) {
                return false;
            }

            if (a.Status != b.Status) {
                return false;
            }

            if (a.FaultDetail != b.FaultDetail) {
                return false;
            }

            // Exact double comparison with no tolerance: 20.0 and 20.000001 differ, and NaN never
            // equals itself, so an instance with a NaN reading is not Equal to its own clone.
            if (a.Temperature != b.Temperature) {
                return false;
            }

            if (a.Esn0 != b.Esn0) {
                return false;
            }

            if (a.RxQuality != b.RxQuality) {
                return false;
            }

            if (a.Rssi != b.Rssi) {
                return false;
            }

            if (a.RxDropped != b.RxDropped) {
                return false;
            }

            if (a.TxAttenuation != b.TxAttenuation) {
                return false;
            }

            if (a.Timestamp != b.Timestamp) {
                return false;
            }

            if (a.GpsFix != b.GpsFix) {
                return false;
            }

            // Compares string contents; null and String.Empty are unequal here.
            if (a.RxBeamType != b.RxBeamType) {
                return false;
            }
            // don't test NetStatus as it is separate to satellite hardware.
            return true;
        }
        #endregion
    }
}
