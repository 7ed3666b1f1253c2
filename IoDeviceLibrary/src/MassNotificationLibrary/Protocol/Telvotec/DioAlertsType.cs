/*
 * Stores a set of DIO alert flags as one byte and exposes each flag as a bool property that tests,
 * sets or clears its bits in that byte. Constructors zero the byte through initializeProperties
 * and then apply a raw byte or copy another instance; Clone works through the copying constructor.
 * WriteXml, ParseXml, ToHashtable and FromHashtable all go through the six named bool properties,
 * so the Reserved6 and ChargerDisabled bits are held only in memory. Equality and hashing use the
 * whole raw byte.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace MassNotificationLibrary.Protocol.Telvotec

{
    /// <summary>
    /// The root element name comes from XML_DioAlerts, the one public name constant; the six
    /// per-flag element names below have no modifier and so are private despite the region name.
    /// </summary>
    [XmlRoot(XML_DioAlerts), System.Runtime.InteropServices.ComVisible(false)]
    public class DioAlertsType : JsonSerializableBase
    {
        #region Private Constants

        /// <summary>
        /// className starts every trace message and is joined with a per-method location string
        /// such as "::Clone".
        /// </summary>
        private const string className = "DioAlertsType";
        #endregion


        #region Public Constants

        public const string XML_DioAlerts = "DioAlerts";
        /// <summary>
        /// These names serve as XML element names and as hashtable keys in WriteXml, ParseXml,
        /// ToHashtable and FromHashtable, so renaming one changes both formats at once.
        /// </summary>
        const string XML_DoorOpen = "DoorOpen";
        const string XML_Mp3PlayerOn = "Mp3PlayerOn";
        const string XML_Fan1RotorLocked = "Fan1RotorLocked";
        const string XML_Fan2RotorLocked = "Fan2RotorLocked";
        const string XML_AlarmSwitch1Active = "AlarmSwitch1Active";
        const string XML_AlarmSwitch2Active = "AlarmSwitch2Active";

        #endregion

        #region Private Properties

        /// <summary>
        /// The single backing byte for every flag and the whole state of the object; each bool
        /// property below reads and writes bits of it, and every constructor zeroes it first
        /// through initializeProperties.
        /// </summary>
        private byte dioFlagsRaw;

        #endregion

        #region Public Properties

        /// <summary>
        /// Raw access kept out of XML; setting it replaces all flag bits at once, including the two
        /// that the serializers never emit.
        /// </summary>
        [XmlIgnore]
        public byte DioFlagsRaw
        {
            get
            {
                return dioFlagsRaw;
            }
            set
            {
                dioFlagsRaw = value;
            }
        }

        /// <summary>
        /// Reinterprets the byte as DioAlertsValueType with no range check; it is read-only, so
        /// changes go through DioFlagsRaw or the bool properties.
        /// </summary>
        [XmlIgnore]
        public DioAlertsValueType DioFlags
        {
            get
            {
                return (DioAlertsValueType)dioFlagsRaw;
            }
        }

        /// <summary>
        /// The getter is true only when every bit of Door_Open is set in the byte; the setter ORs
        /// those bits in for true, or ANDs with their complement for false, so other flags are
        /// untouched. For example, byte 0 becomes nonzero on DoorOpen = true and returns to 0 on
        /// DoorOpen = false. The other flag properties follow the same pattern with their own enum
        /// value.
        /// </summary>
        [XmlElement(XML_DoorOpen, IsNullable = false)]
        public bool DoorOpen { get { return (DioFlags & DioAlertsValueType.Door_Open) == DioAlertsValueType.Door_Open; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.Door_Open; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.Door_Open; } } }

        [XmlElement(XML_Mp3PlayerOn, IsNullable = false)]
        public bool Mp3PlayerOn { get { return (DioFlags & DioAlertsValueType.MP3_Player_On) == DioAlertsValueType.MP3_Player_On; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.MP3_Player_On; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.MP3_Player_On; } } }

        [XmlElement(XML_Fan1RotorLocked, IsNullable = false)]
        public bool Fan1RotorLocked { get { return (DioFlags & DioAlertsValueType.Fan_1_Rotor_Locked) == DioAlertsValueType.Fan_1_Rotor_Locked; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.Fan_1_Rotor_Locked; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.Fan_1_Rotor_Locked; } } }

        [XmlElement(XML_Fan2RotorLocked, IsNullable = false)]
        public bool Fan2RotorLocked { get { return (DioFlags & DioAlertsValueType.Fan_2_Rotor_Locked) == DioAlertsValueType.Fan_2_Rotor_Locked; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.Fan_2_Rotor_Locked; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.Fan_2_Rotor_Locked; } } }

        [XmlElement(XML_AlarmSwitch1Active, IsNullable = false)]
        public bool AlarmSwitch1Active { get { return (DioFlags & DioAlertsValueType.Alarm_Switch_1) == DioAlertsValueType.Alarm_Switch_1; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.Alarm_Switch_1; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.Alarm_Switch_1; } } }

        [XmlElement(XML_AlarmSwitch2Active, IsNullable = false)]
        public bool AlarmSwitch2Active { get { return (DioFlags & DioAlertsValueType.Alarm_Switch_2) == DioAlertsValueType.Alarm_Switch_2; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.Alarm_Switch_2; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.Alarm_Switch_2; } } }

        /// <summary>
        /// Reserved6 and ChargerDisabled are XmlIgnore and are left out of WriteXml, ParseXml and
        /// ToHashtable, so they survive only in memory and through the copying constructor. They
        /// still count in Equals and GetHashCode, which compare the whole byte.
        /// </summary>
        [XmlIgnore]
        public bool Reserved6 { get { return (DioFlags & DioAlertsValueType.Reserved6) == DioAlertsValueType.Reserved6; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.Reserved6; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.Reserved6; } } }

        [XmlIgnore]
        public bool ChargerDisabled { get { return (DioFlags & DioAlertsValueType.Charger_Disabled) == DioAlertsValueType.Charger_Disabled; } set { if (value) { dioFlagsRaw |= (byte)DioAlertsValueType.Charger_Disabled; } else { dioFlagsRaw &= (byte)~DioAlertsValueType.Charger_Disabled; } } }

        #endregion

        #region Constructors

        /// <summary>
        /// Default instance: all flags false, byte 0.
        /// </summary>
        public DioAlertsType()
        {
            string location = "::DioAlertsType()";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            initializeProperties();
        }

        /// <summary>
        /// The byte is taken as is, so any bit pattern is kept, including the Reserved6 and
        /// ChargerDisabled bits that the serializers drop.
        /// </summary>
        public DioAlertsType(byte dioFlags)
        {
            string location = "::DioAlertsType(byte)";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            initializeProperties();

            DioFlagsRaw = dioFlags;
        }

        /// <summary>
        /// Copying constructor used by Clone; a null source leaves the new instance at byte 0
        /// instead of throwing.
        /// </summary>
        public DioAlertsType(DioAlertsType dioFlags)
        {
            string location = "::DioAlertsType(DioStateValueType)";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            initializeProperties();

            if (dioFlags != null)
            {
                DioFlagsRaw = dioFlags.DioFlagsRaw;
            }
        }

        #endregion


        #region IFace MassNotificationLibrary.IDioAlerts

        /// <summary>
        /// returns copy of object
        /// </summary>
        /// <returns>new DioAlertsType object with a copy of data</returns>
        public DioAlertsType Clone()
        {
            string location = "::Clone";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // The only state is one value-type byte, so the clone shares nothing with this
            // instance, and changing a flag on one leaves the other as it was.
            return new DioAlertsType(this);
        }

        public override string ToString()
        {
            string location = "::ToString";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // The text comes from the enum's ToString with underscores turned into spaces, so
            // Door_Open shows as "Door Open"; a value that Enum.ToString cannot name prints as a
            // number.
            return DioFlags.ToString().Replace('_', ' ');
        }

        /// <summary>
        /// Method to check object equality
        /// </summary>
        /// <param name="obj">Any object</param>
        /// <returns>bool value</returns>
        public override bool Equals(object obj)
        {
            string location = "::Equals";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // Null, or any object that is not a DioAlertsType, is unequal; a derived type passes
            // the as cast and is compared on its byte alone.
            if (obj == null)
            {
                return false;
            }

            DioAlertsType DioAlertsObj = obj as DioAlertsType;

            if (DioAlertsObj == null)
            {
                return false;
            }

            return equals(this, DioAlertsObj);
        }

        /// <summary>
        /// This overload is virtual, but Equals(object) calls equals directly, so overriding this
        /// one does not change the other.
        /// </summary>
        public virtual bool Equals(DioAlertsType value)
        {
            string location = "::Equals";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Follows DioFlagsRaw, which equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            string location = "::GetHashCode";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            return dioFlagsRaw.GetHashCode();
        }

        #endregion

        #region IFace XmlSerializable Stuff

        /// <summary>
        /// Writes six child elements in a fixed order, each bool as "True" or "False" from
        /// bool.ToString, which bool.Parse in ParseXml reads back; no enclosing element is written
        /// here.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string location = "::WriteXml";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            WriteString(writer, XML_DoorOpen, DoorOpen.ToString());

            WriteString(writer, XML_Mp3PlayerOn, Mp3PlayerOn.ToString());

            WriteString(writer, XML_Fan1RotorLocked, Fan1RotorLocked.ToString());

            WriteString(writer, XML_Fan2RotorLocked, Fan2RotorLocked.ToString());

            WriteString(writer, XML_AlarmSwitch1Active, AlarmSwitch1Active.ToString());

            WriteString(writer, XML_AlarmSwitch2Active, AlarmSwitch2Active.ToString());
        }

        protected override void ParseXml(XmlReader reader)
        {
            string location = "::ParseXml";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            string XmlText = string.Empty;

            // Dispatches on the current element's name and sets one flag per known name. An
            // element missing from the input leaves its flag at its current value, and a repeated
            // element takes the last value.
            switch (reader.Name)
            {
                case XML_DoorOpen:

                    // bool.Parse accepts "True" or "False" in any case with surrounding
                    // whitespace, and throws FormatException on anything else, for example "1" or
                    // an empty element.
                    XmlText = GetXmlText(reader);

                    DoorOpen = bool.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                case XML_Mp3PlayerOn:

                    XmlText = GetXmlText(reader);

                    Mp3PlayerOn = bool.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                case XML_Fan1RotorLocked:

                    XmlText = GetXmlText(reader);

                    Fan1RotorLocked = bool.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                case XML_Fan2RotorLocked:

                    XmlText = GetXmlText(reader);

                    Fan2RotorLocked = bool.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                case XML_AlarmSwitch1Active:

                    XmlText = GetXmlText(reader);

                    AlarmSwitch1Active = bool.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                case XML_AlarmSwitch2Active:

                    XmlText = GetXmlText(reader);

                    AlarmSwitch2Active = bool.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                default:
                    // Unknown names are logged as errors and otherwise ignored; GetXmlText is
                    // called so that the element's text appears in the log.
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.EventId.LogicError, className + location + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }

        #endregion


        #region Private Functions

        #region IFace CommonLibrary Hashtable serialization

        /// <summary>
        /// Adds six bool entries keyed by the element names; Hashtable.Add throws ArgumentException
        /// if the table passed in already holds any of those keys.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string location = "::ToHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            hashtable.Add(XML_DoorOpen, DoorOpen);

            hashtable.Add(XML_Mp3PlayerOn, Mp3PlayerOn);

            hashtable.Add(XML_Fan1RotorLocked, Fan1RotorLocked);

            hashtable.Add(XML_Fan2RotorLocked, Fan2RotorLocked);

            hashtable.Add(XML_AlarmSwitch1Active, AlarmSwitch1Active);

            hashtable.Add(XML_AlarmSwitch2Active, AlarmSwitch2Active);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string location = "::FromHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // The key must be a string and each value a boxed bool, or the casts here and in the
            // cases below throw InvalidCastException.
            string key = (string)entry.Key;

            switch (key)
            {
                case XML_DoorOpen:

                    DoorOpen = (bool)entry.Value;

                    break;

                case XML_Mp3PlayerOn:

                    Mp3PlayerOn = (bool)entry.Value;

                    break;

                case XML_Fan1RotorLocked:

                    Fan1RotorLocked = (bool)entry.Value;

                    break;

                case XML_Fan2RotorLocked:

                    Fan2RotorLocked = (bool)entry.Value;

                    break;

                case XML_AlarmSwitch1Active:

                    AlarmSwitch1Active = (bool)entry.Value;

                    break;

                case XML_AlarmSwitch2Active:

                    AlarmSwitch2Active = (bool)entry.Value;

                    break;

                default:
                    // Unknown keys only log a LogicError trace and leave the flags unchanged.
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.EventId.LogicError, className + location);
                    break;
            }
        }

        #endregion

        private void initializeProperties()
        {
            string location = "::initializeProperties";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // Clears all eight flag bits; each constructor runs this before applying its argument.
            dioFlagsRaw = 0x00;
        }

        private bool equals(DioAlertsType a, DioAlertsType b)
        {
            string location = "::equals";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // Two instances are equal only when their raw bytes match, so bits the serializers
            // never emit also decide equality. Both null counts as equal, but neither public
            // Equals overload ever passes null here.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.DioFlagsRaw != b.DioFlagsRaw)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
