namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// class NotAcknowledgeResponse
    /// Signals not acknowledging, error or cancel command.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NotAcknowledgeResponse : MoxaResponse
    {
        /// <summary>
        /// Refusal reply that carries the original command byte and an error code in its single
        /// data byte.
        /// </summary>
        private const string className = "NotAcknowledgeResponse";

        /// <summary>
        /// Initializes a new instance of the NotAcknowledgeResponse class.
        /// </summary>
        public NotAcknowledgeResponse(byte command, ErrorCodeType errorCode)
            : base(command, 1)
        {
            const string methodName = "::NotAcknowledgeResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // Acknowledge is cleared before the error byte is set, so the debug message built
            // below shows the refusal and its code.
            this.IsAcknowledge = false;
            this.ErrorByte = (byte)errorCode;

            this.UpdateDebugMessage();
        }
    }
}
