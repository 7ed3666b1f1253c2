/*
 * Holds an RSA key's Modulus and Exponent as plain strings and moves them between XML, a hashtable
 * and JSON. The constructor empties both fields. WriteXml writes an RSAKeyValue element with
 * Modulus and then Exponent, and ParseXml and FromHashtable set whichever field the child element
 * or key names. Equals needs both strings identical, while IsSimilar lets an empty field on this
 * side match anything.
 */
using CommonLibrary.Protocol.JSON;

using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.Security
{
    /// <summary>
    /// An RSA key value (XML-DSig RSAKeyValue: Modulus and Exponent, base64 text). Both parts are
    /// written, copied and compared as opaque strings, like DSAKeyValue.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot(XML_RSAKeyValue)]
    public class RSAKeyValue : JsonSerializableBase
    {
        #region Constant member fields
        public const string XML_RSAKeyValue = "RSAKeyValue";
        private const string className = "RSAKeyValue";
        private const string XML_Modulus = "Modulus";
        private const string XML_Exponent = "Exponent";
        #endregion

        #region Public properties
        [XmlElement(XML_Modulus, IsNullable = false)]
        public string Modulus { get; set; }

        [XmlElement(XML_Exponent, IsNullable = false)]
        public string Exponent { get; set; }
        #endregion

        #region Constructors
        public RSAKeyValue()
            : base()
        {
            var methodName = "::RSAKeyValue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            initializeProperties();
        }
        #endregion

        #region Implementation of IXMLSerialzable contract

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            writer.WriteStartElement(XML_RSAKeyValue);
            WriteString(writer, XML_Modulus, Modulus);
            WriteString(writer, XML_Exponent, Exponent);
            writer.WriteEndElement();
        }
        #endregion

        #region Public methods
        public override bool Equals(object obj)
        {
            // A non-RSAKeyValue argument becomes null through the as cast, and equals then returns
            // false because this is not null.
            return equals(this, obj as RSAKeyValue);
        }

        public virtual bool Equals(RSAKeyValue value)
        {
            return value != null && equals(this, value);
        }

        public override int GetHashCode()
        {
            // Null and empty hash alike, so this never throws, even though equals tells them
            // apart; unequal objects may share a hash.
            return (Modulus ?? string.Empty).GetHashCode() ^ (Exponent ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// An empty or null field here is a wildcard, as in DSAKeyValue.IsSimilar.
        /// </summary>
        public bool IsSimilar(RSAKeyValue rSAKeyValue)
        {
            var methodName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (rSAKeyValue == null)
            {
                return false;
            }

            // One-sided: this {"", "e"} is similar to {"m", "e"}, but {"m", "e"} is not similar to
            // {"", "e"}.
            if (!String.IsNullOrEmpty(Modulus) && (Modulus != rSAKeyValue.Modulus))
            {
                return false;
            }

            return String.IsNullOrEmpty(Exponent) || (Exponent == rSAKeyValue.Exponent);
        }
        #endregion

        #region Implementation of JSonDeserializer
        protected override void ParseXml(XmlReader reader)
        {
            var methodName = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            switch (reader.Name)
            {
                case XML_Modulus:
                    Modulus = GetXmlText(reader);
                    break;
                case XML_Exponent:
                    Exponent = GetXmlText(reader);
                    break;
                default:
                    // The unknown element's text is read only to put it into the trace message.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, className + methodName + ": unknown element: " + reader.Name + ": " + GetXmlText(reader));
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // The keys are the XML child names, so Stringify gives
            // {"RSAKeyValue":{"Modulus":...,"Exponent":...}}; Add throws if either key is already
            // in the table.
            hashtable.Add(XML_Modulus, Modulus);
            hashtable.Add(XML_Exponent, Exponent);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // A non-string key makes this cast throw; a null value sets the field to null, which
            // equals treats as different from an empty string.
            string name = (string)entry.Key;

            switch (name)
            {
                case XML_Modulus:
                    Modulus = (string)entry.Value;
                    break;
                case XML_Exponent:
                    Exponent = (string)entry.Value;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, className + methodName + ": " + name);
                    break;
            }
        }
        #endregion

        #region Private methods
        private void initializeProperties()
        {
            ReadXmlEndElementName = XML_RSAKeyValue;
            // Fields start empty, so a new key value is similar to any non-null RSAKeyValue and
            // equal to another new one.
            Modulus = string.Empty;
            Exponent = string.Empty;
        }

        private bool equals(RSAKeyValue a, RSAKeyValue b)
        {
            if ((a == null) || (b == null))
            {
                // Two nulls count as equal; a single null does not.
                return (a == null) && (b == null);
            }

            return (a.Modulus == b.Modulus) && (a.Exponent == b.Exponent);
        }
        #endregion
    }
}
