/*
 * Reads an NTP client print reply into one SystemNtpClientPrintFieldsType. After the base
 * constructor decodes the buffer, this constructor returns early on error, non-success, or no
 * strings. It then rebuilds the field set at each start or done marker, so the last one is kept.
 * An invalid result counts as an error only when that field set reports the client as enabled.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class SystemNtpClientPrintResponse : MikroTikResponse
    {
        const string className = "SystemNtpClientPrintResponse";

        public SystemNtpClientPrintFieldsType SystemNtpClientPrintFields
        {
            get;
            private set;
        }

        public SystemNtpClientPrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::SystemNtpClientPrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // A default instance is stored before any check, so the property is non-null on early
            // returns.
            SystemNtpClientPrintFields = new SystemNtpClientPrintFieldsType();

            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            if (this.Success != true)
            {
                return;
            }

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
                    // Each marker replaces the stored fields, so only the last slice's values
                    // remain.
                    SystemNtpClientPrintFields = new SystemNtpClientPrintFieldsType(ResponseStrings, startField, i);
                }
            }

            if (SystemNtpClientPrintFields == null || !this.SystemNtpClientPrintFields.IsValidResponse)
            {
                // An invalid field set marks Error only when Enabled is true. A disabled client
                // with unparsed details leaves the reply successful.
                if (SystemNtpClientPrintFields.Enabled)
                {
                    Error = true;
                }
            }
        }
    }
}
