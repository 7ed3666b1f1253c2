/*
 * Models a two-field CAP code element whose element name is fixed by each subclass. The
 * constructor sets that name and starts both fields empty. WriteXml writes the element with
 * valueName and then value children, and ParseXml fills the matching property for each child the
 * reader is on. The same two fields go into a hashtable and come back from one, and the base class
 * turns that hashtable into JSON such as {"EventCode":{"valueName":"SAME","value":"EQW"}}. Equals
 * needs the same runtime type and identical fields, while isSimilar treats an empty field on this
 * side as matching anything.
 */
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.CAP
{
    /// <summary>
    /// A CAP element made of a valueName and a value child, such as
    /// &lt;eventCode&gt;&lt;valueName&gt;SAME&lt;/valueName&gt;&lt;value&gt;EQW&lt;/value&gt;&lt;/eventCode&gt;.
    /// The element name is given by the subclass (eventCode, parameter, geocode); Info compares
    /// its event codes and parameters as Code.
    /// </summary>
    [ComVisible(false)]
    public abstract class Code : JsonSerializableBase
    {
        #region Constants
        private const string className = "Code";
        /// <summary>
        /// These names are both the XML child element names and the hashtable keys, so the XML and
        /// JSON forms share one spelling; changing one changes both.
        /// </summary>
        public const string XML_valueName = "valueName";
        public const string XML_value = "value";
        #endregion

        #region Properties
        [XmlElement(XML_valueName, IsNullable = false)]
        public string ValueName { get; set; }

        [XmlElement(XML_value, IsNullable = false)]
        public string Value { get; set; }

        /// <summary>
        /// Not serialized itself; it only picks the element WriteXml opens, so an EventCode writes
        /// eventCode and a Geocode writes geocode.
        /// </summary>
        [XmlIgnore]
        protected string ElementName { get; private set; }
        #endregion

        #region Construction
        protected Code(string elementName)
        {
            string tag = "::Code";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);

            ElementName = elementName;
            // The end element name is this element's own name, e.g. parameter for a Parameter.
            ReadXmlEndElementName = elementName;
            // Both fields start empty rather than null, so a fresh object prints "=" from ToString
            // and is similar to any non-null Code.
            ValueName = string.Empty;
            Value = string.Empty;
        }
        #endregion

        #region XML
        public override void WriteXml(XmlWriter writer)
        {
            string tag = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);

            writer.WriteStartElement(ElementName);
            WriteString(writer, XML_valueName, ValueName);
            WriteString(writer, XML_value, Value);
            writer.WriteEndElement();
        }

        protected override void ParseXml(XmlReader reader)
        {
            string tag = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);

            switch (reader.Name)
            {
                // Each call handles only the child the reader is on; an unknown child is traced,
                // and its content goes into neither property.
                case XML_valueName:
                    ValueName = GetXmlText(reader);
                    break;
                case XML_value:
                    Value = GetXmlText(reader);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag + ": unknown element: " + reader.Name);
                    break;
            }
        }
        #endregion

        #region Hashtable
        protected override void ToHashtable(Hashtable hashtable)
        {
            string tag = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);

            hashtable.Add(XML_valueName, ValueName);
            hashtable.Add(XML_value, Value);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string tag = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);

            // A non-string key makes this cast throw; a null value sets the property to null,
            // which Equals, isSimilar and GetHashCode still handle.
            switch ((string)entry.Key)
            {
                case XML_valueName:
                    ValueName = (string)entry.Value;
                    break;
                case XML_value:
                    Value = (string)entry.Value;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag + ": " + entry.Key);
                    break;
            }
        }
        #endregion

        #region Comparison
        public override bool Equals(object obj)
        {
            Code value = obj as Code;
            // The exact runtime type must match, so an EventCode and a Parameter with the same
            // valueName and value are not equal.
            if (value == null || value.GetType() != GetType())
            {
                return false;
            }
            return ValueName == value.ValueName && Value == value.Value;
        }

        public override int GetHashCode()
        {
            // Nulls hash as empty strings, so this never throws; with XOR, equal hashes cancel,
            // e.g. ValueName "X" and Value "X" give 0.
            return (ValueName ?? string.Empty).GetHashCode() ^ (Value ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// A set field here must match the other one; an empty field matches anything.
        /// </summary>
        protected bool isSimilar(Code value)
        {
            string tag = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);

            if (value == null)
            {
                return false;
            }
            // The test is one-sided: this {SAME, ""} against {SAME, EQW} is similar, but swapped
            // it is not, since "EQW" is set and differs from "".
            if (!string.IsNullOrEmpty(ValueName) && (ValueName != value.ValueName))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Value) && (Value != value.Value))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Names of the fields that are not similar, comma separated, e.g. "ValueName,Value".
        /// </summary>
        protected string getDifferences(Code value)
        {
            string tag = "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);

            // With no code to compare, the whole of this one is reported as its ToString text,
            // e.g. "SAME=EQW".
            if (value == null)
            {
                return ToString();
            }
            string diff = string.Empty;
            if (!string.IsNullOrEmpty(ValueName) && (ValueName != value.ValueName))
            {
                diff += "ValueName,";
            }
            if (!string.IsNullOrEmpty(Value) && (Value != value.Value))
            {
                diff += "Value,";
            }
            // The checks mirror isSimilar, so an empty result means isSimilar returns true; when
            // both differ, the trailing comma of "ValueName,Value," is trimmed.
            return diff.TrimEnd(',');
        }

        public override string ToString()
        {
            return ValueName + "=" + Value;
        }
        #endregion
    }

    [XmlRoot(XML_eventCode, IsNullable = false)]
    [ComVisible(false)]
    public class EventCode : Code
    {
        public const string XML_eventCode = "eventCode";

        public EventCode() : base(XML_eventCode) { }

        /// <summary>
        /// These typed wrappers limit the argument to the same subclass at compile time; isSimilar
        /// itself does not check the runtime type.
        /// </summary>
        public bool IsSimilar(EventCode eventCode) { return isSimilar(eventCode); }

        public string GetDifferences(EventCode eventCode) { return getDifferences(eventCode); }
    }

    [XmlRoot(XML_parameter, IsNullable = false)]
    [ComVisible(false)]
    public class Parameter : Code
    {
        public const string XML_parameter = "parameter";

        public Parameter() : base(XML_parameter) { }

        public bool IsSimilar(Parameter parameter) { return isSimilar(parameter); }
    }

    [XmlRoot(XML_geocode, IsNullable = false)]
    [ComVisible(false)]
    public class Geocode : Code
    {
        public const string XML_geocode = "geocode";

        public Geocode() : base(XML_geocode) { }

        public bool IsSimilar(Geocode geocode) { return isSimilar(geocode); }
    }
}
