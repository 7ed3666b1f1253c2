using System;
using System.Globalization;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
    internal class WriteFeedbackStrobePercentageResponse : WriteFeedbackResponse
    {
        /// <summary>
        /// The type in the class name
        /// </summary>
        private const string className = "WriteFeedbackStrobePercentageResponse";

        public int StrobePercentage { get; private set; } // The strobe percentage notified from SL command
        public string StrobePercentageString { get; private set; }


        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public WriteFeedbackStrobePercentageResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::WriteFeedbackStrobePercentageResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);


            // Everything from the termination sequence on is removed; if the sequence is absent,
            // IndexOf returns -1 and Remove throws.
            StrobePercentageString = Message.Remove(Message.IndexOf(TERMINATION_SEQUENCE));
            float value = 0;
            // The text before the percent sign is parsed with the invariant culture, so a decimal
            // point is read the same on every locale. A reply with no percent sign makes Remove
            // throw.
            bool parseResult = Single.TryParse(StrobePercentageString.Remove(StrobePercentageString.IndexOf("%")), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

            if (!parseResult)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse float");
            }

            // If parsing fails, value stays 0 and StrobePercentage becomes 0. Otherwise the value
            // is rounded down, so "37.9%" gives 37.
            StrobePercentage = (int)Math.Floor(value);

        }
        #endregion // constructor/destructor



    } // end internal class WriteFeedbackStrobePercentageResponse : WriteFeedbackResponse //
} // end namespace SpotlightLibrary.Protocol.MaxaBeam //
