/*
 * Reads the text of a PITCH root element into a string, either through XmlSerializer or from an
 * already loaded XDocument. PitchResponse takes the XDocument route and converts the text to an
 * integer.
 */
using System.Xml.Serialization;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
    [XmlRootAttribute("PITCH", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PitchType
    {
        private const string className = "PitchType";

        private const string XML_PITCH = "PITCH";


        /// <summary>
        /// Text content maps to Pitch; &lt;PITCH&gt;-2&lt;/PITCH&gt; gives "-2".
        /// </summary>
        [XmlText]
        public string Pitch
        {
            get;
            set;
        }


        public PitchType()
            : base()
        {
            string thisMethod = "::PitchType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Pitch = string.Empty;
        }


        public PitchType(XDocument xdoc)
        {
            string thisMethod = "::PitchType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // Element on an XDocument looks only at the root, so the name must match PITCH
            // exactly, with no namespace.
            XElement de = xdoc.Element(XML_PITCH);
            if (de == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.EVENT_ERROR, className + thisMethod + ": XML element not found: PITCH");
                // Pitch is left null here, and ToString then returns null.
                return;
            }
            // All descendant text is concatenated with whitespace intact.
            Pitch = de.Value;
        }

        public override string ToString()
        {
            string thisMethod = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_METHOD, className + thisMethod);

            return Pitch;
        }
    }
}
