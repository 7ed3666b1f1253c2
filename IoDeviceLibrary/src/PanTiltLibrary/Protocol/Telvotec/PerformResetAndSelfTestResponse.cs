/*
 * Represents the reply to command code 67, which has no payload fields. It can wrap a received
 * MoxaResponse or be built locally with zero data bytes.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PerformResetAndSelfTestResponse : MoxaResponse
    {
        private const string className = @"PerformResetAndSelfTestResponse";

        private const byte COMMAND = 67;

        #region *** Constructors ***
        public PerformResetAndSelfTestResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::PerformResetAndSelfTestResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with a zero-length payload, then refreshes the debug text.
        /// </summary>
        public PerformResetAndSelfTestResponse()
            : base(COMMAND, 0)
        {
            string method = @"::PerformResetAndSelfTestResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
