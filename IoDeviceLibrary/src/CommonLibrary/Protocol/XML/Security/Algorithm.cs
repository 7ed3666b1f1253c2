/*
 * Models an XML signature element whose only content is a string attribute named Algorithm, held
 * in Attribute. Algorithm reads that attribute from the reader's current node and writes it before
 * closing the element. It also maps the value to and from a hashtable entry through hooks
 * inherited from JsonSerializableBase. CanonicalizationMethod, SignatureMethod, Transform and
 * DigestMethod differ only in element name: each constructor sets the end-element name, and each
 * WriteXml opens its element before the base writes the attribute and closes it. AlgorithmTest
 * parses a sample DigestMethod, writes it back and traces the timings and the output.
 */
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML;

using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Debugging = CommonLibrary.Debugging;

namespace CommonLibrary.Protocol.XML.Security
{
    [ComVisible(false)]
    public class Algorithm : JsonSerializableBase
    {
        #region Constant member fields
        /// <summary>
        /// One constant serves as the XML attribute name, the child element name ParseXml accepts,
        /// the hashtable key and the default end-element name, so changing it changes all four.
        /// </summary>
        protected const string XML_Algorithm = "Algorithm";
        private const string className = "Algorithm";
        #endregion

        #region Public properties
        /// <summary>
        /// Starts as an empty string from the constructor. ReadXml can leave it null when the node
        /// has no Algorithm attribute.
        /// </summary>
        [XmlAttribute(XML_Algorithm)]
        public string Attribute { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Base constructors run first, so the end-element name set here replaces the base default.
        /// Subclass constructors run afterwards and replace it again with their own name.
        /// </summary>
        public Algorithm()
            : base()
        {
            var methodName = "::Algorithm";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, Algorithm.className + methodName);

            initializeProperties();
        }
        #endregion

