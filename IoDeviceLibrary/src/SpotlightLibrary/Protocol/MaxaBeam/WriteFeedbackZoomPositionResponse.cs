/*
 * Reads the zoom position as a percentage from a MaxaBeam write-feedback reply. The text before
 * the termination sequence is kept as ZoomPositionString, cut at the first "%", parsed as an
 * invariant-culture float and rounded down to an int.
 */
using System;
using System.Globalization;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;


namespace SpotlightLibrary.Protocol.MaxaBeam
{
    internal class WriteFeedbackZoomPositionResponse : WriteFeedbackResponse
    {
        /// <summary>
        /// The type in the class name
        /// </summary>
        private const string className = "WriteFeedbackZoomPositionResponse";

        public int ZoomPosition  { get; private set; }
        public string ZoomPositionString { get; private set; }

        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public WriteFeedbackZoomPositionResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::WriteFeedbackZoomPositionResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);



            // If the termination sequence or "%" is missing, IndexOf returns -1 and Remove throws,
            // so construction fails.
            ZoomPositionString = Message.Remove(Message.IndexOf(TERMINATION_SEQUENCE));

            float value = 0;
            bool parseResult = Single.TryParse(ZoomPositionString.Remove(ZoomPositionString.IndexOf("%")), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            if (!parseResult)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse float");
            }


            // For "45.6%" the parsed 45.6 floors to 45; a failed parse leaves 0 with a warning.
            ZoomPosition = (int)Math.Floor(value);
        }
        
        #endregion // constructor/destructor
    } // end class WriteFeedbackZoomPositionResponse : WriteFeedbackResponse //
} // end namespace namespace SpotlightLibrary.Protocol.MaxaBeam //
