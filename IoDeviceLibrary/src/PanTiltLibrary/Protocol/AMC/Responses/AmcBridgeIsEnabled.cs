/*
 * Reads a reply as a bridge on/off flag. After the base response processing, the flag is set from
 * one data byte unless the response is marked invalid.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    internal class AmcBridgeIsEnabled : AmcResponse
    {
        private const string className = nameof(AmcBridgeIsEnabled);

        /// <summary>
        /// Gets or sets a value indicating whether the brdige is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool BridgeIsEnabled { get; private set; }


        /// <summary>
        /// Both constructors only trace; all parsing happens in the overrides below, through the
        /// base class.
        /// </summary>
        public AmcBridgeIsEnabled(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::AmcBridgeIsEnabled";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }


        public AmcBridgeIsEnabled(IDeviceMessage message) : base(message)
        {
            string methodName = "::AmcBridgeIsEnabled(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }


        /// <summary>
        /// Clears the flag after the base properties are reset, so its starting value is false.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string methodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            base.InitializeProperties();

            BridgeIsEnabled = false;
        }

        protected override void ProcessResponse()
        {
            const string methodName = "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            base.ProcessResponse();

            // An invalid reply skips the data byte and leaves the flag unchanged.
            if (IsInvalid == true)
                return;

            // Only a value of exactly 1 counts as enabled; 0, 2 or 0xFF all give false.
            if (1 == Data[INDEX_OF_DATA_FIELD])
                BridgeIsEnabled = true;
            else
                BridgeIsEnabled = false;
        }
    }
}
