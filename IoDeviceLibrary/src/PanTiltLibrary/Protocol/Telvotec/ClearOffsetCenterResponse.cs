/*
 * Represents the reply to command code 81, which carries no payload fields. One constructor wraps
 * a received MoxaResponse under that code; the other builds an empty reply locally with zero data
 * bytes.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ClearOffsetCenterResponse : MoxaResponse
    {
        private const string className = @"ClearOffsetCenterResponse";

        private const byte COMMAND = 81;

        #region *** Constructors ***
        public ClearOffsetCenterResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::ClearOffsetCenterResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with a zero-length payload and then refreshes the debug text,
        /// so it describes the new message.
        /// </summary>
        public ClearOffsetCenterResponse()
            : base(COMMAND, 0)
        {
            string method = @"::ClearOffsetCenterResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            UpdateDebugMessage();
        }

        #endregion
    }
}
