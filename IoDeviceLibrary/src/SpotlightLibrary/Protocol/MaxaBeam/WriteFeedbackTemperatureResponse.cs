/*
 * Reads a temperature from a MaxaBeam write-feedback reply into a whole number and keeps the raw
 * text as well. The text before the termination sequence is stored, anything from the first 'C'
 * onward is dropped, and the rest is parsed as an invariant-culture float and rounded down.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
    /// <summary>
    /// The response from the device to a get temperature command
    /// </summary>
    internal class WriteFeedbackTemperatureResponse : WriteFeedbackResponse
    {
        /// <summary>
        /// The type in the class name
        /// </summary>
        private const string className = "WriteFeedbackTemperatureResponse";


        public int Temperature { get; private set; }
        public string TemperatureString { get; private set; }


        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public WriteFeedbackTemperatureResponse(IDeviceMessage response): base(response)
        {
            String functionName = "::WriteFeedbackTemperatureResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // If the termination sequence is absent, IndexOf returns -1 and Remove throws, so such
            // a reply is rejected during construction.
            TemperatureString = Message.Remove(Message.IndexOf(TERMINATION_SEQUENCE));
            if (TemperatureString.Contains(('C')))
            {
                float value = 0;
                // Only the text before the first 'C' is parsed, so "23.7C" gives 23.7.
                bool parseResult = Single.TryParse(TemperatureString.Remove(TemperatureString.IndexOf("C")), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

                if (!parseResult)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse float");
                }
                // Math.Floor rounds toward negative infinity: 23.7 becomes 23 and -3.5 becomes -4.
                // A failed parse leaves 0 with a warning.
                Temperature = (int)Math.Floor(value);
            }
            else
            {
                float value = 0;
                // Without a 'C' the whole stored text is parsed, so a bare 41 still gives 41.
                bool parseResult = Single.TryParse(TemperatureString, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

                if (!parseResult)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse float");
                }

                Temperature = (int)Math.Floor(value);
            }
        }
        
        #endregion // constructor/destructor

    } // end internal class WriteFeedbackTemperatureResponse : WriteFeedbackResponse //
} // end namespace SpotlightLibrary.Protocol.MaxaBeam //
