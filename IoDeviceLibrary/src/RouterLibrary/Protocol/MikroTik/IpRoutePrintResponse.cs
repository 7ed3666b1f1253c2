/*
 * Turns a route print reply into a list of IpRoutePrintFieldsType. The base constructor decodes
 * the buffer into status flags and ResponseStrings. An error, a non-success reply, or no strings
 * ends construction with an empty list. Otherwise each slice between markers is parsed and kept if
 * valid. A final check raises Error when no route was kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    // '/ip/route/print' may return multiple routes
    internal class IpRoutePrintResponse : MikroTikResponse
    {
        const string className = "IpRoutePrintResponse";

        public List<IpRoutePrintFieldsType> IpRoutePrintFieldsList
        {
            get;
            private set;
        }

        public IpRoutePrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::IpRoutePrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Assigned before any check, so callers always receive a list, possibly empty.
            IpRoutePrintFieldsList = new List<IpRoutePrintFieldsType>();

            // The base parse flagged a failure. Message is traced and no route is parsed.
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

            // startField is where the current route's strings start, and each start or done marker
            // at i closes it. [START, r1, START, r2, DONE] yields slices (1, 2) and (3, 4).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    IpRoutePrintFieldsType ipRoutePrintFieldsType = new IpRoutePrintFieldsType(ResponseStrings, startField, i);

                    if (ipRoutePrintFieldsType.IsValidResponse)
                    {
                        this.IpRoutePrintFieldsList.Add(ipRoutePrintFieldsType);
                    }
                    else
                    {
                        // Invalid routes are traced and skipped without stopping the scan.
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    startField = i + 1;
                }
            }

            // Zero valid routes turns the reply into an error, even though the router answered
            // successfully.
            if (this.IpRoutePrintFieldsList == null || (this.IpRoutePrintFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
