using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to SaveFile.
    /// The TELVOTEC should respond to this request with a SaveFile response
    /// which echos the SaveFile request.
    /// </summary>
    [ComVisible(false)]
    public class SaveFile : MassNotificationResponse
    {
        private const string className = "SaveFile";

        /// <summary>
        /// Gets the command code.
        /// </summary>
        public const byte COMMAND = 0x45;

        /// <summary>
        /// Constructs a SaveFile response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public SaveFile(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::SaveFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, traceText_FUNC);
        }

        /// <summary>
        ///  Constructs a SaveFile response object without payload.
        ///  Can be the echo response to a SaveFile request, or an anticipatory response to one.
        /// </summary>
        public SaveFile()
            : base(COMMAND, 0)
        {
            string traceText_FUNC = className + "::SaveFile";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // The checksum covers only the header bytes here, since there is no payload.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
