/*
 * Turns an ethernet interface print reply into one EthernetInterfacePrintFieldsType per reported
 * interface. The base constructor first decodes the buffer into status flags, Message and
 * ResponseStrings. This constructor then splits ResponseStrings at every start or done marker and
 * parses each slice. Only slices that pass IsValidResponse are appended; the rest are traced. A
 * failure found by the base parse, a missing success flag, or an absent or empty string list each
 * end construction early with an empty list. When parsing finishes with nothing kept, Error is set
 * so callers treat the reply as failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class InterfaceEthernetPrintResponse : MikroTikResponse
    {
        const string className = "InterfaceEthernetPrintResponse";

        /// <summary>
        /// Allocated first, so every early return still leaves callers an empty, non-null list.
        /// </summary>
        public List<EthernetInterfacePrintFieldsType> EthernetInterfacePrintFieldsList
        {
            get;
            private set;
        }

        public InterfaceEthernetPrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::InterfaceEthernetPrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            EthernetInterfacePrintFieldsList = new List<EthernetInterfacePrintFieldsType>();

            // The reply was already flagged by the base parse. The router's message is traced and
            // parsing is skipped.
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

            // startField is the first index of the current slice, and i searches for its closing
            // marker. For example, markers at indexes 4 and 8 produce slices (1, 4) and (5, 8).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    EthernetInterfacePrintFieldsType ethernetInterfacePrintFieldsType = new EthernetInterfacePrintFieldsType(ResponseStrings, startField, i);

                    if (ethernetInterfacePrintFieldsType.IsValidResponse)
                    {
                        this.EthernetInterfacePrintFieldsList.Add(ethernetInterfacePrintFieldsType);
                    }
                    else
                    {
                        // An invalid slice is dropped but does not stop the scan, so later
                        // interfaces are still parsed.
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    startField = i + 1;
                }
            }

            // With zero valid interfaces, a reply the router reported as successful is still
            // marked as an error.
            if (this.EthernetInterfacePrintFieldsList == null || (this.EthernetInterfacePrintFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
