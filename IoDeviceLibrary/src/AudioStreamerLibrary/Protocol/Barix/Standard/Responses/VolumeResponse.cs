/*
 * Parses a reply's XML Message into an integer Volume, with VolumeType extracting the element
 * text. Loading, lookup and parse failures all result in 0 plus a warning trace.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class VolumeResponse : BarixResponse
    {
        private const string className = "VolumeResponse";

        public int Volume
        {
            get;
            private set;
        }


        public VolumeResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::VolumeResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                VolumeType responseType = new VolumeType(doc);

                int volume = 0;
                // A null or non-integer string makes TryParse return false and leaves 0; "12"
                // gives 12.
                bool parseResult = Int32.TryParse(responseType.Volume, out volume);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                Volume = volume;
            }
            catch (Exception ex)
            {
                // Malformed XML ends here with the same 0 as a failed parse, and the warning
                // includes the exception text.
                Volume = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Volume response: " + ex.ToString());
            }
        }
    }
}
