/*
 * Holds the text of a LOUDNESS root element as a string, filled either by XmlSerializer through
 * the attributes and the parameterless constructor, or directly from a parsed XDocument.
 * LoudnessResponse uses the second path and parses the text as an integer.
 */
using System.Xml.Serialization;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
    [XmlRootAttribute("LOUDNESS", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LoudnessType
    {
        private const string className = "LoudnessType";

        private const string XML_LOUDNESS = "LOUDNESS";


        [XmlText]
        public string Loudness
        {
            get;
            set;
        }


        public LoudnessType()
            : base()
        {
            string thisMethod = "::LoudnessType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // An empty string, not null, is what a serializer-built object keeps when the element
            // has no text.
            Loudness = string.Empty;
        }


        public LoudnessType(XDocument xdoc)
        {
            string thisMethod = "::LoudnessType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // Only the document's root is checked, so a LOUDNESS element nested below another root
            // is not found.
            XElement de = xdoc.Element(XML_LOUDNESS);
            if (de == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.EVENT_ERROR, className + thisMethod + ": XML element not found: LOUDNESS");
                // Loudness stays null on this path, which a later integer parse turns into 0.
                return;
            }
            // Value joins all descendant text and keeps whitespace, so <LOUDNESS> 3 </LOUDNESS>
            // gives " 3 ".
            Loudness = de.Value;
        }

        public override string ToString()
        {
            string thisMethod = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_METHOD, className + thisMethod);

            return Loudness;
        }
    }
}
