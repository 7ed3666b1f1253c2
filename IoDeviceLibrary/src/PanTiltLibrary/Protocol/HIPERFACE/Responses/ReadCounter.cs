/*
 * Decodes a reply carrying a 24-bit counter. Validation happens in the base constructor, which
 * then calls this ProcessResponse override. When the packet is invalid, Counter stays 0.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class ReadCounter :
        HiperfaceResponse
    {
        private const string className = "ReadCounter";

        public uint Counter
        {
            get;
            private set;
        }

        public ReadCounter(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::ReadCounter";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public ReadCounter(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::ReadCounter(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            Counter = 0;
        }

        /// <summary>
        /// Called from the base constructor before this constructor body runs. The base call must
        /// precede decoding because it sets IsInvalid.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // Three payload bytes are combined big-endian into the low 24 bits, so the result
            // never exceeds 0xFFFFFF. For example, [0x00, 0x01, 0x00] gives 256 and [0x01, 0x00,
            // 0x00] gives 65536.
            Counter = (uint)((uint)Data[2] << 16 | (uint)Data[3] << 8 | Data[4]);
        }
    }
}
