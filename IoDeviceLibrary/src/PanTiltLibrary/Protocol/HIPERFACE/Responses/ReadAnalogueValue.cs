/*
 * Decodes a reply giving a channel number and a 16-bit analogue reading. The base constructor
 * validates the packet and then calls this ProcessResponse override, which fills Channel and Value
 * unless IsInvalid is set. When it is set, both stay 0.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class ReadAnalogueValue :
        HiperfaceResponse
    {
        private const string className = "ReadAnalogueValue";

        public byte Channel
        {
            get;
            private set;
        }
        public ushort Value
        {
            get;
            private set;
        }

        public ReadAnalogueValue(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::ReadAnalogueValue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public ReadAnalogueValue(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::ReadAnalogueValue(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            Value = 0;
            Channel = 0;
        }

        /// <summary>
        /// Runs through virtual dispatch from the base constructor, before this class's constructor
        /// body. The base call must come first because it sets IsInvalid.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // The channel is the first payload byte, after address and command.
            Channel = Data[2];
            // The value is big-endian, high byte first: Data[3] = 0x01 and Data[4] = 0x2C give
            // 0x012C, which is 300.
            Value = (ushort)(Data[3] << 8 | Data[4]);
        }
    }
}
