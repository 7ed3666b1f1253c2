/*
 * Response type that relies on HiperfaceResponse for its checks and exposes no payload properties
 * of its own. Its overrides add tracing around the base behaviour.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class ReadData :
        HiperfaceResponse
    {
        private const string className = "ReadData";

        public ReadData(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::ReadData";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            throw new NotImplementedException(strMethodName);
        }

        public ReadData(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::ReadData(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            throw new NotImplementedException(strMethodName);
        }

        /// <summary>
        /// There are no extra properties, so only the base reset applies.
        /// </summary>
        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();
        }

        /// <summary>
        /// Reached through virtual dispatch from the base constructor. The base call checks length,
        /// checksum and the error bit and sets IsInvalid, and nothing further is decoded
        /// afterwards.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;
        }
    }
}
