/*
 * Reads a firewall NAT print reply into a list of IpFirewallNatPrintFieldsType, one per rule
 * slice. After the base constructor has parsed the buffer, this constructor returns early on
 * error, non-success, or missing or empty ResponseStrings. Otherwise it splits the strings at
 * start or done markers and parses each slice into a field set. It keeps only slices that
 * validate. When no rule survives, it marks the response as an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class IpFirewallNatPrintResponse : MikroTikResponse
    {
        const string className = "IpFirewallNatPrintResponse";

        public List<IpFirewallNatPrintFieldsType> IpFirewallNatPrintFieldsList
        {
            get;
            private set;
        }

        public IpFirewallNatPrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::IpFirewallNatPrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Created first, so the list is non-null even when construction returns early.
            IpFirewallNatPrintFieldsList = new List<IpFirewallNatPrintFieldsType>();

            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            // A reply without success returns with the list empty and Error untouched.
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

            // Each start or done marker ends the slice that began at startField. For markers at
            // indexes 5 and 9, the slices are (1, 5) and (6, 9).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    IpFirewallNatPrintFieldsType ipFirewallNatPrintFieldsType = new IpFirewallNatPrintFieldsType(ResponseStrings, startField, i);

                    if (ipFirewallNatPrintFieldsType.IsValidResponse)
                    {
                        this.IpFirewallNatPrintFieldsList.Add(ipFirewallNatPrintFieldsType);
                    }
                    else
                    {
                        // The rejected rule is traced and omitted, and later rules are still
                        // parsed.
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    startField = i + 1;
                }
            }

            // A successful reply that produced no valid NAT rule is treated as failed.
            if (this.IpFirewallNatPrintFieldsList == null || (this.IpFirewallNatPrintFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
