/*
 * Reads a reply's XML Message into an integer FeedbackInBytes by way of FeedbackInBytesType. Bad
 * XML, a missing element or non-integer text each leave the property at 0 and log a warning.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class FeedbackInBytesResponse : BarixResponse
    {
        private const string className = "FeedbackInBytesResponse";

        public int FeedbackInBytes
        {
            get;
            private set;
        }


        public FeedbackInBytesResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::FeedbackInBytesResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                FeedbackInBytesType responseType = new FeedbackInBytesType(doc);

                int feedbackinbytes = 0;
                // The value must fit in Int32; text such as "3000000000" overflows, so TryParse
                // returns false and 0 is stored.
                bool parseResult = Int32.TryParse(responseType.FeedbackInBytes, out feedbackinbytes);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                FeedbackInBytes = feedbackinbytes;
            }
            catch (Exception ex)
            {
                // An exception from XDocument.Load or from the type constructor resets the value
                // to 0, the same result as a failed parse.
                FeedbackInBytes = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process FeedbackInBytes response: " + ex.ToString());
            }
        }
    }
}
