/*
 * Parses an XML reply held in Message into an integer Bass, with BassType extracting the element
 * text. A load failure, a missing element or non-integer text each produce 0, and every case is
 * logged as a warning.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class BassResponse : BarixResponse
    {
        private const string className = "BassResponse";

        public int Bass
        {
            get;
            private set;
        }


        public BassResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::BassResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                BassType responseType = new BassType(doc);

                int bass = 0;
                // Null or non-numeric text makes TryParse fail and yields 0; for example "+4"
                // gives 4 and "4dB" gives 0.
                bool parseResult = Int32.TryParse(responseType.Bass, out bass);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                Bass = bass;
            }
            catch (Exception ex)
            {
                // Both the exception path and a failed parse store the same value, so callers
                // cannot see which one happened.
                Bass = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Bass response: " + ex.ToString());
            }
        }
    }
}
