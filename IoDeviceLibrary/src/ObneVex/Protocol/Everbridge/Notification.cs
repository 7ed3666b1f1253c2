/*
 * Represents a notification as three text fields (title, body and file attachments) and converts
 * it to and from both XML elements and hashtable entries through the overrides of
 * JsonSerializableBase. The same three key constants serve as XML element names and hashtable
 * keys, so the two formats stay in step. The constructor sets every field to an empty string
 * before any parsing, so writing an object that was never filled still emits all three entries.
 */
using System.Collections;

using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace ObneVex.Protocol.Everbridge
{
    /// <summary>
    /// Representation of an Everbridge Notification.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("Notification")]
    #pragma warning disable RECS0135 // Function does not reach its end or a 'return' statement by design.
    #pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

    [System.Runtime.InteropServices.ComVisible(false)]
    public class Notification : JsonSerializableBase
    {
        // Properties

        private const string className = nameof(Notification);

        #region Notification Properties

        public string Title { get; private set; }
        /// <summary>
        /// Each XML_ constant is used both as the XML element name and as the hashtable key, so
        /// renaming one changes both formats at once.
        /// </summary>
        private const string XML_Title = "title";

        public string Body { get; private set; }
        private const string XML_Body = "body";

        public string FileAttachments { get; private set; }
        private const string XML_FileAttachments = "fileAttachments";

        #endregion

        // Methods

        public Notification()
        {
            const string METHOD = "::" + nameof(Notification);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);
            initializeProperties();
        }

        /// <summary>
        /// Emits the three elements in a fixed order (title, body, fileAttachments) through the
        /// base WriteString helper, whatever order they were read in.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            const string METHOD = nameof(WriteXml);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + "::" + METHOD);

            WriteString(writer, XML_Title, Title);
            WriteString(writer, XML_Body, Body);
            WriteString(writer, XML_FileAttachments, FileAttachments);
        }

        /// <summary>
        /// Handles one element per call, chosen by reader.Name; a known name overwrites only its
        /// own property, and an unknown name is logged as an error and changes nothing.
        /// </summary>
        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            const string METHOD = "::" + nameof(ParseXml);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            switch (reader.Name)
            {
                case XML_Title:
                    Title = GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, EventId.ObneVex, className + METHOD + ": Title: " + Title);
                    break;
                case XML_Body:
                    Body = GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, EventId.ObneVex, className + METHOD + ": Body: " + Body);
                    break;
                case XML_FileAttachments:
                    FileAttachments = GetXmlText(reader);
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, EventId.ObneVex, className + METHOD + ": FileAttachments: " + FileAttachments);
                    break;
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, EventId.Error, className + METHOD + ": " + reader.Value);
                    break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException on an existing key, so the table passed in must
        /// not already hold title, body or fileAttachments.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const string METHOD = "::" + nameof(ToHashtable);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            hashtable.Add(XML_Title, Title);
            hashtable.Add(XML_Body, Body);
            hashtable.Add(XML_FileAttachments, FileAttachments);
        }

        /// <summary>
        /// The key cast throws InvalidCastException for a non-string key, and the value casts do
        /// the same for a non-string value; a null value sets the property to null. Unknown keys
        /// are logged and skipped.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string METHOD = "::" + nameof(FromHashtable);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_Title:
                    Title = (string)entry.Value;
                    break;
                case XML_Body:
                    Body = (string)entry.Value;
                    break;
                case XML_FileAttachments:
                    FileAttachments = (string)entry.Value;
                    break;
                default:
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, EventId.Error, className + METHOD + ": unknown key: " + key);
                    break;
            }
        }

        /// <summary>
        /// Empty strings, rather than null, give WriteXml and ToHashtable a value for every field;
        /// the end element name matches the XmlRoot name "Notification".
        /// </summary>
        private void initializeProperties()
        {
            const string METHOD = "::" + nameof(initializeProperties);
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, EventId.ObneVex, className + METHOD);
            Title = string.Empty;
            Body = string.Empty;
            FileAttachments = string.Empty;
            ReadXmlEndElementName = className;
        }
    }
}

#pragma warning restore CS1591

#pragma warning disable RECS0135
