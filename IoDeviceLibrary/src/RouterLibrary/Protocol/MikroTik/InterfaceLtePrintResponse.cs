/*
 * Converts an LTE interface print reply into a list of LteInterfacePrintFieldsType, one per slice
 * of ResponseStrings. The base constructor decodes the raw bytes and sets the status flags. This
 * constructor returns early on an error, a non-success reply, or no strings. Otherwise it cuts the
 * strings at start and done markers, parses each slice, and keeps the valid ones. If nothing valid
 * is kept, it sets Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class InterfaceLtePrintResponse : MikroTikResponse
    {
        const string className = "InterfaceLtePrintResponse";

        public List<LteInterfacePrintFieldsType> LteInterfacePrintFieldsList
        {
            get;
            private set;
        }

        public InterfaceLtePrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::InterfaceLtePrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Created before the checks, so callers always get a list, empty on failure.
            LteInterfacePrintFieldsList = new List<LteInterfacePrintFieldsType>();

            // Error from the base parse wins over everything else. It is traced with Message, and
            // the list stays empty.
            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            if (this.Success != true)
            {
                return;
            }

            if (this.ResponseStrings == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                return;
            }

            if (this.ResponseStrings.Count <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                return;
            }

            // Each start or done marker closes the slice that began at startField. For [START, x,
            // START, y, DONE], slices (1, 2) and (3, 4) become two candidate items.
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    LteInterfacePrintFieldsType lteInterfacePrintFieldsType = new LteInterfacePrintFieldsType(ResponseStrings, startField, i);

                    if (lteInterfacePrintFieldsType.IsValidResponse)
                    {
                        this.LteInterfacePrintFieldsList.Add(lteInterfacePrintFieldsType);
                    }
                    else
                    {
                        // Invalid items are traced and skipped, and the loop carries on with the
                        // next slice.
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    startField = i + 1;
                }
            }

            // A successful reply with no valid item is reported as an error.
            if (this.LteInterfacePrintFieldsList == null || (this.LteInterfacePrintFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
