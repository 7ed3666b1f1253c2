/*
 * Parses a system resource print reply into one SystemResourcePrintFieldsType. The base
 * constructor decodes the buffer and sets the status flags. This constructor returns early on
 * error, non-success, or an empty or missing ResponseStrings. Each start or done marker after
 * index 0 rebuilds the field set, and the last rebuild is kept. Error is set when that kept set
 * fails IsValidResponse.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class SystemResourcePrintResponse : MikroTikResponse
    {
        const string className = "SystemResourcePrintResponse";

        public SystemResourcePrintFieldsType SystemResourcePrintFields
        {
            get;
            private set;
        }

        public SystemResourcePrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::SystemResourcePrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Default instance stored first so the property is never null after construction.
            SystemResourcePrintFields = new SystemResourcePrintFieldsType();

            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            if (this.Success != true)
            {
                return;
            }

            // Null and empty string lists are handled by one check with a single trace.
            if (this.ResponseStrings == null ||
                this.ResponseStrings.Count <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName + ": no ResponseStrings");
                return;
            }

            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    // Replaces the stored fields at each marker. If no marker appears after index
                    // 0, the default instance remains.
                    SystemResourcePrintFields = new SystemResourcePrintFieldsType(ResponseStrings, startField, i);
                }
            }

            // The kept field set alone decides whether the reply is marked as an error.
            if (SystemResourcePrintFields == null || (this.SystemResourcePrintFields.IsValidResponse == false))
            {
                Error = true;
            }
        }
    }
}
