/*
 * Holds a DSA key as seven text parts and moves them between XML and a Hashtable. Writing goes
 * through WriteXml, which emits one DSAKeyValue element with seven children. Reading runs through
 * the base ReadXml loop, which hands each child start element to ParseXml until the end tag named
 * by ReadXmlEndElementName. The constructor must set that name before any read. ToHashtable and
 * FromHashtable map the same seven names to and from Hashtable entries. Equals and GetHashCode use
 * exact field matches, while IsSimilar treats empty fields on the calling side as wildcards.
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
    /// A DSA key value with each part held as text. Every part is written, copied and compared as
    /// an opaque string.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot(XML_DSAKeyValue)]
    public class DSAKeyValue : JsonSerializableBase
    {
        #region Constant member fields
        /// <summary>
        /// This one name is the XmlRoot name, the element that WriteXml opens, and the end tag that
        /// stops the read loop, so renaming it changes all three at once.
        /// </summary>
        public const string XML_DSAKeyValue = "DSAKeyValue";
        private const string className = "DSAKeyValue";
        /// <summary>
        /// Each child name does three jobs: it is the written element name, a ParseXml case label,
        /// and a Hashtable key. A rename therefore changes the XML and the Hashtable form together.
        /// </summary>
        private const string XML_P = "P";
        private const string XML_Q = "Q";
        private const string XML_G = "G";
        private const string XML_Y = "Y";
        private const string XML_J = "J";
        private const string XML_Seed = "Seed";
        private const string XML_PgenCounter = "PgenCounter";
        #endregion

        #region Public properties
        /// <summary>
        /// WriteXml and ParseXml refer to the same constants, so the element name in this attribute
        /// and the one the hand-written code uses cannot drift apart.
        /// </summary>
        [XmlElement(XML_P, IsNullable = false)]
        public string P { get; set; }

        [XmlElement(XML_Q, IsNullable = false)]
        public string Q { get; set; }

        [XmlElement(XML_G, IsNullable = false)]
        public string G { get; set; }

        [XmlElement(XML_Y, IsNullable = false)]
        public string Y { get; set; }

        [XmlElement(XML_J, IsNullable = false)]
        public string J { get; set; }

        [XmlElement(XML_Seed, IsNullable = false)]
        public string Seed { get; set; }

        [XmlElement(XML_PgenCounter, IsNullable = false)]
        public string PgenCounter { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Any value a base constructor gives ReadXmlEndElementName is replaced here by
        /// initializeProperties, which also sets every field to empty.
        /// </summary>
        public DSAKeyValue()
            : base()
        {
            var methodName = "::DSAKeyValue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            initializeProperties();
        }
        #endregion

        #region Implementation of IXMLSerialzable contract

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Unlike Algorithm, this opens and closes its own element. All seven children are
            // always written, and an empty value produces an empty element.
            writer.WriteStartElement(XML_DSAKeyValue);
            // Children always come out in this fixed order. ParseXml switches on the element name,
            // so it reads them back in any order.
            WriteString(writer, XML_P, P);
            WriteString(writer, XML_Q, Q);
            WriteString(writer, XML_G, G);
            WriteString(writer, XML_Y, Y);
            WriteString(writer, XML_J, J);
            WriteString(writer, XML_Seed, Seed);
            WriteString(writer, XML_PgenCounter, PgenCounter);
            writer.WriteEndElement();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// A null or non-DSAKeyValue argument returns false instead of throwing. A subclass
        /// instance passes the as cast and is compared on the seven fields only.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (obj == null)
            {
                return false;
            }

            DSAKeyValue DSAKeyValue = obj as DSAKeyValue;

            if (DSAKeyValue == null)
            {
                return false;
            }

            return equals(this, DSAKeyValue);
        }

        /// <summary>
        /// For a non-null argument this gives the same result as the object overload, because both
        /// end in the private equals.
        /// </summary>
        public virtual bool Equals(DSAKeyValue value)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Starts at 17, then for each field multiplies by 31 and adds that field's hash, with null
        /// adding 0. With every field null, the first two steps give 527 and 16337. Equal objects
        /// hold identical strings, so they always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Later multiplications pass int.MaxValue, so unchecked makes them wrap instead of
            // throwing OverflowException in a checked build.
            unchecked
            {
                int hash = 17;
                hash = (hash * 31) + (P == null ? 0 : P.GetHashCode());
                hash = (hash * 31) + (Q == null ? 0 : Q.GetHashCode());
                hash = (hash * 31) + (G == null ? 0 : G.GetHashCode());
                hash = (hash * 31) + (Y == null ? 0 : Y.GetHashCode());
                hash = (hash * 31) + (J == null ? 0 : J.GetHashCode());
                hash = (hash * 31) + (Seed == null ? 0 : Seed.GetHashCode());
                hash = (hash * 31) + (PgenCounter == null ? 0 : PgenCounter.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// Only this instance's fields act as wildcards; the argument's fields do not. If this P is
        /// "a" and the argument's P is "", the result is false, yet the reverse call returns true.
        /// </summary>
        public bool IsSimilar(DSAKeyValue dSAKeyValue)
        {
            var methodName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (dSAKeyValue == null)
            {
                return false;
            }

            // Each empty or null field here is a wildcard. For example, with only P set to "a",
            // any value whose P is "a" is similar, whatever its other fields hold.
            if (!String.IsNullOrEmpty(P) && (P != dSAKeyValue.P))
            {
                return false;
            }

            if (!String.IsNullOrEmpty(Q) && (Q != dSAKeyValue.Q))
            {
                return false;
            }

            if (!String.IsNullOrEmpty(G) && (G != dSAKeyValue.G))
            {
                return false;
            }

            if (!String.IsNullOrEmpty(Y) && (Y != dSAKeyValue.Y))
            {
                return false;
            }

            if (!String.IsNullOrEmpty(J) && (J != dSAKeyValue.J))
            {
                return false;
            }

            if (!String.IsNullOrEmpty(Seed) && (Seed != dSAKeyValue.Seed))
            {
                return false;
            }

            // Same wildcard rule as the fields above, applied to the last field.
            return !String.IsNullOrEmpty(PgenCounter) && (PgenCounter != dSAKeyValue.PgenCounter)
                ? false
                : true;
        }

        #endregion

        #region Implementation of JSonDeserializer
        /// <summary>
        /// The base loop reads past the DSAKeyValue start tag before calling this method, so only
        /// child elements arrive here. The reader sits on each child's start tag.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            var methodName = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            var name = reader.Name;

            switch (name)
            {
                // Each matched value goes to the trace at Information level. GetXmlText returns ""
                // for a self-closing child, and also for one whose first content is not text.
                case XML_P:
                    P = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":P " + P);
                    break;
                case XML_Q:
                    Q = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":Q " + Q);
                    break;
                case XML_G:
                    G = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":G " + G);
                    break;
                case XML_Y:
                    Y = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":Y " + Y);
                    break;
                case XML_J:
                    J = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":J " + J);
                    break;
                case XML_Seed:
                    Seed = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":Seed " + Seed);
                    break;
                case XML_PgenCounter:
                    PgenCounter = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":PgenCounter " + PgenCounter);
                    break;
                // Operands are evaluated left to right, so reader.Name in the message is read
                // before GetXmlText moves the reader off the unknown element.
                default:
                    // GetXmlText is called here too, so an unknown element's text is consumed and
                    // logged before the loop moves on.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, className + methodName + ": unknown element: " + reader.Name + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Hashtable accepts null values, so a field that FromHashtable set to null is stored as a
        /// null entry and not skipped.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Hashtable.Add throws ArgumentException on a key already present. The table must not
            // already hold any of these seven keys.
            hashtable.Add(XML_P, P);
            hashtable.Add(XML_Q, Q);
            hashtable.Add(XML_G, G);
            hashtable.Add(XML_Y, Y);
            hashtable.Add(XML_J, J);
            hashtable.Add(XML_Seed, Seed);
            hashtable.Add(XML_PgenCounter, PgenCounter);
        }

        /// <summary>
        /// Handles one entry per call and sets at most one field. An unknown key is only logged,
        /// and all fields keep their earlier values.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // The key must be a string and each matched value a string, or the casts throw
            // InvalidCastException. A null value is stored as null.
            string name = (string)entry.Key;

            switch (name)
            {
                case XML_P:
                    P = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":P " + P);
                    break;
                case XML_Q:
                    Q = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":Q " + Q);
                    break;
                case XML_G:
                    G = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":G " + G);
                    break;
                case XML_Y:
                    Y = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":Y " + Y);
                    break;
                case XML_J:
                    J = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":J " + J);
                    break;
                case XML_Seed:
                    Seed = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":Seed " + Seed);
                    break;
                case XML_PgenCounter:
                    PgenCounter = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceEvents.General, className + methodName + ":PgenCounter " + PgenCounter);
                    break;
                // Nothing is thrown for an unknown key, so an entry with a misspelled name is
                // dropped and only an Error trace records it.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, className + methodName + ": " + name);
                    break;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Called only from the constructor, so these values apply to new instances and are never
        /// restored later.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);
            // The read loop ends at the closing DSAKeyValue tag. Inner end tags such as P do not
            // match this name, so they do not stop it.
            ReadXmlEndElementName = XML_DSAKeyValue;

            // Every field starts empty, not null, so a new instance is similar to any key. Null
            // can still come in later through FromHashtable.
            P = string.Empty;
            Q = string.Empty;
            G = string.Empty;
            Y = string.Empty;
            J = string.Empty;
            Seed = string.Empty;
            PgenCounter = string.Empty;
        }

        /// <summary>
        /// Fields are compared in order and the first difference returns false. Null and empty
        /// count as different.
        /// </summary>
        private bool equals(DSAKeyValue a, DSAKeyValue b)
        {
            var methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Both call sites pass this and an argument already checked for null, so neither null
            // branch is reached from them.
            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a == null) || (b == null))
            {
                return false;
            }

            // The != operator compares strings ordinally, so "A" and "a" differ, and so do "a" and
            // "a " because nothing is trimmed.
            if (a.P != b.P)
            {
                return false;
            }

            if (a.Q != b.Q)
            {
                return false;
            }

            if (a.G != b.G)
            {
                return false;
            }

            if (a.Y != b.Y)
            {
                return false;
            }

            if (a.J != b.J)
            {
                return false;
            }

            if (a.Seed != b.Seed)
            {
                return false;
            }

            // Reached only when the first six fields match, so PgenCounter alone decides the
            // result here.
            return a.PgenCounter != b.PgenCounter ? false : true;
        }
        #endregion
    }
}
