/*
 * Builds a negative acknowledgement. The response carries the NAK command code, marks itself as a
 * NAK, and stores the error code together with the code of the command being rejected, then
 * computes the checksum over Data.
 */
using System.Diagnostics;

using static CommonLibrary.Debugging;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class NotAcknowledgeResponse : MassNotificationResponse
    {
        private const string className = nameof(NotAcknowledgeResponse);

        private const byte COMMAND = (byte)ResponseCommandCode.NAK_COMMAND;
        
        public NotAcknowledgeResponse(byte command, ErrorCodeType errorCode) : base(COMMAND, 2)
        {
            var methodName = "::" + nameof(NotAcknowledgeResponse);
            TRACE_EVENT(TraceEventType.Verbose, (int)DebuggingFlags.DATA, className + methodName);

            IsNak               = true;
            ErrorByte           = (byte)errorCode;
            CommandCode         = command;
            // The checksum comes after the fields it covers and before the error text and debug
            // message are refreshed.
            Checksum            = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateErrorCodeText();
            UpdateDebugMessage();
        }
    }
}
