/*
 * Converts a reply whose Message is XML with a SEC root into an integer FeedbackInSeconds, using
 * FeedbackInSecondsType to read the text. Every failure gives 0 and is traced as a warning.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class FeedbackInSecondsResponse : BarixResponse
    {
        private const string className = "FeedbackInSecondsResponse";

        public int FeedbackInSeconds
        {
            get;
            private set;
        }


        public FeedbackInSecondsResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::FeedbackInSecondsResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                // If the root is not SEC, responseType.FeedbackInSeconds stays null and no
                // exception is thrown; the null then fails TryParse below.
                FeedbackInSecondsType responseType = new FeedbackInSecondsType(doc);

                int feedbackinseconds = 0;
                // "<SEC>42</SEC>" yields 42, and "<SEC>4.2</SEC>" yields 0 with a warning.
                bool parseResult = Int32.TryParse(responseType.FeedbackInSeconds, out feedbackinseconds);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                FeedbackInSeconds = feedbackinseconds;
            }
            catch (Exception ex)
            {
                // An empty or malformed Message makes XDocument.Load throw, which is handled here.
                FeedbackInSeconds = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process FeedbackInSeconds response: " + ex.ToString());
            }
        }
    }
}
