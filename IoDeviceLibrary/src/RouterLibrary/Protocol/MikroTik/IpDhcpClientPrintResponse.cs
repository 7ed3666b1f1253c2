/*
 * Parses a DHCP client print reply into a list of IpDhcpClientPrintFieldsType. The base
 * constructor decodes the bytes and provides Error, Success, Message and ResponseStrings. If any
 * of the early checks fail, the list remains empty. Otherwise ResponseStrings is split wherever a
 * start or done marker occurs. Each slice is parsed, and valid ones are added while invalid ones
 * are traced. Ending with an empty list sets Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class IpDhcpClientPrintResponse : MikroTikResponse
    {
        const string className = "IpDhcpClientPrintResponse";

        public List<IpDhcpClientPrintFieldsType> IpDhcpClientPrintFieldsList
        {
            get;
            private set;
        }

        public IpDhcpClientPrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::IpDhcpClientPrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Allocated up front so failures still hand back an empty list rather than null.
            IpDhcpClientPrintFieldsList = new List<IpDhcpClientPrintFieldsType>();

            // A failure already detected by the base parse is traced with its message and stops
            // parsing.
            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            if (this.Success != true)
            {
                return;
            }

            // A missing string list is traced and ends construction without setting Error.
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

            // Index 0 is skipped, so the first slice begins at index 1. Example: [START, a, START,
            // b, c, DONE] gives slices (1, 2) and (3, 5).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    IpDhcpClientPrintFieldsType ipDhcpClientPrintFieldsType = new IpDhcpClientPrintFieldsType(ResponseStrings, startField, i);

                    if (ipDhcpClientPrintFieldsType.IsValidResponse)
                    {
                        this.IpDhcpClientPrintFieldsList.Add(ipDhcpClientPrintFieldsType);
                    }
                    else
                    {
                        // The bad slice is skipped, and the scan continues to the next marker.
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    startField = i + 1;
                }
            }
            
            // When no DHCP client entry survived parsing, a successful reply is still reported as
            // an error.
            if (this.IpDhcpClientPrintFieldsList == null || (this.IpDhcpClientPrintFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
