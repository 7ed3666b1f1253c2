/*
 * Parses an LTE scan reply into a list of LteInterfaceScanFieldsType. One router trap message is
 * accepted instead of treated as failure. The base constructor supplies Error, Message, Success
 * and ResponseStrings. When Error is set, only that exact message clears it and lets processing go
 * on; any other error is traced and ends construction. The remaining steps match the other list
 * replies: cut ResponseStrings at start or done markers, keep valid slices, and mark an error when
 * none are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class InterfaceLteScanResponse : MikroTikResponse
    {
        const string className = "InterfaceLteScanResponse";

        public List<LteInterfaceScanFieldsType> LteInterfaceScanFieldsList
        {
            get;
            private set;
        }

        public InterfaceLteScanResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::InterfaceLteScanResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Assigned first, so the list is non-null whichever path returns.
            LteInterfaceScanFieldsList = new List<LteInterfaceScanFieldsType>();

            if (this.Error == true)
            {
                // The comparison is an exact match against the whole Message, so any change in
                // wording takes the error path below. After Error is cleared, the Success check
                // and the scan decide the outcome. If the scan is reached and keeps no valid
                // entry, the final check sets Error again.
                if (Message == "!trap=message=failure: modem isn't configured yet!done")
                {
                    // this is a valid error state, continue processing
                    this.Error = false;
                }
                else
                {
                    CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                    return;
                }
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

            // Slices run from startField to each start or done marker. For markers at 2 and 5, the
            // slices are (1, 2) and (3, 5).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    LteInterfaceScanFieldsType lteInterfaceScanFieldsType = new LteInterfaceScanFieldsType(ResponseStrings, startField, i);

                    if (lteInterfaceScanFieldsType.IsValidResponse)
                    {
                        this.LteInterfaceScanFieldsList.Add(lteInterfaceScanFieldsType);
                    }
                    else
                    {
                        // A slice failing IsValidResponse is traced and left out of the list.
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    startField = i + 1;
                }
            }

            // An empty result on a reply that got this far is turned into an error.
            if (this.LteInterfaceScanFieldsList == null || (this.LteInterfaceScanFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
