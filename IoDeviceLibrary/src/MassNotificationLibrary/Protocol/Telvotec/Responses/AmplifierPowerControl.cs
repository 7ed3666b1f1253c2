using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to AmplifierPowerControl.
    /// The TELVOTEC should respond to this request with an AmplifierPowerControl response
    /// which echoes the AmplifierPowerControl request.
    /// </summary>
    [ComVisible(false)]
    public class AmplifierPowerControl : MassNotificationResponse
    {
        private const string className = "AmplifierPowerControl";

        /// <summary>
        /// Gets the command code.
        /// </summary>
        public const byte COMMAND = 0x51;

        /// <summary>
        /// Constructs an AmplifierPowerControl response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public AmplifierPowerControl(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::AmplifierPowerControl";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        /// <summary>
        /// Builds the payload-less form; it can be an echo of the request.
        /// </summary>
        public AmplifierPowerControl()
            : base(COMMAND, 0)
        {
            string traceText_FUNC = className + "::AmplifierPowerControl";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // The checksum is set last so that it covers the finished header.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
