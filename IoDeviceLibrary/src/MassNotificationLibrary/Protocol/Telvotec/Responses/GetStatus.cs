using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Basic status reply. The acknowledge base class carries the status value, so this type only
    /// fixes the command code.
    /// </summary>
    [ComVisible(false)]
    public class GetStatus : ExtendedAcknowledgeResponse
    {
        private const string className = "GetStatus";
        private const byte COMMAND = 42;
        public const int LENGTH = 13;

        //This constructor creates a Get Status response from a MassNotificationResponse;
        //so it just raises the response up a level
        public GetStatus(MassNotificationResponse response) : base(response, COMMAND)
        {
            const string methodName = "::GetStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
        }
        //This creates a GetStatus response from scratch
        public GetStatus(StatusType status) : base(COMMAND, status)
        {
            const string methodName = "::GetStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
        }
        //This responds to a incoming Get Status response
        public GetStatus(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            const string methodName = "::GetStatus(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
        }
    }
}
