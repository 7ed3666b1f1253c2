using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates a response to a <see cref="AmcSetControlLoopConfig"/> message.
    /// </summary>
    /// 
    /// <remarks>
    /// Since this input message provides little data on its output, this
    /// response message is the basis for all.
    /// </remarks>
    /// 
    [ComVisible(false)]
    internal class AmcSetControlLoopConfig : AmcResponse
    {
        #region Class data

        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "AmcSetControlLoopConfig";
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
        public AmcSetControlLoopConfig(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            // All validation happens in AmcResponse. A reply whose status is not 0x01 is flagged
            // IsInvalid rather than rejected.
            var methodName = "::AmcSetControlLoopConfig";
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
        public AmcSetControlLoopConfig(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::AmcSetControlLoopConfig(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        /// <summary>
        /// Initializes properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            // Adds nothing to the base setup. Fields added here must be reset before
            // ProcessResponse reads them.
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

            // Only the base header and status checks apply, and no payload fields are decoded.
            base.ProcessResponse();
        }

        #endregion Service methods
    }
}
