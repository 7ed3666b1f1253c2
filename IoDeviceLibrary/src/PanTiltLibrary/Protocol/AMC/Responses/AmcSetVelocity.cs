/*
 * Represents the reply to a velocity write. It can be built from a buffer slice or from an
 * existing message, and it exposes no values of its own.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    internal class AmcSetVelocity : AmcResponse
    {
        private const string className = nameof(AmcSetVelocity);

        public AmcSetVelocity(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::AmcSetVelocity";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }


        public AmcSetVelocity(IDeviceMessage message) : base(message)
        {
            string methodName = "::AmcSetVelocity(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }


        /// <summary>
        /// Adds only a trace entry to the base initialisation, because there are no fields to
        /// reset.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            base.InitializeProperties();
        }

        protected override void ProcessResponse()
        {
            string methodName = "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            base.ProcessResponse();

            // Nothing follows this check, so the override behaves like the base plus tracing. Any
            // velocity parsing added later belongs after it, so that invalid frames are skipped.
            if (IsInvalid == true)
                return;
        }
    }
}
