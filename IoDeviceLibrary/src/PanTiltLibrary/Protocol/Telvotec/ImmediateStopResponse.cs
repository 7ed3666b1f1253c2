namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// 
    /// 0 immediate_stop_response.
    /// 
    /// To get response with no errors, return status = 0
    /// 
    /// If response error, no encode more parameters.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ImmediateStopResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to immediate stop (0x65). It carries no parameters, so success or error is told by
        /// the status alone.
        /// </summary>
        private const string className = "ImmediateStopResponse";

        /// <summary>
        /// Immediate stop command.
        /// </summary>
        private const byte COMMAND = 0x65;

        /// <summary>
        /// Initializes a new instance of the ImmediateStopResponse class.
        /// </summary>
        public ImmediateStopResponse(MoxaResponse response)
            : base(response, ImmediateStopResponse.COMMAND)
        {
            // Wraps a received response for command 0x65. No extra fields are decoded.
            const string methodName = "::ImmediateStopResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the ImmediateStop class.
        /// </summary>
        public ImmediateStopResponse()
            : base(ImmediateStopResponse.COMMAND, 0)
        {
            // A data length of 0 builds a bare acknowledge with no parameter bytes.
            const string methodName = "::ImmediateStopResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }
    }
}
