using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to UpdateFirmware.
    /// The TELVOTEC should respond to this request with a UpdateFirmware response
    /// which echos the UpdateFirmware request.
    /// </summary>
    [ComVisible(false)]
    public class UpdateFirmware : MassNotificationResponse
    {
        private const string className = "UpdateFirmware";

        /// <summary>
        /// Gets the command code.
        /// </summary>
        public const byte COMMAND = 0x49;

        /// <summary>
        /// Constructs a UpdateFirmware response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public UpdateFirmware(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::UpdateFirmware";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        /// <summary>
        ///  Constructs a UpdateFirmware response object without payload.
        ///  Can be the echo response to a UpdateFirmware request, or an anticipatory response to one.
        /// </summary>
        public UpdateFirmware()
            : base(COMMAND, 0)
        {
            string traceText_FUNC = className + "::UpdateFirmware";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // The checksum is set last so that it covers the finished header.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
