namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// 0 clear_all_set_points_response.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ClearAllSetpointsResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to clear all setpoints (0x60). It carries no parameters; only the command byte and
        /// status matter.
        /// </summary>
        private const string className = "ClearAllSetpointsResponse";

        /// <summary>
        /// Clear all setpoints command type
        /// </summary>
        private const byte COMMAND = 0x60;

        /// <summary>
        /// Initializes a new instance of the ClearAllSetpointsResponse class.
        /// </summary>
        public ClearAllSetpointsResponse(MoxaResponse response)
            : base(response, ClearAllSetpointsResponse.COMMAND)
        {
            // Wraps a received response for command 0x60. No extra fields are decoded.
            const string methodName = "::ClearAllSetpointsResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the ClearAllSetpoints class.
        /// </summary>
        public ClearAllSetpointsResponse()
            : base(ClearAllSetpointsResponse.COMMAND, 0)
        {
            // A data length of 0 builds a bare acknowledge with no parameter bytes.
            const string methodName = "::ClearAllSetpointsResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }
    }
}
