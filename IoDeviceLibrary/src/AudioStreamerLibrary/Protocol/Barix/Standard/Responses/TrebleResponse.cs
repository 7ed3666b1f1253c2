/*
 * Converts a reply whose Message is XML with a TREBLE root into an integer Treble via TrebleType.
 * A load failure, a missing element or non-integer text yields 0 and a warning.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class TrebleResponse : BarixResponse
    {
        private const string className = "TrebleResponse";

        public int Treble
        {
            get;
            private set;
        }


        public TrebleResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::TrebleResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                TrebleType responseType = new TrebleType(doc);

                int treble = 0;
                // "<TREBLE> 5 </TREBLE>" parses to 5, since surrounding whitespace is accepted,
                // but "5.0" fails and gives 0.
                bool parseResult = Int32.TryParse(responseType.Treble, out treble);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                Treble = treble;
            }
            catch (Exception ex)
            {
                // Both this path and a failed parse store 0, so 0 alone cannot confirm a reading.
                Treble = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Treble response: " + ex.ToString());
            }
        }
    }
}
