/*
 * Decodes a reply giving the status of one data field as two raw bytes: the field number and its
 * status. HiperfaceResponse validates the packet during construction and then calls this override.
 * The override copies the bytes only when IsInvalid is false.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class DetermineStatusOfaDataField :
        HiperfaceResponse
    {
        private const string className = "DetermineStatusOfaDataField";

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

        /// <summary>
        /// Both constructors rely on the base constructor for decoding. By the time their bodies
        /// run, DataField and Status are already set.
        /// </summary>
        public DetermineStatusOfaDataField(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::DetermineStatusOfaDataField";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public DetermineStatusOfaDataField(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::DetermineStatusOfaDataField(CommonLibrary.Protocol.IDeviceMessage)";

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
        /// Runs inside the base constructor through virtual dispatch. The base call sets IsInvalid
        /// and must come before the payload is read.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // The field number sits right after address and command, with the status after it.
            // Bytes [FF, cmd, 07, 00, checksum] give DataField 7 and Status 0; an invalid packet
            // leaves both at 0.
            DataField = Data[2];
            Status = Data[3];
        }
    }
}
