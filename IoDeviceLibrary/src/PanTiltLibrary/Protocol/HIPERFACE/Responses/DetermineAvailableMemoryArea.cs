/*
 * Decodes the reply that reports free memory and a count of data fields. The base constructor
 * validates the packet and then dispatches to this ProcessResponse override, which copies two
 * payload bytes. An invalid reply leaves both properties at 0.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class DetermineAvailableMemoryArea :
        HiperfaceResponse
    {
        private const string className = "DetermineAvailableMemoryArea";

        public byte FreeMemory
        {
            get;
            private set;
        }
        public byte NumberOfDatafields
        {
            get;
            private set;
        }

        /// <summary>
        /// Both constructors pass straight to HiperfaceResponse, which does all the decoding. Their
        /// bodies only trace, and they run after ProcessResponse has already filled the properties.
        /// </summary>
        public DetermineAvailableMemoryArea(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::DetermineAvailableMemoryArea";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public DetermineAvailableMemoryArea(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::DetermineAvailableMemoryArea(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            FreeMemory = 0;
            NumberOfDatafields = 0;
        }

        /// <summary>
        /// Called from the base constructor through virtual dispatch. The base check must run first
        /// because it sets IsInvalid.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // The payload follows address and command, so bytes [FF, cmd, 40, 02, checksum] give
            // FreeMemory 0x40 (64) and NumberOfDatafields 2.
            FreeMemory = Data[2];
            NumberOfDatafields = Data[3];
        }
    }
}
