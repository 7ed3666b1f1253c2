/*
 * Decodes a reply that carries a data-field number and a status byte. Either constructor hands the
 * bytes to HiperfaceResponse, which checks length, checksum and the command's error bit. It then
 * calls this ProcessResponse override, which copies payload bytes 2 and 3.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class CreateDataField :
        HiperfaceResponse
    {
        private const string className = "CreateDataField";

        public byte DataField
        {
            get;
            private set;
        }
        public byte Status
        {
            get;
            private set;
        }

        public CreateDataField(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::CreateDataField";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public CreateDataField(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::CreateDataField(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            DataField = 0;
            Status = 0;
        }

        /// <summary>
        /// This is invoked through virtual dispatch from the base constructor, so it runs before
        /// this class's constructor body. The base call must come first because it decides
        /// IsInvalid.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            // An invalid reply leaves DataField and Status at 0. A valid reply of bytes [FF, cmd,
            // 05, 01, checksum] gives DataField 5 and Status 1.
            if (IsInvalid) return;

            DataField = Data[2];
            Status = Data[3];
        }
    }
}