        #region Implementation of IXMLSerialzable contract
        /// <summary>
        /// Replaces the base element loop. It takes the attribute from the node the reader is on
        /// and does not move the reader, so the caller must already have positioned it on the
        /// element. XmlReader.GetAttribute returns null for a missing attribute, so Attribute then
        /// becomes null, not empty.
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);
            Attribute = reader.GetAttribute(XML_Algorithm);
        }

        /// <summary>
        /// Writes the attribute and then ends the current element, so a caller must already have
        /// opened one. Each subclass does this with WriteStartElement, which yields a single
        /// self-closing element such as DigestMethod.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            var methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);
            writer.WriteAttributeString(XML_Algorithm, Attribute);
            writer.WriteEndElement();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Any Algorithm subclass passes the as-cast, and only Attribute is compared. A
        /// DigestMethod and a Transform with the same Attribute therefore compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);
            if (obj == null)
            {
                return false;
            }

            Algorithm DSAKeyValue = obj as Algorithm;

            if (DSAKeyValue == null)
            {
                return false;
            }

            return equals(this, DSAKeyValue);
        }

        /// <summary>
        /// Typed overload with the same rule. A null argument gives false instead of being
        /// compared.
        /// </summary>
        public virtual bool Equals(Algorithm value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Hashes only Attribute, matching what equals compares. A null Attribute maps to 0, so
        /// objects read without the attribute can still be hashed.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            return (Attribute == null) ? 0 : Attribute.GetHashCode();
        }

        /// <summary>
        /// Treats an empty or null Attribute on this object as a wildcard: an empty value is
        /// similar to anything, while "x" is similar only to "x". The test is one-sided, so
        /// a.IsSimilar(b) and b.IsSimilar(a) can differ. A null argument gives false.
        /// </summary>
        public bool IsSimilar(Algorithm algorithm)
        {
            string methodName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (algorithm == null)
            {
                return false;
            }

            if (!String.IsNullOrEmpty(Attribute) && (Attribute != algorithm.Attribute))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Handles one start element reached by the base ReadXml loop. An element named Algorithm
        /// supplies Attribute from its text through GetXmlText; any other name is traced at Error
        /// level and otherwise ignored.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            var methodName = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            switch (reader.Name)
            {
                case XML_Algorithm:
                    Attribute = GetXmlText(reader);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, className + methodName + ": " + reader.Name);
                    break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws if the key is already present, so the table must not yet hold the
        /// Algorithm key. A null Attribute is stored as a null value.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            var methodName = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            hashtable.Add(XML_Algorithm, Attribute);
        }

        /// <summary>
        /// Handles one entry. The key must be a string and the value a string or null, or the casts
        /// throw InvalidCastException. Unknown keys are traced and leave Attribute unchanged.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            var methodName = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            string name = (string)entry.Key;

            switch (name)
            {
                case XML_Algorithm:
                    Attribute = (string)entry.Value;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, className + methodName + ": " + name);
                    break;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Starting Attribute at empty makes a fresh instance similar to anything under IsSimilar,
        /// and two fresh instances equal.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);
            this.ReadXmlEndElementName = XML_Algorithm;
            this.Attribute = String.Empty;
        }

        /// <summary>
        /// Compares Attribute with ordinal, case-sensitive string equality, and two null values
        /// count as equal. Both callers pass this as a, so in practice only the null check on b can
        /// trigger.
        /// </summary>
        private bool equals(Algorithm a, Algorithm b)
        {
            string methodName = "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a == null) || (b == null))
            {
                return false;
            }

            if (a.Attribute != b.Attribute)
            {
                return false;
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Same data as Algorithm, written as a CanonicalizationMethod element; XmlRoot and the
    /// constructor take the name from the same constant.
    /// </summary>
    [ComVisible(false)]
    [XmlRootAttribute(XML_CanonicalizationMethod)]
    public class CanonicalizationMethod : Algorithm
    {
        #region Constant member fields
        public const string XML_CanonicalizationMethod = "CanonicalizationMethod";
        private const string className = "CanonicalizationMethod";
        #endregion

        #region Constructors
        /// <summary>
        /// Runs after the Algorithm constructor, so this end-element name is the one in effect.
        /// </summary>
        public CanonicalizationMethod()
        {
            var methodName = "::CanonicalizationMethod";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            this.ReadXmlEndElementName = XML_CanonicalizationMethod;
        }
        #endregion

        #region Overridden metheds
        /// <summary>
        /// Opens the element that the base WriteXml closes; the two calls must stay paired for the
        /// output to be balanced.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            writer.WriteStartElement(XML_CanonicalizationMethod);
            base.WriteXml(writer);
        }
        #endregion
    }

    /// <summary>
    /// Same pattern as CanonicalizationMethod, under the SignatureMethod element name.
    /// </summary>
    [ComVisible(false)]
    [XmlRootAttribute(XML_SignatureMethod)]
    public class SignatureMethod : Algorithm
    {
        #region Constant member fields
        public const string XML_SignatureMethod = "SignatureMethod";
        private const string className = "SignatureMethod";
        #endregion

        #region Constructors
        public SignatureMethod()
        {
            var methodName = "::SignatureMethod";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Overwrites the Algorithm default set by the base constructor.
            this.ReadXmlEndElementName = XML_SignatureMethod;
        }
        #endregion

        #region Overridden metheds
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Opens the element that the base WriteXml closes.
            writer.WriteStartElement(XML_SignatureMethod);
            base.WriteXml(writer);
        }
        #endregion
    }

    /// <summary>
    /// Same pattern as CanonicalizationMethod, under the Transform element name.
    /// </summary>
    [ComVisible(false)]
    [XmlRootAttribute(XML_Transform)]
    public class Transform : Algorithm
    {
        #region Constant member fields
        public const string XML_Transform = "Transform";
        private const string className = "Transform";
        #endregion

        #region Constructors
        public Transform()
        {
            var methodName = "::Transform";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Overwrites the Algorithm default set by the base constructor.
            this.ReadXmlEndElementName = XML_Transform;
        }
        #endregion

        #region Overridden metheds
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Opens the element that the base WriteXml closes.
            writer.WriteStartElement(XML_Transform);
            base.WriteXml(writer);
        }
        #endregion
    }

    /// <summary>
    /// Same pattern as CanonicalizationMethod, under the DigestMethod element name.
    /// </summary>
    [ComVisible(false)]
    [XmlRootAttribute(XML_DigestMethod)]
    public class DigestMethod : Algorithm
    {
        #region Constant member fields
        public const string XML_DigestMethod = "DigestMethod";
        private const string className = "DigestMethod";
        #endregion

        #region Constructors
        public DigestMethod()
        {
            var methodName = "::DigestMethod";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Overwrites the Algorithm default set by the base constructor.
            this.ReadXmlEndElementName = XML_DigestMethod;
        }
        #endregion

        #region Overridden metheds
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            // Opens the element that the base WriteXml closes.
            writer.WriteStartElement(XML_DigestMethod);
            base.WriteXml(writer);
        }
        #endregion
    }

    /// <summary>
    /// Runs its check when constructed: it parses a fixed DigestMethod element, then times
    /// deserialization and serialization with a stopwatch. Both times and the written text are
    /// traced at Critical level.
    /// </summary>
    [ComVisible(false)]
    public class AlgorithmTest
    {
        #region Constructors
        public AlgorithmTest()
        {
            try
            {
                var type = typeof(DigestMethod);

                string text = "<DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\" />";

                // The sample text becomes UTF-8 bytes so that XmlReader can read it from a stream.
                Encoding encoder = Encoding.GetEncoding("UTF-8");
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(encoder.GetBytes(text));

                Stopwatch stopwatch = new Stopwatch();

                stopwatch.Start();

                DigestMethod digestMethod = null;

                using (var xmlReader = XmlReader.Create(memoryStream))
                {
                    // Puts the reader on the DigestMethod start element. DeserializeObject needs
                    // this because it takes the root name and namespace from the current node.
                    xmlReader.MoveToContent();
                    // The as-cast yields null if the result is not a DigestMethod. The later
                    // WriteXml call would then throw and land in the catch below.
                    digestMethod = XmlSerializableBase.DeserializeObject(xmlReader, type) as DigestMethod;
                }

                // The first call for a type also builds and caches an XmlSerializer, so this time
                // includes that setup.
                var elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEvents.Xml_Event, "deserialize: " + elapsedMilliseconds.ToString());

                var sb = new System.Text.StringBuilder();

                var settings = new XmlWriterSettings();

                // Without the declaration, the builder holds only the element itself.
                settings.OmitXmlDeclaration = true;

                using (var xmlWriter = XmlWriter.Create(sb, settings))
                {
                    stopwatch.Restart();
                    digestMethod.WriteXml(xmlWriter);
                }

                // Read after the using block has disposed the writer, so the time includes
                // flushing into the builder.
                elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEvents.Xml_Event, "serialize: " + elapsedMilliseconds.ToString());

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceEvents.General, sb.ToString());
            }
            catch (Exception exception)
            {
                // Exceptions from the block above are traced, not rethrown.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, exception.ToString());
            }
        }
        #endregion
    }
}
