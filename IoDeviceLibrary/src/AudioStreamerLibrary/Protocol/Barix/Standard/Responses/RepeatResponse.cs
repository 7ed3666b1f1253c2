/*
 * Maps a reply's XML Message with a REPEAT root to a RepeatState. "0" gives off, "1" gives song
 * and "2" gives playlist, and any other text or a load error falls back to off with a warning.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class RepeatResponse : BarixResponse
    {
        private const string className = "RepeatResponse";

        public RepeatState Repeat
        {
            get;
            private set;
        }


        public RepeatResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::RepeatResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                RepeatType responseType = new RepeatType(doc);

                // The comparisons are exact, so surrounding whitespace or a null value (when the
                // root is missing) reaches the throw.
                if (responseType.Repeat == "0")
                {
                    Repeat = RepeatState.off;
                }
                else if (responseType.Repeat == "1")
                {
                    Repeat = RepeatState.song;
                }
                else if (responseType.Repeat == "2")
                {
                    Repeat = RepeatState.playlist;
                }
                else
                {
                    // This throw is caught just below, so an unknown value only produces the off
                    // fallback and a trace.
                    throw new System.ArgumentOutOfRangeException("Unknown random value: " + responseType.Repeat);
                }
            }
            catch (Exception ex)
            {
                // Failures are stored as off, so they look the same as a real "0" reply.
                Repeat = RepeatState.off;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Repeat response: " + ex.ToString());
            }
        }
    }
}
