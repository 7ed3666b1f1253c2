using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to RemoveFile.
    /// The TELVOTEC should respond to this request with a RemoveFile response
    /// which echos the RemoveFile request.
    /// </summary>
    [ComVisible(false)]
    public class RemoveFile : MassNotificationResponse
    {
        private const string className = "RemoveFile";

        /// <summary>
        /// Gets the command code.
        /// </summary>
        public const byte COMMAND = 0x46;

        /// <summary>
        /// Constructs a RemoveFile response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public RemoveFile(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::RemoveFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        /// <summary>
        ///  Constructs a RemoveFile response object without payload.
        ///  Can be the echo response to a RemoveFile request, or an anticipatory response to one.
        /// </summary>
        public RemoveFile()
            : base(COMMAND, 0)
        {
            string traceText_FUNC = className + "::RemoveFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // The checksum is set last so that it covers the finished header.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
