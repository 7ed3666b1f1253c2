/*
 * Parses a reply's XML Message, expected to have a LOUDNESS root, into an integer Loudness through
 * LoudnessType. Errors in loading, lookup or parsing each leave 0 behind, so 0 also marks a
 * failure.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class LoudnessResponse : BarixResponse
    {
        private const string className = "LoudnessResponse";
        private const string XML_NAME = "LOUDNESS";

        public int Loudness
        {
            get;
            private set;
        }


        public LoudnessResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::LoudnessResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                LoudnessType responseType = new LoudnessType(doc);

                int loudness = 0;
                // Input like "<LOUDNESS>1</LOUDNESS>" gives 1; a missing root leaves the text
                // null, TryParse fails, and the result is 0.
                bool parseResult = Int32.TryParse(responseType.Loudness, out loudness);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                Loudness = loudness;
            }
            catch (Exception ex)
            {
                // A load exception stores 0, matching the failed-parse result, and the trace
                // carries the full exception text.
                Loudness = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Loudness response: " + ex.ToString());
            }
        }
    }
}
