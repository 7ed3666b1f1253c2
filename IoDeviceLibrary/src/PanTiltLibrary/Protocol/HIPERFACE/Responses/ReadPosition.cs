/*
 * Decodes a reply carrying a 32-bit position. The base constructor checks the packet and then
 * invokes this ProcessResponse override, which assembles Position unless IsInvalid is set. When it
 * is set, Position stays 0.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class ReadPosition :
        HiperfaceResponse
    {
        private const string className = "ReadPosition";

        public uint Position
        {
            get;
            private set;
        }

        public ReadPosition(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::ReadPosition";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public ReadPosition(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::ReadPosition(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            Position = 0;
        }

        /// <summary>
        /// Called from the base constructor before this class's constructor body runs. The base
        /// call decides IsInvalid and so has to come first.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // Four payload bytes are joined big-endian, most significant first: [0x00, 0x00, 0x10,
            // 0x00] gives 4096 and [0x01, 0x00, 0x00, 0x00] gives 16777216. The casts to uint keep
            // the 24-bit shift from going through a signed int.
            Position = (uint)((uint)Data[2] << 24 | (uint)Data[3] << 16 | (uint)Data[4] << 8 | Data[5]);
        }
    }
}
