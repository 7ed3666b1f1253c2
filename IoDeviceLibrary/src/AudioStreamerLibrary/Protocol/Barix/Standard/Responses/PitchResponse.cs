/*
 * Reads a reply whose Message is XML with a PITCH root into an integer Pitch via PitchType. Any
 * failure to load, find or parse the value results in 0 and a warning.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class PitchResponse : BarixResponse
    {
        private const string className = "PitchResponse";

        public int Pitch
        {
            get;
            private set;
        }


        public PitchResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::PitchResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                PitchType responseType = new PitchType(doc);

                int pitch = 0;
                // Signed values parse, so "<PITCH>-2</PITCH>" gives -2, while empty text gives 0.
                bool parseResult = Int32.TryParse(responseType.Pitch, out pitch);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                Pitch = pitch;
            }
            catch (Exception ex)
            {
                // XML that cannot be loaded lands here and gets the same 0 as a failed parse.
                Pitch = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Pitch response: " + ex.ToString());
            }
        }
    }
}
