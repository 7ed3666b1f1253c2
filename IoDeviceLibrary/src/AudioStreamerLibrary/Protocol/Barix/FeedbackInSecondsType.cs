/*
 * Maps a reply whose root element is SEC to its raw text, either through XmlSerializer or by
 * reading an already parsed XDocument. FeedbackInSecondsResponse builds one from a device reply
 * and parses the text as an integer.
 */
using System.Xml.Serialization;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
    [XmlRootAttribute("SEC", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FeedbackInSecondsType
    {
        private const string className = "FeedbackInSecondsType";

        private const string XML_SEC = "SEC";


        /// <summary>
        /// [XmlText] binds the element's text content, so &lt;SEC&gt;42&lt;/SEC&gt; yields "42".
        /// </summary>
        [XmlText]
        public string FeedbackInSeconds
        {
            get;
            set;
        }


        public FeedbackInSecondsType()
            : base()
        {
            string thisMethod = "::FeedbackInSecondsType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            FeedbackInSeconds = string.Empty;
        }


        public FeedbackInSecondsType(XDocument xdoc)
        {
            string thisMethod = "::FeedbackInSecondsType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // XDocument.Element only matches the root itself, so SEC must be the root name
            // exactly, case-sensitive and without a namespace.
            XElement de = xdoc.Element(XML_SEC);
            if (de == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.EVENT_ERROR, className + thisMethod + ": XML element not found: SEC");
                // This early return leaves FeedbackInSeconds null rather than empty, and ToString
                // then returns null.
                return;
            }
            FeedbackInSeconds = de.Value;
        }

        public override string ToString()
        {
            string thisMethod = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_METHOD, className + thisMethod);

            return FeedbackInSeconds;
        }
    }
}
