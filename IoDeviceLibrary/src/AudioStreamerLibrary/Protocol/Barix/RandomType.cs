/*
 * Captures the text of a RANDOM root element as a string, through XmlSerializer or from a parsed
 * XDocument. RandomResponse maps the captured text to a Boolean, accepting only "0" or "1".
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
    [XmlRootAttribute("RANDOM", Namespace = "", IsNullable = true)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RandomType
    {
        private const string className = "RandomType";

        private const string XML_RANDOM = "RANDOM";


        /// <summary>
        /// Left as raw text, so a caller has to accept or reject values such as "1" or " 1 "
        /// itself.
        /// </summary>
        [XmlText]
        public string Random
        {
            get;
            set;
        }


        public RandomType()
            : base()
        {
            string thisMethod = "::RandomType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            Random = string.Empty;
        }


        public RandomType(XDocument xdoc)
        {
            string thisMethod = "::RandomType(XDocument)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            // Only a root element named exactly RANDOM, in no namespace, is matched.
            XElement de = xdoc.Element(XML_RANDOM);
            if (de == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.EVENT_ERROR, className + thisMethod + ": XML element not found: RANDOM");
                // Random stays null on this early return; RandomResponse then reports false.
                return;
            }
            // Value keeps surrounding whitespace, which makes an exact "1" comparison fail.
            Random = de.Value;
        }

        public override string ToString()
        {
            string thisMethod = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_METHOD, className + thisMethod);

            return Random;
        }
    }
}
