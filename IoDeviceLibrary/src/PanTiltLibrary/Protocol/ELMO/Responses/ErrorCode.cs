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
            string text = "::ToString";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);

            string text2 = "Look it up yourself!";
            
            return text2;
        }

        protected override void InitializeProperties()
        {
            string text = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);

            base.InitializeProperties();
        }

        #endregion
        
        public ErrorCode(uint value) : base(value)
        {
            string text = "::ErrorCode";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);
        }

        public ErrorCode(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string text = "::ErrorCode";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);
        }

        public ErrorCode(IDeviceMessage message) : base(message)
        {
            string text = "::ErrorCode(CommonLibrary.Protocol.IDeviceMessage)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);
        }
    }
}
