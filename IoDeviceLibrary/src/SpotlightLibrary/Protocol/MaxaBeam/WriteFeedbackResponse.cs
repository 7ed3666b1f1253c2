using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;


namespace SpotlightLibrary.Protocol.MaxaBeam
{
    /// <summary>
    /// A general response to a SL command
    /// </summary>
    internal class WriteFeedbackResponse : MaxaBeamResponse
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const string className = "WriteFeedbackResponse";

        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public WriteFeedbackResponse(IDeviceMessage response) : base(response)
        {
            // This class adds nothing beyond tracing. All validation of the framing is done in
            // MaxaBeamResponse.
            String functionName = "::WriteFeedbackResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL),className + functionName);
        
        }
            #endregion // constructor/destructor
    } // end public class WriteFeedbackResponse : MaxaBeamResponse //
} // end namespace SpotlightLibrary.Protocol.MaxaBeam //
