/*
 * Decodes a reply that carries an access-code number. The base class validates the packet while it
 * is being constructed. This override then reads the single payload byte into CodeNumber.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class ChangeAccessCode :
        HiperfaceResponse
    {
        private const string className = "ChangeAccessCode";

        public byte CodeNumber
        {
            get;
            private set;
        }

        public ChangeAccessCode(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::ChangeAccessCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public ChangeAccessCode(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::ChangeAccessCode(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            CodeNumber = 0;
        }

        /// <summary>
        /// The base constructor calls this virtual method, so it runs before this class's
        /// constructor body. That is why both constructors here only trace.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            // After a checksum failure or an error-flagged command, CodeNumber stays 0. Otherwise
            // Data[2] is the first byte after address and command, so bytes [FF, cmd, 03,
            // checksum] give CodeNumber 3.
            if (IsInvalid) return;

            CodeNumber = Data[2];
        }
    }
}
