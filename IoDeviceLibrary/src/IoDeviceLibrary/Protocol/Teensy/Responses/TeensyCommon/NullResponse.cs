using CommonLibrary;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    /// <summary>
    /// The reply to a command that returns no data: only the error code, error text and CRC of the
    /// base response are read.
    /// </summary>
    internal class NullResponse : TeensyResponse
    {
        private const string className = "NullResponse";

        public NullResponse(string message) : base(message)
        {
            string methodName = className + "::NullResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
        }
    }
}
