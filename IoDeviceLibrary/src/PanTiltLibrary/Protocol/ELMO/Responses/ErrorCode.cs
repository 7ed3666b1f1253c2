/*
 * Wraps a drive error-code reply in an ElmoResponse subtype whose constructors and reset add only
 * tracing. The null and empty checks and the byte-to-text copy all happen in ElmoResponse.
 * ToString gives one fixed text whatever Value holds.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;


namespace PanTiltLibrary.Protocol.ELMO.Responses
{   
    /// <summary>
    /// Drive error-code reply. Its text gives no description of the code.
    /// </summary>
    [ComVisible(false)]
    public class ErrorCode : ElmoResponse
    {
        private const string className = "ErrorCode";

        #region overriden methods

        public override string ToString()
        {
            string methodName = "::ToString";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The same text comes back for every Value, including zero, so callers that need the
            // number read Value directly.
            return "Look it up yourself!";
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.InitializeProperties();
        }

        #endregion
        
        /// <summary>
        /// Value is stored as given, and ElmoResponse builds no Message text on this path.
        /// </summary>
        public ErrorCode(uint value) : base(value)
        {
            string methodName = "::ErrorCode";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Throws from ElmoResponse when the buffer is null or the length is zero or less.
        /// </summary>
        public ErrorCode(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::ErrorCode";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        public ErrorCode(IDeviceMessage message) : base(message)
        {
            string methodName = "::ErrorCode(CommonLibrary.Protocol.IDeviceMessage)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
