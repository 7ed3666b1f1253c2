/*
 * Decodes the reply to a store operation, exposing the data field, byte address and count reported
 * in it. The base constructor validates the packet and then calls this override. An invalid reply
 * leaves all three at 0.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class StoreData :
        HiperfaceResponse
    {
        private const string className = "StoreData";

        public byte DataField
        {
            get;
            private set;
        }
        public byte ByteAddress
        {
            get;
            private set;
        }
        public byte Count
        {
            get;
            private set;
        }

        public StoreData(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::StoreData";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public StoreData(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::StoreData(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            DataField = 0;
            ByteAddress = 0;
            Count = 0;
        }

        /// <summary>
        /// Called through virtual dispatch from the base constructor, before this class's
        /// constructor body runs. The base call comes first because it sets IsInvalid.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // Three consecutive payload bytes follow address and command. Bytes [FF, cmd, 02, 10,
            // 04, checksum] give DataField 2, ByteAddress 0x10 (16) and Count 4.
            DataField = Data[2];
            ByteAddress = Data[3];
            Count = Data[4];
        }
    }
}
