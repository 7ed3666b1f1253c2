/*
 * Stores the text of a REPEAT root element as a string, through XmlSerializer or from a parsed
 * XDocument. RepeatResponse maps "0", "1" and "2" to RepeatState values.
 */
using System.Xml.Serialization;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
    [XmlRootAttribute("REPEAT", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RepeatType
    {
        private const string className = "RepeatType";

        private const string XML_REPEAT = "REPEAT";


        /// <summary>
        /// The text is kept unparsed, so &lt;REPEAT&gt;2&lt;/REPEAT&gt; gives "2".
        /// </summary>
        [XmlText]
        public string Repeat
        {
            get;
            set;
        }


        public RepeatType()
            : base()
        {
            string thisMethod = "::RepeatType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Repeat = string.Empty;
        }


        public RepeatType(XDocument xdoc)
        {
            string thisMethod = "::RepeatType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // Only the root element is examined, and its name must be REPEAT exactly.
            XElement de = xdoc.Element(XML_REPEAT);
            if (de == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.EVENT_ERROR, className + thisMethod + ": XML element not found: REPEAT");
                // Repeat stays null here, and RepeatResponse then falls back to RepeatState.off.
                return;
            }
            // Descendant text is joined and kept with whitespace, so " 2" would not equal "2"
            // later.
            Repeat = de.Value;
        }

        public override string ToString()
        {
            string thisMethod = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_METHOD, className + thisMethod);

            return Repeat;
        }
    }
}
