/*
 * Decodes a reply holding a single encoder status byte. HiperfaceResponse validates the packet
 * during construction and then calls this override, which copies Data[2] into EncoderStatus. An
 * invalid packet leaves it at 0.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class ReadEncoderStatus :
        HiperfaceResponse
    {
        private const string className = "ReadEncoderStatus";

        public byte EncoderStatus
        {
            get;
            private set;
        }

        public ReadEncoderStatus(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::ReadEncoderStatus";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public ReadEncoderStatus(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::ReadEncoderStatus(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            EncoderStatus = 0;
        }

        /// <summary>
        /// Called from the base constructor through virtual dispatch, so EncoderStatus is set
        /// before either constructor here reaches its body.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // The status byte is the first payload byte, after address and command. It is stored
            // as received, without being split into bits.
            EncoderStatus = Data[2];
        }
    }
}
