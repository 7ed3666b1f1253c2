/*
 * Reads the strobe rate in hertz from a MaxaBeam write-feedback reply and snaps it to a whole
 * number that is a StrobeRateType value when one is adjacent. The text is cut at the termination
 * sequence, then at "Hz", parsed as a float with the invariant culture, and rounded up or down by
 * testing each candidate against the enum.
 */
using System;
using System.Globalization;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;


namespace SpotlightLibrary.Protocol.MaxaBeam
{

    internal class WriteFeedbackStrobeRateResponse : WriteFeedbackResponse
    {
        /// <summary>
        /// The type in the class name
        /// </summary>
        private const string className = "WriteFeedbackStrobeRateResponse";

        public int StrobeRate { get; private set; } // The strobe rate notified from SL command
        public string StrobeRateString { get; private set; }


        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public WriteFeedbackStrobeRateResponse(IDeviceMessage response) : base(response)
        {
            

            String functionName = "::WriteFeedbackStrobeRateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);



            // If the termination sequence is not in Message, IndexOf returns -1 and Remove throws
            // ArgumentOutOfRangeException, so construction fails; the same holds below when "Hz"
            // is absent.
            String strobeRateString = Message.Remove(Message.IndexOf(TERMINATION_SEQUENCE));

            float value = 0;
            // When parsing fails, value stays 0, so the rate becomes 0 and only a warning is
            // logged.
            bool parseResult = Single.TryParse(strobeRateString.Remove(strobeRateString.IndexOf("Hz")), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            if (!parseResult)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse float");
            }

            // Ceiling is tried first: for 12.5, 13 is kept if it is a StrobeRateType value,
            // otherwise 12 is tried next. A whole number such as 10 gives the same candidate both
            // times.
            StrobeRate = (int)Math.Ceiling(value);
            if (isStandardStrobeRate(StrobeRate))
            {
                return;
            }

            StrobeRate = (int)Math.Floor(value);
            if (isStandardStrobeRate(StrobeRate))
            {
                return;
            }

            // Neither neighbour matched, so StrobeRate keeps the rounded-down value and the object
            // is still built.
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": non-standard strobe rate: " + value.ToString());


        }
        
        private bool isStandardStrobeRate(int rate)
        {
            String functionName = "::isStandardStrobeRate";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            // Linear scan over every declared StrobeRateType value, returning true at the first
            // equal one.
            Array strobeRates = Enum.GetValues(typeof(StrobeRateType));
            foreach (int val in strobeRates) 
            { 
                if (rate == val)
                {
                    return true;
                }

            }
            return false;
        }
        #endregion // constructor/destructor
    } // end class WriteFeedbackStrobeRateResponse : WriteFeedbackResponse //
} // end namespace namespace SpotlightLibrary.Protocol.MaxaBeam //
