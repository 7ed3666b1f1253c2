/*
 * Base for types that read and write themselves as XML. Two static helpers drive XmlSerializer
 * with a root element name chosen at run time and reuse one serializer per type, root name and
 * namespace from a locked static cache. ReadXml walks the nodes under the reader's current element
 * and hands each start element to the subclass's ParseXml. It stops at an end element whose name
 * matches ReadXmlEndElementName, which subclass constructors set. Protected helpers write
 * single-element values and format collections as bracketed, Delimiter-separated text for tracing.
 */
using CommonLibrary.Protocol.JSON;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML
{
    [ComVisible(false)]
    public abstract class XmlSerializableBase : IXmlSerializable
    {
        #region Constant member fields
        private const string className = nameof(XmlSerializableBase);
        private const char DEFAULT_DELIMITER = ',';
        #endregion

        #region Instance member fields
        public Debugging.TraceEvents Trace { get; set; }
        public char Delimiter { get; set; }
        #endregion

        #region Constuctor
        /// <summary>
        /// ReadXmlEndElementName starts as this class's name. Subclasses replace it with their own
        /// element name, as the Algorithm types do.
        /// </summary>
        public XmlSerializableBase()
            : base()
        {
            var methodName = "::XmlSerializableBase";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            Trace = new Debugging.TraceEvents();
            ReadXmlEndElementName = className;
            // Separator used by every collection formatter below.
            Delimiter = DEFAULT_DELIMITER;
        }
        #endregion

        #region Public methods - XML object serialization and deserialization
        /// <summary>
        /// The reader must already sit on the root start element, as MoveToContent leaves it,
        /// because the root name and namespace come from the current node. The override lets
        /// XmlSerializer accept that element for type whatever its name. The caller has to cast the
        /// returned object.
        /// </summary>
        public static object DeserializeObject(XmlReader reader, Type type)
        {
            string methodName = "::DeserializeObject";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            XmlRootAttribute xmlRoot = new XmlRootAttribute();
            xmlRoot.ElementName = reader.Name;
            xmlRoot.Namespace = reader.NamespaceURI;

            XmlAttributes xmlAttrs = new XmlAttributes();
            xmlAttrs.XmlRoot = xmlRoot;

            XmlAttributeOverrides xmlOverrides = new XmlAttributeOverrides();
            xmlOverrides.Add(type, xmlAttrs);

            XmlSerializer serializer = GetSerializer(type, xmlOverrides, xmlRoot.ElementName, xmlRoot.Namespace);

            return serializer.Deserialize(reader);
        }

        /// <summary>
        /// Writes obj under rootElementName, using the prefixes in ns. The root namespace is left
        /// unset, so the cache key carries a null namespace; Tuple equality handles that.
        /// </summary>
        public static void SerializeObject(XmlWriter xmlWriter, object obj, Type type,
            string rootElementName, XmlSerializerNamespaces ns)
        {
            string methodName = "::SerializeObject";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);
            XmlRootAttribute xmlRoot = new XmlRootAttribute();
            xmlRoot.ElementName = rootElementName;

            XmlAttributes xmlAttrs = new XmlAttributes();
            xmlAttrs.XmlRoot = xmlRoot;

            XmlAttributeOverrides xmlOverrides = new XmlAttributeOverrides();
            xmlOverrides.Add(type, xmlAttrs);

            XmlSerializer serializer =
                GetSerializer(type, xmlOverrides, xmlRoot.ElementName, xmlRoot.Namespace);
            serializer.Serialize(xmlWriter, obj, ns);
        }

        /// <summary>
        /// An XmlSerializer built with attribute overrides is not reused by the framework, so each
        /// construction generates fresh serialization code; keeping one per key avoids that cost.
        /// The key can leave out the overrides because both helpers build them solely from type,
        /// name and namespace.
        /// </summary>
        private static readonly Dictionary<Tuple<Type, string, string>, XmlSerializer> serializerCache =
            new Dictionary<Tuple<Type, string, string>, XmlSerializer>();

        private static XmlSerializer GetSerializer(Type type, XmlAttributeOverrides xmlOverrides,
            string rootName, string rootNamespace)
        {
            var key = Tuple.Create(type, rootName, rootNamespace);
            // Dictionary does not support concurrent writers, so lookup and insert share one lock.
            // The first call for a key builds the serializer while holding the lock, and other
            // callers wait.
            lock (serializerCache)
            {
                XmlSerializer serializer;
                if (!serializerCache.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, xmlOverrides);
                    serializerCache.Add(key, serializer);
                }
                return serializer;
            }
        }
        #endregion

        #region Implementation of IXmlSerializable

        public abstract void WriteXml(XmlWriter writer);

        /// <summary>
        /// IXmlSerializable allows null here, and no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            string methodName = "::GetSchema";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);
            return null;
        }

        /// <summary>
        /// Entry point that XmlSerializer calls. It forwards the constructor-set end-element name
        /// to the virtual overload, which subclasses such as Algorithm may replace.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);
            ReadXml(reader, ReadXmlEndElementName);
        }

        /// <summary>
        /// Read the next xml blocks and process the key/value pairs
        /// </summary>
        /// <param name="reader">XmlReader object</param>
        /// <param name="endElementName">XML class that terminates the read from the XmlReader object</param>
        public virtual void ReadXml(XmlReader reader, string endElementName)
        {
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceEvents.Xml_Event, "namespace: " + reader.NamespaceURI);
                // Skips any declaration or whitespace. The first Read then steps past the current
                // start element, so ParseXml sees only nested start elements. Example: for element
                // X holding A with text 1, and end name X, A goes to ParseXml, the end of A is
                // passed over, and the end of X stops the loop.
                reader.MoveToContent();

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        ParseXml(reader);
                    }
                    else if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == endElementName))
                    {
                        break;
                    }
                }
            }
            catch (XmlException xmlException)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, xmlException.ToString());

                // The loop resumes on whatever node the reader is on. Because do runs its body
                // before the next Read, that node is handled first.
                try
                {
                    do
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            ParseXml(reader);
                        }
                        else if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == endElementName))
                        {
                            break;
                        }
                    } while (reader.Read());

                    // A reader broken by malformed XML reads no further, so its error goes to the
                    // caller instead of a partly read object.
                    if (reader.ReadState == ReadState.Error)
                    {
                        throw xmlException;
                    }
                }
                catch (Exception exception)
                {
                    // Traces the original XML error, then rethrows whatever reached this point:
                    // either that error or a failure from ParseXml.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, xmlException.ToString());
                    throw exception;
                }
            }
            catch (Exception exception)
            {
                // Catches only errors from the first try, because C# does not pass exceptions
                // raised inside the XmlException handler to this sibling clause.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exception, exception.ToString());
                throw exception;
            }
        }

        /// <summary>
        /// Return the value of the child xml element otherwise return String.Empty
        /// </summary>
        /// <param name="reader">The XmlReader instance</param>
        /// <returns>The value of the child XML element if found. Otherwise, return String.Empty.</returns>
        protected string GetXmlText(XmlReader reader)
        {
            var methodName = "::GetXmlText";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            if (reader == null)
            {
                return String.Empty;
            }

            // An empty element has no text node, and reading would move past the element itself.
            if (reader.IsEmptyElement)
            {
                return String.Empty;
            }

            // Moves to the first child node, and only a text node yields a value. An element
            // holding abc gives abc, while CDATA, whitespace or a child element gives an empty
            // string. The reader is left on that node for the caller to continue from.
            reader.Read();

            return reader.NodeType != XmlNodeType.Text ? string.Empty : reader.Value;
        }

        /// <summary>
        /// Writes a complete element carrying one attribute set to text; the writer escapes the
        /// value.
        /// </summary>
        protected void WriteAttribute(XmlWriter writer, string localName, string attributeName, string text)
        {
            var methodName = "::WriteAttribute";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);
            writer.WriteStartElement(localName);
            writer.WriteAttributeString(attributeName, text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a complete element whose content is text, escaped by the writer.
        /// </summary>
        protected void WriteString(XmlWriter writer, string localName, string text)
        {
            var methodName = "::WriteString";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);
            writer.WriteStartElement(localName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Called with the reader on each start element that ReadXml finds. The loop continues from
        /// wherever this leaves the reader.
        /// </summary>
        protected abstract void ParseXml(XmlReader reader);

        /// <summary>
        /// Name of the end element that stops ReadXml. Constructors set it, and the base default is
        /// this class's name.
        /// </summary>
        protected string ReadXmlEndElementName { get; set; }

        #region Debugging methods

        /// <summary>
        /// Appends each item plus Delimiter, then cuts the last character only when something was
        /// added. For a and b it builds "[a,b," and returns "[a,b]". An empty collection keeps "["
        /// and returns "[]", as null does, and so does a single empty string.
        /// </summary>
        protected string StringArrayToString(ReadOnlyCollection<string> array)
        {
            string methodName = "::StringArrayToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string text = "[";

            foreach (string str in array)
            {
                text += str + Delimiter.ToString();
            }

            if (text.Length > 1)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text + "]";
        }

        /// <summary>
        /// Same output and rules as the ReadOnlyCollection overload, for a List.
        /// </summary>
        protected string StringArrayToString(List<string> array)
        {
            string methodName = "::StringArrayToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string text = "[";

            foreach (string str in array)
            {
                text += str + Delimiter.ToString();
            }

            if (text.Length > 1)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text + "]";
        }

        /// <summary>
        /// Wraps each item's ToString in braces, for example [{x},{y}]. Items must be non-null
        /// because ToString is called on each one.
        /// </summary>
        protected string ObjectArrayToString<T>(ReadOnlyCollection<T> array)
        {
            string methodName = "::ObjectArrayToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string text = "[";

            foreach (T t in array)
            {
                text += "{" + t.ToString() + "}" + Delimiter.ToString();
            }

            if (text.Length > 1)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text + "]";
        }

        /// <summary>
        /// Array form of the braced formatter, with the same rules.
        /// </summary>
        protected string ObjectArrayToString<T>(T[] array)
        {
            string methodName = "::ObjectArrayToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string text = "[";

            foreach (T t in array)
            {
                text += "{" + t.ToString() + "}" + Delimiter.ToString();
            }

            if (text.Length > 1)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text + "]";
        }

        /// <summary>
        /// Plain form without braces: items 1, 2 and 3 give [1,2,3]. The trailing delimiter is cut
        /// the same way.
        /// </summary>
        protected string ArrayToString<T>(ReadOnlyCollection<T> array)
        {
            string methodName = "::ArrayToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.General, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string text = "[";

            foreach (T t in array)
            {
                text += t.ToString() + Delimiter.ToString();
            }

            if (text.Length > 1)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text + "]";
        }

        /// <summary>
        /// Array form of the plain formatter, with the same rules.
        /// </summary>
        protected string ArrayToString<T>(T[] array)
        {
            string methodName = "::ArrayToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.General, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string text = "[";

            foreach (T t in array)
            {
                text += t.ToString() + Delimiter.ToString();
            }

            if (text.Length > 1)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text + "]";
        }
        #endregion
    }
}
