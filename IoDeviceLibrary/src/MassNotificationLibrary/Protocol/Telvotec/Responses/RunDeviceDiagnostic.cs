using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to RunDeviceDiagnostic.
    /// The TELVOTEC should respond to this request with an RunDeviceDiagnostic response
    /// which echoes the RunDeviceDiagnostic request.
    /// </summary>
    [ComVisible(false)]
    public class RunDeviceDiagnostic : MassNotificationResponse
    {
        private const string className = "RunDeviceDiagnostic";

        /// <summary>
        /// Gets the command code.
        /// </summary>
        public const byte COMMAND = 0x52;

        /// <summary>
        /// Constructs a RunDeviceDiagnostic response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public RunDeviceDiagnostic(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::RunDeviceDiagnostic";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        /// <summary>
        /// Builds the payload-less form; it can be an echo of the request.
        /// </summary>
        public RunDeviceDiagnostic()
            : base(COMMAND, 0)
        {
            string traceText_FUNC = className + "::RunDeviceDiagnostic";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // The checksum is set last so that it covers the finished header.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
