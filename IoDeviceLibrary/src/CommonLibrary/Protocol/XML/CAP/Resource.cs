/*
 * Models a resource element with six string fields, and moves it between XML, a hashtable and a
 * second Resource. When read from XML, a non-empty DerefUri is also decoded from Base64 into the
 * Data bytes. WriteXml and ToHashtable write fields in the same fixed order and skip the same null
 * ones. Exact equality checks every string, while IsSimilar treats this object's empty fields as
 * wildcards. A second class round-trips one populated instance through XmlSerializer and traces
 * the timings.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.CAP
{
    [XmlRootAttribute("resource", IsNullable = false)]
    [ComVisible(false)]
    public class Resource : JsonSerializableBase
    {
        #region Private Constants
        /// <summary>
        /// Prefix for every trace message, joined with each method's "::name" constant.
        /// </summary>
        private const string className = "Resource";
        /// <summary>
        /// Root element name, used by WriteXml, by both switch statements and as the end-element
        /// name given to the base reader.
        /// </summary>
        public const string XML_resource = "resource";
        private const string XML_resourceDesc = "resourceDesc";
        private const string XML_mimeType = "mimeType";
        private const string XML_size = "size";
        private const string XML_uri = "uri";
        private const string XML_derefUri = "derefUri";
        private const string XML_digest = "digest";
        #endregion

        #region Public Properties
        [XmlElement(XML_resourceDesc, IsNullable = true)]
        public string ResourceDesc { get; set; }

        [XmlElement(XML_mimeType, IsNullable = true)]
        public string MimeType { get; set; }

        /// <summary>
        /// Kept as text and never parsed, so "5" and "05" count as different sizes in both equality
        /// checks.
        /// </summary>
        [XmlElement(XML_size, IsNullable = false)]
        public string Size { get; set; }

        [XmlElement(XML_uri, IsNullable = false)]
        public string Uri { get; set; }

        [XmlElement(XML_derefUri, IsNullable = false)]
        public string DerefUri { get; set; }

        [XmlElement(XML_digest, IsNullable = false)]
        public string Digest { get; set; }

        /// <summary>
        /// Filled only by ReadXml, never written back out, and excluded from equality, hashing and
        /// IsSimilar.
        /// </summary>
        [XmlIgnore]
        public byte[] Data { get; protected set; }
        #endregion

        #region Constructor(s)
        public Resource()
        {
            const string methodName = "::" + "Resource";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Afterwards ResourceDesc and MimeType hold empty strings and the other four fields
            // hold null, so a fresh object writes only two elements.
            initializeProperties();
        }
        #endregion

        #region Public Methods
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            const string methodName = "::" + "ReadXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Cleared first so bytes from an earlier read cannot outlive a new element that has no
            // derefUri.
            Data = null;

            base.ReadXml(reader, endElementName);
            //
            // Check for Base64 encoded data
            //
            if (!string.IsNullOrEmpty(DerefUri))
            {
                // Example: DerefUri "AQI=" gives Data {1, 2}. Text that is not valid Base64 makes
                // Convert.FromBase64String throw a FormatException, which leaves this method.
                Data = Convert.FromBase64String(DerefUri);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            const string methodName = "::" + "WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            writer.WriteStartElement(XML_resource);

            // Description and MIME type are always written, even when null or empty. The other
            // four are written only when non-null, so an empty string still yields an element.
            WriteString(writer, XML_resourceDesc, ResourceDesc);
            WriteString(writer, XML_mimeType, MimeType);
            if (Size != null)
            {
                WriteString(writer, XML_size, Size);
            }
            if (Uri != null)
            {
                WriteString(writer, XML_uri, Uri);
            }
            if (DerefUri != null)
            {
                WriteString(writer, XML_derefUri, DerefUri);
            }
            if (Digest != null)
            {
                WriteString(writer, XML_digest, Digest);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns false for null or any object that is not a Resource; otherwise defers to the
        /// shared field-by-field comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            const string methodName = "::" + "Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (obj == null)
                return false;
            Resource value = obj as Resource;
            if (value == null)
                return false;
            else
                return equals(this, value);
        }

        public virtual bool Equals(Resource value)
        {
            const string methodName = "::" + "Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (value == null)
                return false;
            else
                return equals(this, value);
        }

        public override int GetHashCode()
        {
            const string methodName = "::" + "GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Mixes the same six fields that equals compares, so equal objects hash alike;
            // unchecked lets the multiply wrap. Example with all six null: 17 times 31 six times
            // is 15087562577, which wraps to -2092306607.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (ResourceDesc == null ? 0 : ResourceDesc.GetHashCode());
                hash = hash * 31 + (MimeType == null ? 0 : MimeType.GetHashCode());
                hash = hash * 31 + (Size == null ? 0 : Size.GetHashCode());
                hash = hash * 31 + (Uri == null ? 0 : Uri.GetHashCode());
                hash = hash * 31 + (DerefUri == null ? 0 : DerefUri.GetHashCode());
                hash = hash * 31 + (Digest == null ? 0 : Digest.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// This object acts as a pattern: each null or empty field matches anything, and each other
        /// field must equal the argument's exactly. It is not symmetric. If this has only Uri "x"
        /// and the argument has Uri "x" plus Digest "d", the result is true; swapped, it is false.
        /// </summary>
        public bool IsSimilar(Resource resource)
        {
            const string methodName = "::" + "IsSimilar";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (resource == null)
                return false;

            if (!string.IsNullOrEmpty(ResourceDesc) && (ResourceDesc != resource.ResourceDesc))
                return false;

            if (!string.IsNullOrEmpty(MimeType) && (MimeType != resource.MimeType))
                return false;

            if (!string.IsNullOrEmpty(Size) && (Size != resource.Size))
                return false;

            if (!string.IsNullOrEmpty(Uri) && (Uri != resource.Uri))
                return false;

            if (!string.IsNullOrEmpty(DerefUri) && (DerefUri != resource.DerefUri))
                return false;

            if (!string.IsNullOrEmpty(Digest) && (Digest != resource.Digest))
                return false;

            return true;
        }
        #endregion

        #region Protected Methods
        protected override void ParseXml(XmlReader reader)
        {
            const string methodName = "::" + "ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Dispatches on the current node's name. The root element is only traced, and an
            // unknown name is traced as an error and skipped without throwing.
            string idString = reader.Name;
            switch (idString)
            {
                case XML_resource:
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":" + XML_resource + " " + reader.Value);
                    break;

                case XML_resourceDesc:
                    ResourceDesc = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":ResourceDesc " + ResourceDesc);
                    break;

                case XML_mimeType:
                    MimeType = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":MimeType " + MimeType);
                    break;

                case XML_size:
                    Size = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":Size " + Size);
                    break;

                case XML_uri:
                    Uri = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":Uri " + Uri);
                    break;

                case XML_derefUri:
                    DerefUri = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":DerefUri " + DerefUri);
                    break;

                case XML_digest:
                    Digest = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":Digest " + Digest);
                    break;

                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + reader.Name);
                    break;
            }
        }

        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            const string methodName = "::" + "ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Keys match the XML element names. Description and MIME type are always added, even
            // with null values. Hashtable.Add throws ArgumentException on a duplicate key, so the
            // table must not already hold these keys.
            hashtable.Add(XML_resourceDesc, ResourceDesc);
            hashtable.Add(XML_mimeType, MimeType);
            if (Size != null)
            {
                hashtable.Add(XML_size, Size);
            }
            if (Uri != null)
            {
                hashtable.Add(XML_uri, Uri);
            }
            if (DerefUri != null)
            {
                hashtable.Add(XML_derefUri, DerefUri);
            }
            if (Digest != null)
            {
                hashtable.Add(XML_digest, Digest);
            }
        }

        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
        {
            const string methodName = "::" + "FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The key and each value are cast to string, so a non-string raises
            // InvalidCastException. A null value is accepted and stored as null.
            string idString = (string)entry.Key;
            switch (idString)
            {
                // The root key carries no field value and is only traced.
                case XML_resource:
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":" + XML_resource + " " + idString);
                    break;

                case XML_resourceDesc:
                    ResourceDesc = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":ResourceDesc " + ResourceDesc);
                    break;

                case XML_mimeType:
                    MimeType = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":MimeType " + MimeType);
                    break;

                case XML_size:
                    Size = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":Size " + Size);
                    break;

                case XML_uri:
                    Uri = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":Uri " + Uri);
                    break;

                case XML_derefUri:
                    DerefUri = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":DerefUri " + DerefUri);
                    break;

                case XML_digest:
                    Digest = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + methodName + ":Digest " + Digest);
                    break;

                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + idString);
                    break;
            }
        }
        #endregion

        #region Private and Internal Methods
        private void initializeProperties()
        {
            const string methodName = "::" + "initializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Tells the base reader which closing element name ends this object.
            ReadXmlEndElementName = XML_resource;

            ResourceDesc = string.Empty;
            MimeType = string.Empty;
            Size = null;
            Uri = null;
            DerefUri = null;
            Digest = null;
            Data = null;
        }

        /// <summary>
        /// Uses string ==, an ordinal comparison, so null and an empty string differ. A freshly
        /// built object therefore does not equal one whose ResourceDesc was set to null.
        /// </summary>
        private bool equals(Resource a, Resource b)
        {
            const string methodName = "::" + "equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if ((a == null) && (b == null))
                return true;
            else if ((a == null) || (b == null))
                return false;
            else
            {
                if (a.ResourceDesc != b.ResourceDesc)
                    return false;
                if (a.MimeType != b.MimeType)
                    return false;
                if (a.Size != b.Size)
                    return false;
                if (a.Uri != b.Uri)
                    return false;
                if (a.DerefUri != b.DerefUri)
                    return false;
                if (a.Digest != b.Digest)
                    return false;

                return true;
            }
        }
        #endregion
    } // class Resource
}

namespace CommonLibrary.Protocol.XML.CAP
{
    /// <summary>
    /// Self-check that runs entirely in its constructor: it fills every field, serializes, traces
    /// the XML and deserializes it again.
    /// </summary>
    [ComVisible(false)]
    public class ResourceTest
    {
        #region Constructor(s)
        public ResourceTest()
        {
            try
            {
                System.Type type = typeof(Resource);
                XmlSerializer serializer = new XmlSerializer(type);
                Resource t = new Resource();

                t.DerefUri = "1";
                t.Digest = "2";
                t.MimeType = "3";
                t.ResourceDesc = "4";
                t.Size = "5";
                t.Uri = "6";
                //
                // Convert to XML
                //
                System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                StringBuilder builder = new StringBuilder();
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.OmitXmlDeclaration = true;
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // An empty prefix-to-namespace pair stops XmlSerializer from adding its default
                // xsi and xsd declarations to the root element.
                namespaces.Add("", "");

                using (XmlWriter writer = XmlWriter.Create(builder, writerSettings))
                {
                    // Started inside the using block, so the timing covers Serialize and the
                    // writer's flush on dispose, but not writer creation.
                    stopwatch.Start();
                    serializer.Serialize(writer, t, namespaces);
                }
                long elapsed = stopwatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "Resource serialize: " + elapsed.ToString());
                Debugging.TRACE_EVENT(TraceEventType.Critical, 16, builder.ToString());
                //
                // Convert to object
                //
                StringReader reader = new StringReader(builder.ToString());
                stopwatch.Restart();
                // The "as" cast yields null instead of throwing on a type mismatch, and the result
                // is not inspected afterwards.
                t = serializer.Deserialize(reader) as Resource;
                elapsed = stopwatch.ElapsedMilliseconds;
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, "Resource deserialize: " + elapsed.ToString());
            }
            catch (System.Exception ex)
            {
                // Every exception from the round trip is traced here, so the constructor itself
                // does not throw from this block.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, ex.ToString());
            }
        }
        #endregion
    } // class ResourceTest
}
