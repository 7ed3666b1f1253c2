/*
 * Wraps a drive-mode reply taken from a slice of a byte buffer. It adds no fields or parsing, so
 * every value comes from AmcResponse unchanged.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    internal class AmcGetDriveMode : AmcResponse
    {
        private const string className = nameof(AmcGetDriveMode);

        public AmcGetDriveMode(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::AmcGetDriveMode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }
}
