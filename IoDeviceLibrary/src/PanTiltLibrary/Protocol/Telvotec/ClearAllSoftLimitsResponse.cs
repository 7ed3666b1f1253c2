namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// 
    /// 0 clear_all_soft_limits_response
    /// 
    /// To get response with no errors, return status = 0
    /// 
    /// If response error, no encode more parameters.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ClearAllSoftLimitsResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to clear all soft limits (0x61). On success it carries no parameters; on error, no
        /// further parameters are encoded.
        /// </summary>
        private const string className = "ClearAllSoftLimitsResponse";

        /// <summary>
        /// Clear all soft limits command type
        /// </summary>
        private const byte COMMAND = 0x61;

        /// <summary>
        /// Initializes a new instance of the ClearAllSoftLimitsResponse class.
        /// </summary>
        public ClearAllSoftLimitsResponse(MoxaResponse response)
            : base(response, ClearAllSoftLimitsResponse.COMMAND)
        {
            // Wraps a received response for command 0x61. No extra fields are decoded.
            const string methodName = "::ClearAllSoftLimitsResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the ClearAllSoftLimits class.
        /// </summary>
        public ClearAllSoftLimitsResponse()
            : base(ClearAllSoftLimitsResponse.COMMAND, 0)
        {
            // A data length of 0 builds a bare acknowledge with no parameter bytes.
            const string methodName = "::ClearAllSoftLimitsResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }
    }
}
