/*
 * Holds one device status: a StatusFlagsType object and a DeviceFaultsType object, plus
 * attenuation, endpoint volume and a reserved byte. Every constructor first resets all members
 * through initializeProperties, then copies either raw values or another StatusType.
 * WriteXml/ParseXml and ToHashtable/FromHashtable use the same four names and hand the nested
 * parts to the nested types' own serializers, while Reserved stays in memory only. Equals compares
 * all five members, GetHashCode uses only the three value fields, and GetDifferences reports the
 * fields that differ from another status.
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
    /// The root element is named "Status"; ContainsProperty recognises this root name as well as
    /// the four child names.
    /// </summary>
    [XmlRoot(XML_Status), System.Runtime.InteropServices.ComVisible(false)]
    public class StatusType : JsonSerializableBase
    {
        #region Private Constants

        private const string className = "StatusType";

        #endregion

        #region Public Constants

        public const string XML_Status = "Status";
        /// <summary>
        /// These four names serve as XML element names, as hashtable keys, and as the names
        /// ContainsProperty matches; Reserved has no name and is never serialized.
        /// </summary>
        public const string XML_StatusFlags = "StatusFlags";
        public const string XML_Attenuation = "Attenuation";
        public const string XML_EndpointVolume = "EndpointVolume";
        public const string XML_DeviceFaults = "DeviceFaults";

        #endregion

        #region Public Properties

        /// <summary>
        /// Every assignment in this class creates a new instance, so this stays non-null; WriteXml
        /// and ToHashtable still check for null before using it.
        /// </summary>
        [XmlElement(XML_StatusFlags, IsNullable = false)]
        public StatusFlagsType StatusFlags { get; private set; }

        /// <summary>
        /// A signed int with no range check; ToString labels it in dB, and the raw-field
        /// constructor fills it from its volume argument.
        /// </summary>
        [XmlElement(XML_Attenuation, IsNullable = false)]
        public int Attenuation { get; set; }

        /// <summary>
        /// ToString shows this value times 5 as a percent, so 20 prints "100%"; when set from the
        /// raw-field constructor it comes from a byte and lies between 0 and 255.
        /// </summary>
        [XmlElement(XML_EndpointVolume, IsNullable = false)]
        public int EndpointVolume { get; set; }

        /// <summary>
        /// Held only in memory: constructors, ToString, equals and GetHashCode use it, but it is
        /// absent from XML, from the hashtable and from GetDifferences.
        /// </summary>
        [XmlIgnore]
        public byte Reserved { get; private set; }

        [XmlElement(XML_DeviceFaults, IsNullable = false)]
        public DeviceFaultsType DeviceFaults { get; private set; }

        #endregion

        #region Constructors

        public StatusType()
        {
            string location = "::StatusType()";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            initializeProperties();
        }

        /// <summary>
        /// Builds the status from raw fields: the flag byte and the 32-bit fault word are wrapped
        /// in their own types, volume goes to Attenuation unchanged, and endpointVolume widens from
        /// byte to int.
        /// </summary>
        public StatusType(byte statusFlags, uint faultFlags, int volume, byte endpointVolume, byte reserved)
        {
            string location = "::StatusType()";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            initializeProperties();

            StatusFlags = new StatusFlagsType(statusFlags);

            DeviceFaults = new DeviceFaultsType(faultFlags);

            Attenuation = volume;

            EndpointVolume = endpointVolume;

            Reserved = reserved;
        }

        /// <summary>
        /// Copying constructor behind Clone; it builds new nested objects from the source's, so the
        /// copy does not share the StatusFlags or DeviceFaults instances. A null source leaves the
        /// defaults in place.
        /// </summary>
        public StatusType(StatusType status)
        {
            string location = "::StatusType(StatusType)";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            initializeProperties();

            if (status == null)
            {
                return;
            }

            StatusFlags = new StatusFlagsType(status.StatusFlags);

            DeviceFaults = new DeviceFaultsType(status.DeviceFaults);

            Attenuation = status.Attenuation;

            EndpointVolume = status.EndpointVolume;

            Reserved = status.Reserved;
        }

        #endregion


        #region IFace MassNotificationLibrary.IStatusShort

        /// <summary>
        /// Static, and marked new to hide a base member of the same name. The string switch is a
        /// case-sensitive ordinal match on the root name or the four child names, and it returns
        /// false for null, for Reserved, or for anything else.
        /// </summary>
        public new static bool ContainsProperty(string value)
        {
            string location = "::ContainsProperty";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            switch (value)
            {
                case XML_Status: return true;
                case XML_StatusFlags: return true;
                case XML_Attenuation: return true;
                case XML_EndpointVolume: return true;
                case XML_DeviceFaults: return true;

                default: return false;
            }
        }

        /// <summary>
        /// returns copy of object
        /// </summary>
        /// <returns>new StatusType object with a copy of data</returns>
        public StatusType Clone()
        {
            string location = "::Clone";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            return new StatusType(this);
        }

        public override string ToString()
        {
            string location = "::ToString";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // Builds one line of text; for example, Attenuation -6, EndpointVolume 10 and Reserved
            // 10 give "Volume: -6dB, EndpointVolume: 50%, Reserved: 0x0A", placed after the texts
            // of the nested objects.
            return "Flags: " + StatusFlags.ToString()
                + ", Faults: " + DeviceFaults.ToString()
                + ", Volume: " + Attenuation.ToString() + "dB"
                + ", EndpointVolume: " + (EndpointVolume * 5).ToString() + "%"
                + ", Reserved: 0x" + Reserved.ToString("X2");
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

            // Null, or any object that is not a StatusType, is unequal; otherwise equals compares
            // all five members.
            if (obj == null)
            {
                return false;
            }

            StatusType StatusObj = obj as StatusType;

            if (StatusObj == null)
            {
                return false;
            }

            return equals(this, StatusObj);
        }

        /// <summary>
        /// This typed overload is virtual, but Equals(object) calls equals directly, so overriding
        /// this one does not change the other.
        /// </summary>
        public virtual bool Equals(StatusType value)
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
        /// For example, Attenuation 3, EndpointVolume 1 and Reserved 0 hash to 3 ^ 256 = 259. The
        /// nested flags and faults are left out, so objects that differ only in those parts share a
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            string location = "::GetHashCode";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // Built from value fields that equals compares, so equal objects share a hash.
            return Attenuation ^ (EndpointVolume << 8) ^ (Reserved << 16);
        }

        /// <summary>
        /// Writes the children in the order StatusFlags, Attenuation, EndpointVolume, DeviceFaults,
        /// and puts named start and end elements around each nested type's WriteXml output;
        /// Reserved is not written.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string location = "::WriteXml";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            if (StatusFlags != null)
            {
                writer.WriteStartElement(XML_StatusFlags);

                StatusFlags.WriteXml(writer);

                writer.WriteEndElement();
            }

            WriteString(writer, XML_Attenuation, Attenuation.ToString());

            WriteString(writer, XML_EndpointVolume, EndpointVolume.ToString());

            if (DeviceFaults != null)
            {
                writer.WriteStartElement(XML_DeviceFaults);

                DeviceFaults.WriteXml(writer);

                writer.WriteEndElement();
            }
        }

        public Hashtable GetDifferences(StatusType data)
        {
            string location = "::GetDifferences";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // With no status to compare against, this returns what the parameterless ToHashtable
            // produces instead of a set of differences.
            if (data == null)
            {
                return ToHashtable();
            }

            // Holds only the fields that changed, with this object's values, and comes back empty
            // rather than null when nothing differs. For example, Attenuation 3 compared against
            // 5, with everything else equal, gives {"Attenuation": 3}. Reserved is not compared
            // here.
            Hashtable hashtable = new Hashtable();

            if (!StatusFlags.Equals(data.StatusFlags))
            {
                // A changed nested part is added as its own table of differences, and is skipped
                // when the nested GetDifferences returns null.
                Hashtable differencesHashtable = StatusFlags.GetDifferences(data.StatusFlags);

                if (differencesHashtable != null)
                {
                    hashtable.Add(XML_StatusFlags, differencesHashtable);
                }
            }

            if (!DeviceFaults.Equals(data.DeviceFaults))
            {
                Hashtable differencesHashtable = DeviceFaults.GetDifferences(data.DeviceFaults);

                if (differencesHashtable != null)
                {
                    hashtable.Add(XML_DeviceFaults, differencesHashtable);
                }
            }

            if (EndpointVolume != data.EndpointVolume)
            {
                hashtable.Add(XML_EndpointVolume, EndpointVolume);
            }

            if (Attenuation != data.Attenuation)
            {
                hashtable.Add(XML_Attenuation, Attenuation);
            }

            return hashtable;
        }

        #endregion


        #region Private Functions

        protected override void ParseXml(XmlReader reader)
        {
            string location = "::ParseXml";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            string XmlText = string.Empty;

            // Dispatches on the element name; a nested element replaces the current object with a
            // new one before reading into it, so earlier values for that part are dropped.
            switch (reader.Name)
            {
                case XML_StatusFlags:

                    StatusFlags = new StatusFlagsType();

                    StatusFlags.ReadXml(reader);

                    break;

                case XML_Attenuation:

                    // int.Parse throws FormatException on non-numeric text and OverflowException
                    // on values outside the int range.
                    XmlText = GetXmlText(reader);

                    Attenuation = int.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                case XML_EndpointVolume:

                    XmlText = GetXmlText(reader);

                    EndpointVolume = int.Parse(XmlText);

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)Debugging.EventId.ClassInit, className + location + ": " + reader.Name + ": " + XmlText);

                    break;

                case XML_DeviceFaults:

                    DeviceFaults = new DeviceFaultsType();

                    DeviceFaults.ReadXml(reader);

                    break;

                default:
                    // Unknown element names are logged as errors, with their text read through
                    // GetXmlText, and are otherwise skipped.
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.EventId.LogicError, className + location + ": " + reader.Value + ": " + GetXmlText(reader));
                    break;
            }
        }

        #region IFace CommonLibrary Hashtable serialization

        /// <summary>
        /// Nested parts go in as their own hashtables; Add throws ArgumentException if the table
        /// passed in already holds one of these keys.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string location = "::ToHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            if (StatusFlags != null)
            {
                hashtable.Add(XML_StatusFlags, StatusFlags.ToHashtable());
            }

            hashtable.Add(XML_Attenuation, Attenuation);

            hashtable.Add(XML_EndpointVolume, EndpointVolume);

            if (DeviceFaults != null)
            {
                hashtable.Add(XML_DeviceFaults, DeviceFaults.ToHashtable());
            }
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string location = "::FromHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            string key = (string)entry.Key;

            switch (key)
            {
                case XML_StatusFlags:
                    // The new object replaces the old one before the type check, so a value that
                    // is not a Hashtable leaves default flags and logs an error.
                    StatusFlags = new StatusFlagsType();

                    if (entry.Value is Hashtable)
                    {
                        StatusFlags.FromHashtable((Hashtable)entry.Value);
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.EventId.LogicError, className + location);
                    }
                    break;

                case XML_Attenuation:
                    // The boxed value must be a double, since unboxing a boxed int throws
                    // InvalidCastException; the cast to int then drops the fraction, so 3.9 gives
                    // 3.
                    Attenuation = (int)(double)entry.Value;
                    break;

                case XML_EndpointVolume:
                    EndpointVolume = (int)(double)entry.Value;
                    break;

                case XML_DeviceFaults:
                    DeviceFaults = new DeviceFaultsType();

                    if (entry.Value is Hashtable)
                    {
                        DeviceFaults.FromHashtable((Hashtable)entry.Value);
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.EventId.LogicError, className + location);
                    }
                    break;

                default:
                    // Unknown keys only log a LogicError trace and change nothing.
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.EventId.LogicError, className + location);
                    break;
            }
        }

        #endregion

        private void initializeProperties()
        {
            string location = "::initializeProperties";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            // Both nested objects start as fresh defaults, so they are non-null before any
            // constructor argument or any parsing replaces them.
            StatusFlags = new StatusFlagsType();

            DeviceFaults = new DeviceFaultsType();

            Attenuation = 0;

            EndpointVolume = 0;

            Reserved = 0;
        }

        /// <summary>
        /// Compares Attenuation, DeviceFaults, StatusFlags, EndpointVolume and Reserved in that
        /// order and stops at the first mismatch; the nested parts are compared with their own
        /// Equals.
        /// </summary>
        private bool equals(StatusType a, StatusType b)
        {
            string location = "::equals";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.EventId.ClassInit, className + location);

            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (a.Attenuation != b.Attenuation)
            {
                return false;
            }
            else if (!a.DeviceFaults.Equals(b.DeviceFaults))
            {
                return false;
            }
            else if (!a.StatusFlags.Equals(b.StatusFlags))
            {
                return false;
            }
            else if (a.EndpointVolume != b.EndpointVolume)
            {
                return false;
            }
            else if (a.Reserved != b.Reserved)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
