/*
 * Holds one combined snapshot of a notification device's status: the base status plus
 * data-acquisition, DIO alert, temperature, battery, amplifier and driver masks, power-module and
 * satellite-terminal readings. It can be built from separate detail objects, copied, compared, and
 * converted to and from XML and a Hashtable. Every constructor calls initializeProperties first,
 * so any field the source does not supply keeps its default. Each format handles the base fields
 * first and then these fields, and names them with the same element-name constants. As a result
 * ContainsProperty, ParseXml, FromHashtable, WriteXml and ToHashtable all agree on the keys.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;

using IoDeviceLibrary.Protocol;

using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using OperationalStatusType = CommonLibrary.Protocol.OperationalStatusType;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// The root element name comes from XML_CombinedStatus, so renaming that constant changes the
    /// root that serialized documents carry.
    /// </summary>
    [XmlRoot(CombinedStatusType.XML_CombinedStatus)]
    [ComVisible(false)]
    public class CombinedStatusType : StatusType
    {
        /// <summary>
        /// Prefixes every trace message and also becomes ReadXmlEndElementName in
        /// initializeProperties.
        /// </summary>
        private const string className = "CombinedStatusType";

        /// <summary>
        /// Public so the XmlRoot attribute and other code can refer to the root name.
        /// </summary>
        public const string XML_CombinedStatus = "CombinedStatus";
        /// <summary>
        /// These are the wire names. ParseXml, FromHashtable, ContainsProperty, WriteXml,
        /// ToHashtable and GetDifferences all match these exact, case-sensitive strings, so
        /// renaming one changes which stored documents and hashtables can be read back.
        /// </summary>
        private const string XML_DamStatus = "DamStatus";
        private const string XML_DioAlerts = "DioAlerts";
        private const string XML_DriversFaulted = "DriversFaulted";
        private const string XML_Temperature = "Temperature";
        private const string XML_BatteryCharge = "BatteryCharge";
        private const string XML_DriversActive = "DriversActive";
        private const string XML_AmpsFaulted = "AmpsFaulted";
        private const string XML_PowerModuleFaultDetail = "PowerModFaultDetail";
        private const string XML_PowerModuleStatus = "PowerModeStatus";
        private const string XML_PowerModuleState = "PowerModState";
        private const string XML_PowerModuleBatteryVoltage = "PowerModBatVolts";
        private const string XML_SatelliteStatus = "SatStatus";
        private const string XML_SatelliteState = "SatState";
        private const string XML_SatelliteFaultDetail = "SatFaults";
        private const string XML_SatelliteRssi = "SatRssi";

        #region Public Properties
        [XmlElement(XML_DamStatus, IsNullable = false)]
        public DataAcquisitionModuleStatusType DataAcquisitionModuleStatus { get; set; }
        [XmlElement(XML_DioAlerts, IsNullable = false)]
        public DioAlertsType DioAlerts { get; set; }
        [XmlElement(XML_Temperature, IsNullable = false)]
        public sbyte Temperature { get; set; }
        [XmlElement(XML_BatteryCharge, IsNullable = false)]
        public byte BatteryCharge { get; set; }
        [XmlElement(XML_AmpsFaulted, IsNullable = false)]
        public BitMask16 AmpsFaulted { get; set; }
        [XmlElement(XML_DriversActive, IsNullable = false)]
        public BitMask32 DriversActive { get; set; }
        [XmlElement(XML_DriversFaulted, IsNullable = false)]
        public BitMask32 DriversFaulted { get; set; }
        [XmlElement(XML_PowerModuleStatus, IsNullable = false)]
        public OperationalStatusType PowerModuleStatus { get; set; }
        [XmlElement(XML_PowerModuleState, IsNullable = false)]
        public uint PowerModuleState { get; set; }
        [XmlElement(XML_PowerModuleFaultDetail, IsNullable = false)]
        public PowerModuleFaultsType PowerModuleFaultDetail { get; set; }
        [XmlElement(XML_PowerModuleBatteryVoltage, IsNullable = false)]
        public double PowerModuleBatteryVoltage { get; set; }
        [XmlElement(XML_SatelliteStatus, IsNullable = false)]
        public OperationalStatusType SatelliteStatus { get; set; }
        [XmlElement(XML_SatelliteState, IsNullable = false)]
        public LoginStateType SatelliteState { get; set; }
        [XmlElement(XML_SatelliteFaultDetail, IsNullable = false)]
        public SatelliteTerminalFaultFlagsValueType SatelliteFaultDetail { get; set; }
        [XmlElement(XML_SatelliteRssi, IsNullable = false)]
        public double SatelliteRssi { get; set; }
        #endregion

        /// <summary>
        /// Leaves every field at the default set by initializeProperties. ParseXml or FromHashtable
        /// fills the fields in later.
        /// </summary>
        public CombinedStatusType(): base()
        {
            const string fn = "::CombinedStatusType()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            initializeProperties();
        }

        /// <summary>
        /// Copies the base status through the base constructor, then takes most fields from
        /// statusDetails and the two detailed-status objects. All three detail arguments are
        /// dereferenced without a null check.
        /// </summary>
        public CombinedStatusType(
            StatusType status,
            StatusDetailsType statusDetails,
            IPowerModuleDetailedStatusType powerModuleDetailedStatus,
            SatelliteTerminalDetailedStatusType satelliteTerminalDetailedStatus,
            UInt32 driversActive
        )
            : base(status)
        {
            const string fn = "::CombinedStatusType()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // Runs before the assignments below, so every field it sets here is then overwritten
            // by the values passed in.
            initializeProperties();

            DataAcquisitionModuleStatus = statusDetails.DataAcquisitionModuleStatus;
            // DioAlerts gets a new instance built from the source alerts, so this object does not
            // hold the source's DioAlerts instance.
            DioAlerts = new DioAlertsType(statusDetails.DioAlerts);
            Temperature = statusDetails.Temperature;
            BatteryCharge = statusDetails.BatteryCharge;
            AmpsFaulted = statusDetails.AmplifierStatus;
            // The active-driver mask comes from the separate driversActive argument, not from
            // statusDetails. The mask is built from that raw value.
            DriversActive = new BitMask32(driversActive);
            DriversFaulted = statusDetails.DriverStatus;
            PowerModuleStatus = powerModuleDetailedStatus.Status;
            PowerModuleState = powerModuleDetailedStatus.State;
            PowerModuleFaultDetail = powerModuleDetailedStatus.FaultDetail;
            PowerModuleBatteryVoltage = powerModuleDetailedStatus.BatteryVoltage;
            SatelliteStatus = satelliteTerminalDetailedStatus.Status;
            SatelliteState = satelliteTerminalDetailedStatus.NetStatus;
            SatelliteFaultDetail = satelliteTerminalDetailedStatus.FaultDetail;
            SatelliteRssi = satelliteTerminalDetailedStatus.Rssi;
        }

        /// <summary>
        /// Copy constructor used by Clone. It rebuilds the base part from the source's raw status
        /// flags, device faults, attenuation, endpoint volume and reserved value. EndpointVolume is
        /// narrowed to a byte on the way in.
        /// </summary>
        public CombinedStatusType(CombinedStatusType combinedStatus) : base(
            combinedStatus.StatusFlags.StatusFlagsRaw,
            combinedStatus.DeviceFaults.DeviceFaultsRaw,
            combinedStatus.Attenuation,
            (byte)combinedStatus.EndpointVolume,
            combinedStatus.Reserved
        ) {
            const string fn = "::CombinedStatusType(CombinedStatusType)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            initializeProperties();

            if (combinedStatus == null) return;

            DataAcquisitionModuleStatus     = combinedStatus.DataAcquisitionModuleStatus;
            // Builds a new DioAlertsType from the source's alerts. Every other member is assigned
            // directly from the source.
            DioAlerts                       = new DioAlertsType(combinedStatus.DioAlerts);
            Temperature                     = combinedStatus.Temperature;
            BatteryCharge                   = combinedStatus.BatteryCharge;
            AmpsFaulted                     = combinedStatus.AmpsFaulted;
            DriversActive                   = combinedStatus.DriversActive;
            DriversFaulted                  = combinedStatus.DriversFaulted;
            PowerModuleStatus               = combinedStatus.PowerModuleStatus;
            PowerModuleState                = combinedStatus.PowerModuleState;
            PowerModuleFaultDetail          = combinedStatus.PowerModuleFaultDetail;
            PowerModuleBatteryVoltage       = combinedStatus.PowerModuleBatteryVoltage;
            SatelliteStatus                 = combinedStatus.SatelliteStatus;
            SatelliteState                  = combinedStatus.SatelliteState;
            SatelliteFaultDetail            = combinedStatus.SatelliteFaultDetail;
            SatelliteRssi                   = combinedStatus.SatelliteRssi;
        }

        /// <summary>
        /// Tells a caller whether a name is a field this type or its base knows. Example: "SatRssi"
        /// returns true, while "satrssi" and "SatelliteRssi" return false, because the switch
        /// matches the wire names exactly.
        /// </summary>
        public static bool ContainsProperty(string value)
        {
            const string fn = "::ContainsProperty";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // The base names are checked first, so anything the base accepts is accepted here too.
            if (StatusType.ContainsProperty(value)) return true;

            switch (value)
            {
                case XML_DamStatus:
                case XML_DioAlerts:
                case XML_DriversFaulted:

                case XML_Temperature:
                case XML_BatteryCharge:
                case XML_DriversActive:
                case XML_AmpsFaulted:
                case XML_PowerModuleFaultDetail:

                case XML_PowerModuleStatus:
                case XML_PowerModuleState:
                case XML_PowerModuleBatteryVoltage:
                case XML_SatelliteStatus:
                case XML_SatelliteState:
                case XML_SatelliteFaultDetail:
                case XML_SatelliteRssi:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Produces an independent instance through the copy constructor. The result compares equal
        /// to this one under equals.
        /// </summary>
        public CombinedStatusType Clone()
        {
            const string fn = "::Clone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            return new CombinedStatusType(this);
        }

        public override string ToString()
        {
            const string fn = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // Builds the log text by appending each field, with labels and units, to the base
            // text. The amp mask is formatted with four hex digits and the driver-fault mask with
            // eight, for example "AmpsFaulted: 0x0003". The DriversActive value is printed under
            // the label AmpChannelPowerState.
            return
                base.ToString()
                    + ", DAM: " + DataAcquisitionModuleStatus.ToString()
                    + ", DIO: " + DioAlerts.ToString()
                    + ", Temperature: " + Temperature.ToString() + " C"
                    + ", BatteryCharge: " + BatteryCharge.ToString() + " %"
                    + ", AmpsFaulted: 0x" + AmpsFaulted.ToString("X4")
                    + ", AmpChannelPowerState: " + DriversActive.ToString()
                    + ", DriversFaulted: 0x" + DriversFaulted.ToString("X8")
                    + ", PowerModuleStatus: " + PowerModuleStatus.ToString()
                    + ", PowerModuleState: " + PowerModuleState.ToString()
                    + ", PowerModuleFaultDetail: " + PowerModuleFaultDetail.ToString()
                    + ", PowerModuleBatteryVoltage: " + PowerModuleBatteryVoltage.ToString()
                    + ", SatelliteStatus: " + SatelliteStatus.ToString()
                    + ", SatelliteState: " + SatelliteState.ToString()
                    + ", SatelliteFaultDetail: " + SatelliteFaultDetail.ToString()
                    + ", SatelliteRssi: " + SatelliteRssi.ToString()
            ;
        }

        /// <summary>
        /// Returns false for null or for any object that is not a CombinedStatusType. Otherwise it
        /// compares field by field through equals.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            const string fn = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            if (obj == null) return false;

            // The as cast turns a different type into null, which the next check rejects without
            // throwing.
            CombinedStatusType value = obj as CombinedStatusType;

            if (value == null) return false;

            return equals(this, value);
        }

        /// <summary>
        /// Typed overload that skips the cast. Its result matches the object overload for the same
        /// argument.
        /// </summary>
        public virtual Boolean Equals(CombinedStatusType value)
        {
            const string fn = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            if (value == null) return false;

            return equals(this, value);
        }

        /// <summary>
        /// Built only from Temperature, BatteryCharge and PowerModuleState. equals compares all
        /// three, so equal instances always get equal hash codes, although many unequal ones
        /// collide.
        /// </summary>
        public override int GetHashCode()
        {
            const string fn = "::GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // BatteryCharge is shifted left by 8 so that its bits mostly land apart from the low
            // bits the other two values fill. For example, a charge of 80 contributes 80 << 8 =
            // 20480.
            return Temperature.GetHashCode() ^ (BatteryCharge.GetHashCode() << 8) ^ PowerModuleState.GetHashCode();
        }

        /// <summary>
        /// Writes the base elements first and then one element per field in a fixed order. ParseXml
        /// dispatches by element name, so it reads the fields back in any order.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            const string fn = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            base.WriteXml(writer);

            // The data-acquisition status is written as a number, which ParseXml reads with
            // UInt16.Parse.
            WriteString(writer, XML_DamStatus, ((UInt16)DataAcquisitionModuleStatus).ToString());
            // DioAlerts is written as a nested element with its own content, and only when it is
            // present. A missing element leaves the reader's default, an empty DioAlertsType.
            if (DioAlerts != null)
            {
                writer.WriteStartElement(XML_DioAlerts);
                DioAlerts.WriteXml(writer);
                writer.WriteEndElement();
            }

            // Numbers are written with the current culture's ToString. PowerModuleBatteryVoltage
            // and SatelliteRssi are read back with double.Parse in the current culture, so the
            // round trip relies on both sides using the same culture.
            WriteString(writer, XML_Temperature, Temperature.ToString());
            WriteString(writer, XML_BatteryCharge, BatteryCharge.ToString());
            WriteString(writer, XML_AmpsFaulted, AmpsFaulted.ToString());
            WriteString(writer, XML_DriversActive, DriversActive.ToString());
            WriteString(writer, XML_DriversFaulted, DriversFaulted.ToString());
            // The status and state enums are written by their names, which ParseXml turns back
            // with Enum.Parse.
            WriteString(writer, XML_PowerModuleStatus, PowerModuleStatus.ToString());
            WriteString(writer, XML_PowerModuleState, PowerModuleState.ToString());
            WriteString(writer, XML_PowerModuleFaultDetail, PowerModuleFaultDetail.ToString());
            WriteString(writer, XML_PowerModuleBatteryVoltage, PowerModuleBatteryVoltage.ToString());
            WriteString(writer, XML_SatelliteStatus, SatelliteStatus.ToString());
            WriteString(writer, XML_SatelliteState, SatelliteState.ToString());
            WriteString(writer, XML_SatelliteFaultDetail, SatelliteFaultDetail.ToString());
            WriteString(writer, XML_SatelliteRssi, SatelliteRssi.ToString());
        }

        /// <summary>Compares the specified <paramref name="data"/> to this instance and returns all different named protocol elements.</summary>
        /// <param name="data">Instance of the encapsulated data to compare against this instance.</param>
        /// <returns>Hashtable of different elements where the key is the XML element name and the value is
        /// element value as it would appear in the XML document.</returns>
        public Hashtable GetDifferences(CombinedStatusType data)
        {
            // Returns only the fields that differ from data, keyed by element name. The values use
            // the same shapes as ToHashtable for most fields, so a caller can send just the
            // changes.
            const string fn = "::GetDifferences";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // With nothing to compare against, every field counts as changed, so the whole table
            // is returned.
            if (data == null) return ToHashtable();

            // Starts from the base differences. Adding a key the base already put in would make
            // Hashtable.Add throw, so the base must not use these names.
            var table = base.GetDifferences(data as StatusType);

            if (DataAcquisitionModuleStatus != data.DataAcquisitionModuleStatus)                        table.Add(XML_DamStatus, DataAcquisitionModuleStatus.ToString());
            // Reads DioFlagsRaw on both sides, so both instances need a non-null DioAlerts here. A
            // change is reported as the full alert table, not just the changed flags.
            if (DioAlerts.DioFlagsRaw != data.DioAlerts.DioFlagsRaw)                                    table.Add(XML_DioAlerts, DioAlerts.ToHashtable());
            if (Temperature != data.Temperature)                                                        table.Add(XML_Temperature, Temperature);
            if (BatteryCharge != data.BatteryCharge)                                                    table.Add(XML_BatteryCharge, BatteryCharge);
            // The fault masks are reported as lists sized to their width, 16 entries for the amps
            // and 32 for the drivers, matching ToHashtable.
            if (AmpsFaulted != data.AmpsFaulted)                                                        table.Add(XML_AmpsFaulted, AmpsFaulted.ToArrayList(16));
            // DriversActive is added here as the mask itself, while ToHashtable adds it as a
            // 32-entry list.
            if (DriversActive != data.DriversActive)                                                    table.Add(XML_DriversActive, DriversActive);
            if (DriversFaulted != data.DriversFaulted)                                                  table.Add(XML_DriversFaulted, DriversFaulted.ToArrayList(32));
            if (PowerModuleStatus != data.PowerModuleStatus)                                            table.Add(XML_PowerModuleStatus, PowerModuleStatus);
            if (PowerModuleState != data.PowerModuleState)                                              table.Add(XML_PowerModuleState, PowerModuleState);
            if ((object)PowerModuleFaultDetail != (object)data.PowerModuleFaultDetail)                  table.Add(XML_PowerModuleFaultDetail, PowerModuleFaultDetail);
            if (PowerModuleBatteryVoltage != data.PowerModuleBatteryVoltage)                            table.Add(XML_PowerModuleBatteryVoltage, PowerModuleBatteryVoltage);

            if (SatelliteStatus != data.SatelliteStatus)                                                table.Add(XML_SatelliteStatus, SatelliteStatus);
            if (SatelliteState != data.SatelliteState)                                                  table.Add(XML_SatelliteState, SatelliteState);
            if (SatelliteFaultDetail != data.SatelliteFaultDetail)                                      table.Add(XML_SatelliteFaultDetail, SatelliteFaultDetail);
            if (SatelliteRssi != data.SatelliteRssi)                                                    table.Add(XML_SatelliteRssi, SatelliteRssi);

            return table;
        }

        /// <summary>
        /// Handles the single element the reader is on, chosen by reader.Name. Each value case
        /// reads the element's text, converts it to the field's type and logs the raw text. A
        /// malformed value makes the Parse call throw, and the field keeps its previous value.
        /// </summary>
        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            const string fn = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            string value = string.Empty;
            switch (reader.Name)
            {
                // The text is parsed as UInt16, then narrowed to a byte before the enum cast. In
                // the default unchecked context 258 becomes 2, so only values 0 to 255 survive
                // unchanged.
                case XML_DamStatus:             value = GetXmlText(reader);  DataAcquisitionModuleStatus = (DataAcquisitionModuleStatusType)(byte)UInt16.Parse(value);         Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                // Replaces the alerts with a fresh instance and lets DioAlertsType read its own
                // nested content from the reader.
                case XML_DioAlerts:             DioAlerts = new DioAlertsType();    DioAlerts.ReadXml(reader);                                                              break;

                case XML_Temperature:           value = GetXmlText(reader);  Temperature = sbyte.Parse(value);                                                              Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_BatteryCharge:         value = GetXmlText(reader);  BatteryCharge = byte.Parse(value);                                                             Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                // The masks come back from the plain numbers that WriteXml wrote through the
                // masks' ToString.
                case XML_AmpsFaulted:           value = GetXmlText(reader);  AmpsFaulted = (BitMask16)UInt16.Parse(value);                                                  Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_DriversActive:         value = GetXmlText(reader);  DriversActive = (BitMask32)UInt32.Parse(value);                                                Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_DriversFaulted:        value = GetXmlText(reader);  DriversFaulted = (BitMask32)UInt32.Parse(value);                                               Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                // WriteXml stores the flag names, e.g. "Power_Off, Charger_Com", which Enum.Parse reads back.
                case XML_PowerModuleFaultDetail: value = GetXmlText(reader);  PowerModuleFaultDetail = new PowerModuleFaultsType((UInt32)(PowerModuleFaultFlagsValueType)Enum.Parse(typeof(PowerModuleFaultFlagsValueType), value)); Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;

                // Enum.Parse accepts the member names that WriteXml writes and also plain numeric
                // text. An unknown name throws ArgumentException.
                case XML_PowerModuleStatus:     value = GetXmlText(reader);  PowerModuleStatus = (OperationalStatusType)Enum.Parse(typeof(OperationalStatusType), value);     Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_PowerModuleState:      value = GetXmlText(reader);  PowerModuleState = uint.Parse(value);                                                            Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_PowerModuleBatteryVoltage: value = GetXmlText(reader);  PowerModuleBatteryVoltage = double.Parse(value);                                             Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_SatelliteStatus:       value = GetXmlText(reader);  SatelliteStatus = (OperationalStatusType)Enum.Parse(typeof(OperationalStatusType), value);       Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_SatelliteState:        value = GetXmlText(reader);  SatelliteState = (LoginStateType)Enum.Parse(typeof(LoginStateType), value);                     Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_SatelliteFaultDetail:  value = GetXmlText(reader);  SatelliteFaultDetail = (SatelliteTerminalFaultFlagsValueType)Enum.Parse(typeof(SatelliteTerminalFaultFlagsValueType), value); Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;
                case XML_SatelliteRssi:         value = GetXmlText(reader);  SatelliteRssi = double.Parse(value);                                                             Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + fn + ": " + reader.Name + ": " + value); break;

                // Any name this type does not own goes to the base, so the base fields are still
                // parsed.
                default: base.ParseXml(reader); break;
            }
        }

        /// <summary>
        /// Fills the given table with the base entries and then one entry per field, keyed by
        /// element name. FromHashtable reverses this entry by entry.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string fn = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // Base entries go in first. Any key collision with a name below would make Add throw
            // ArgumentException.
            base.ToHashtable(hashtable);
            // Stored as a number, which FromHashtable expects to arrive as a Double.
            hashtable.Add(XML_DamStatus, (UInt16)DataAcquisitionModuleStatus);
            if (DioAlerts != null) hashtable.Add(XML_DioAlerts, DioAlerts.ToHashtable());
            hashtable.Add(XML_Temperature, Temperature);
            hashtable.Add(XML_BatteryCharge, BatteryCharge);
            // Masks are stored as lists whose length matches their width, 32 for the drivers and
            // 16 for the amps. FromHashtable takes such a list back through FromArrayList.
            hashtable.Add(XML_DriversActive, DriversActive.ToArrayList(32));
            hashtable.Add(XML_AmpsFaulted, AmpsFaulted.ToArrayList(16));
            // The fault flags go in as their raw number, which FromHashtable reads back.
            hashtable.Add(XML_PowerModuleFaultDetail, PowerModuleFaultDetail.FaultsRaw);
            hashtable.Add(XML_DriversFaulted, DriversFaulted.ToArrayList(32));
            hashtable.Add(XML_PowerModuleStatus, PowerModuleStatus);
            hashtable.Add(XML_PowerModuleState, PowerModuleState);
            hashtable.Add(XML_PowerModuleBatteryVoltage, PowerModuleBatteryVoltage);
            hashtable.Add(XML_SatelliteStatus, SatelliteStatus);
            hashtable.Add(XML_SatelliteState, SatelliteState);
            hashtable.Add(XML_SatelliteFaultDetail, SatelliteFaultDetail);
            hashtable.Add(XML_SatelliteRssi, SatelliteRssi);
        }

        /// <summary>
        /// Applies one key and value pair. Every numeric value is unboxed as Double first, so a
        /// table built with other boxed numeric types, such as the ints, bytes and enums
        /// ToHashtable stores, throws InvalidCastException here.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string fn = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // A non-string key throws at this cast before any field changes.
            var key = (string)entry.Key;
            switch (key)
            {
                // Double to UInt16 to byte to the enum. The same narrowing as in ParseXml applies,
                // so only 0 to 255 keep their value.
                case XML_DamStatus:             DataAcquisitionModuleStatus = (DataAcquisitionModuleStatusType)(byte)(UInt16)(Double)entry.Value; break;
                case XML_DioAlerts:
                    // The alerts are reset even when the value is not a Hashtable. In that case an
                    // error is traced and the alerts stay empty.
                    DioAlerts = new DioAlertsType();
                    if (entry.Value is Hashtable) DioAlerts.FromHashtable(entry.Value as Hashtable);
                    else Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + fn);
                    break;
                case XML_Temperature:           Temperature = (sbyte)(Double)entry.Value;  break;
                case XML_BatteryCharge:         BatteryCharge = (byte)(Double)entry.Value;  break;
                // Accepts either a list of bits or a plain number, so hashtables from either
                // source can be read.
                case XML_DriversActive:         if (entry.Value is ArrayList) DriversActive.FromArrayList(entry.Value as ArrayList); else DriversActive = (BitMask32)((UInt32)(Double)entry.Value);  break;
                case XML_AmpsFaulted:           if (entry.Value is ArrayList) AmpsFaulted.FromArrayList(entry.Value as ArrayList); else AmpsFaulted = (BitMask16)((UInt16)(Double)entry.Value);  break;
                case XML_PowerModuleFaultDetail: PowerModuleFaultDetail = new PowerModuleFaultsType((UInt32)(UInt16)(Double)entry.Value);  break;
                case XML_DriversFaulted:        if (entry.Value is ArrayList) DriversFaulted.FromArrayList(entry.Value as ArrayList); else DriversFaulted = (BitMask32)((UInt32)(Double)entry.Value);  break;
                // The status enums are rebuilt from a byte, so a stored value outside 0 to 255
                // does not come back unchanged.
                case XML_PowerModuleStatus:     PowerModuleStatus = (OperationalStatusType)(Byte)(Double)entry.Value;  break;
                case XML_PowerModuleState:      PowerModuleState = (UInt16)(Double)entry.Value;  break;
                // Voltage and RSSI are unboxed straight from Double with no narrowing, so they
                // keep full precision.
                case XML_PowerModuleBatteryVoltage: PowerModuleBatteryVoltage = (Double)entry.Value;  break;
                case XML_SatelliteStatus:       SatelliteStatus = (OperationalStatusType)(Byte)(Double)entry.Value;  break;
                case XML_SatelliteState:        SatelliteState = (LoginStateType)(UInt16)(Double)entry.Value;  break;
                case XML_SatelliteFaultDetail:  SatelliteFaultDetail = (SatelliteTerminalFaultFlagsValueType)(UInt16)(Double)entry.Value;  break;
                case XML_SatelliteRssi:         SatelliteRssi = (Double)entry.Value;  break;

                // Keys this type does not own go to the base, so base fields in the same table
                // still apply.
                default: base.FromHashtable(entry); break;
            }
        }

        /// <summary>
        /// Sets the starting value of every field. All constructors call it first, and any field
        /// that the later XML, hashtable or copy steps do not supply keeps the value set here.
        /// </summary>
        private void initializeProperties()
        {
            const string fn = "::initializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // Sets the end-element name that the base XML reading uses for this type.
            ReadXmlEndElementName           = className;
            // These defaults are what an empty instance reports. Two freshly constructed instances
            // compare equal under equals.
            DataAcquisitionModuleStatus     = DataAcquisitionModuleStatusType.Inactive;
            DioAlerts                       = new DioAlertsType();
            Temperature                     = 0;
            BatteryCharge                   = 0;
            AmpsFaulted                     = (BitMask16)(UInt16)0;
            DriversActive                   = new BitMask32();
            DriversFaulted                  = (BitMask32)0u;
            PowerModuleStatus               = OperationalStatusType.INACTIVE;
            PowerModuleState                = 0u;
            PowerModuleFaultDetail          = new PowerModuleFaultsType();
            PowerModuleBatteryVoltage       = 0d;
            SatelliteStatus                 = OperationalStatusType.INACTIVE;
            SatelliteState                  = LoginStateType.Acquired;
            SatelliteFaultDetail            = SatelliteTerminalFaultFlagsValueType.none;
            SatelliteRssi                   = 0d;
        }

        /// <summary>
        /// Compares every field of this type. The base fields are not compared, so instances that
        /// differ only in base status count as equal.
        /// </summary>
        private Boolean equals(CombinedStatusType left, CombinedStatusType right)
        {
            const string fn = "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + fn);

            // Two nulls count as equal, and exactly one null does not.
            if (left == null && right == null) return true;
            if (left == null || right == null) return false;

            if (left.DataAcquisitionModuleStatus != right.DataAcquisitionModuleStatus) return false;

            // DioAlerts are compared by their raw flags when both are present. When only one side
            // has alerts, the instances differ.
            if (left.DioAlerts != null && right.DioAlerts != null)
            {
                if (left.DioAlerts.DioFlagsRaw != right.DioAlerts.DioFlagsRaw) return false;
            }
            else if (left.DioAlerts != null || right.DioAlerts != null) return false;

            // The doubles are compared exactly. A voltage or RSSI that differs in its last bit
            // makes the instances unequal.
            if (left.Temperature != right.Temperature) return false;
            if (left.BatteryCharge != right.BatteryCharge) return false;
            if (left.AmpsFaulted != right.AmpsFaulted) return false;
            if (left.DriversActive != right.DriversActive) return false;
            if (left.DriversFaulted != right.DriversFaulted) return false;
            if (left.PowerModuleBatteryVoltage != right.PowerModuleBatteryVoltage) return false;
            if ((object)left.PowerModuleFaultDetail != (object)right.PowerModuleFaultDetail) return false;
            if (left.PowerModuleState != right.PowerModuleState) return false;
            if (left.PowerModuleStatus != right.PowerModuleStatus) return false;
            if (left.SatelliteFaultDetail != right.SatelliteFaultDetail) return false;
            if (left.SatelliteRssi != right.SatelliteRssi) return false;
            if (left.SatelliteState != right.SatelliteState) return false;
            if (left.SatelliteStatus != right.SatelliteStatus) return false;

            // Reaching here means every compared field matched.
            return true;
        }
    }
}
