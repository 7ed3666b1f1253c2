using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates a response to a <see cref="AmcGetControlLoopConfig"/> message.
    /// </summary>
    [ComVisible(false)]
    internal class AmcGetControlLoopConfig : AmcResponse
    {
        #region Class data

        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "AmcGetControlLoopConfig";
        #endregion Class data

        #region Construction, initialization, and disposal

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="data">
        /// Data buffer.
        /// </param>
        /// <param name="startIndex">
        /// Index of first byte of message.
        /// </param>
        /// <param name="length">
        /// Data buffer length.
        /// </param>
        /// 
        /// <exception cref="ArgumentException">
        /// Buffer was null, or buffer length is less than minimum length.
        /// </exception>
        public AmcGetControlLoopConfig(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            // Construction throws only on a null buffer, a short buffer or a mismatched word
            // count. A status error shows up as IsInvalid instead.
            var methodName = "::AmcGetControlLoopConfig";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="message">
        /// Data buffer.
        /// </param>
        /// 
        /// <exception cref="ArgumentException">
        /// Buffer was null, or buffer length is less than minimum length.
        /// </exception>
        public AmcGetControlLoopConfig(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::AmcGetControlLoopConfig(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        /// <summary>
        /// Initializes properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            // Adds nothing to the base setup but keeps the override point for future payload
            // fields.
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            base.InitializeProperties();
        }

        #endregion Construction, initialization, and disposal

        #region Service methods

        /// <summary>
        /// Process the response.
        /// </summary>
        override protected void ProcessResponse()
        {
            var methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            // Only the base checks run, so the payload is available only through the raw Data.
            base.ProcessResponse();
        }

        #endregion Service methods
    }
}
