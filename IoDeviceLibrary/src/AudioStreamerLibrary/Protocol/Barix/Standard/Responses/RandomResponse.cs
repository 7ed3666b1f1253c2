/*
 * Maps a reply's XML Message with a RANDOM root to a Boolean Random. Only the exact strings "0"
 * and "1" are accepted; everything else ends in false with a warning.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class RandomResponse : BarixResponse
    {
        private const string className = "RandomResponse";

        public Boolean Random
        {
            get;
            private set;
        }


        public RandomResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::RandomResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                RandomType responseType = new RandomType(doc);

                // This is an exact ordinal comparison, so " 1", "true" or a null value from a
                // missing root all fall through to the throw.
                if (responseType.Random == "0")
                {
                    Random = false;
                }
                else if (responseType.Random == "1")
                {
                    Random = true;
                }
                else
                {
                    // The exception is caught by this constructor's own catch block; it only
                    // routes unknown values into the false fallback with a trace.
                    throw new System.ArgumentOutOfRangeException("Unknown random value: " + responseType.Random);
                }
            }
            catch (Exception ex)
            {
                // Every failure reads as false, the same as a real "0".
                Random = false;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Random response: " + ex.ToString());
            }
        }
    }
}
