/*
 * Keeps the text of a TREBLE root element as a string, filled by XmlSerializer or from a parsed
 * XDocument. TrebleResponse builds one from a device reply and parses it to an integer.
 */
using System.Xml.Serialization;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
    [XmlRootAttribute("TREBLE", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TrebleType
    {
        private const string className = "TrebleType";

        private const string XML_TREBLE = "TREBLE";


        /// <summary>
        /// The element's text content binds here, so &lt;TREBLE&gt;5&lt;/TREBLE&gt; gives "5".
        /// </summary>
        [XmlText]
        public string Treble
        {
            get;
            set;
        }


        public TrebleType()
            : base()
        {
            string thisMethod = "::TrebleType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Treble = string.Empty;
        }


        public TrebleType(XDocument xdoc)
        {
            string thisMethod = "::TrebleType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // Only the root element is checked, and it must be named exactly TREBLE, with no
            // namespace.
            XElement de = xdoc.Element(XML_TREBLE);
            if (de == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.EVENT_ERROR, className + thisMethod + ": XML element not found: TREBLE");
                // Treble is left null here, and ToString then returns null.
                return;
            }
            // Value concatenates every descendant text node and keeps whitespace.
            Treble = de.Value;
        }

        public override string ToString()
        {
            string thisMethod = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_METHOD, className + thisMethod);

            return Treble;
        }
    }
}
