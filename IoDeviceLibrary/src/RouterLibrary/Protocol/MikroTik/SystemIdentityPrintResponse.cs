/*
 * Extracts the router identity name from a system identity print reply. The base constructor
 * decodes the buffer and sets the status flags and ResponseStrings. This constructor returns
 * early, leaving Name empty, on an error, a non-success reply, or missing strings. It then parses
 * each slice ending at a start or done marker as a SystemIdentityPrintFieldsType. It copies Name
 * from every valid slice. Invalid slices are ignored without a trace. Error is raised only if no
 * slice was valid.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class SystemIdentityPrintResponse : MikroTikResponse
    {
        const string className = "SystemIdentityPrintResponse";

        public string Name
        {
            get;
            private set;
        }

        public SystemIdentityPrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::SystemIdentityPrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER,
                className + methodName);

            // An empty string, not null, is what callers see on every early return.
            Name = string.Empty;

            if (Error)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    (int) CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED,
                    className + methodName + ": Error: " + Message);
                return;
            }

            // The same test as the other replies' Success != true check. A non-success reply
            // returns with Error unchanged.
            if (Success == false)
            {
                return;
            }

            if (ResponseStrings == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT,
                    className + methodName);
                return;
            }

            if (ResponseStrings.Count <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(
                    TraceEventType.Warning,
                    (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT,
                    className + methodName);
                return;
            }

            // Records whether any slice was valid, so the final outcome does not depend on the
            // last slice alone.
            bool isValidItem = false;

            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    SystemIdentityPrintFieldsType systemIdentityPrintFieldsType = new SystemIdentityPrintFieldsType(ResponseStrings, startField, i);

                    if (systemIdentityPrintFieldsType.IsValidResponse == true)
                    {
                        isValidItem = true;
                        // A later valid slice overwrites Name, so with several valid slices the
                        // last one wins.
                        Name = systemIdentityPrintFieldsType.Name;
                    }
                }
            }

            // No valid identity slice means the reply is an error, even though it was successful.
            if (isValidItem == false)
            {
                Error = true;
            }
        }
    }
}
