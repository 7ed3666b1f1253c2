/*
 * Builds a list of InterfacePrintFieldsType from an interface print reply. The base constructor
 * decodes the buffer into flags, Message and ResponseStrings. The constructor stops early when the
 * reply is an error, is not a success, or has no strings. Otherwise it splits ResponseStrings at
 * each start or done marker, parses every slice, and appends the ones whose IsValidResponse is
 * true. A run that keeps no item sets Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class InterfacePrintResponse : MikroTikResponse
    {
        const string className = "InterfacePrintResponse";

        public List<InterfacePrintFieldsType> InterfacePrintFieldsList
        {
            get;
            private set;
        }

        public InterfacePrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::InterfacePrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Set before any early return, so the property is never null once constructed.
            InterfacePrintFieldsList = new List<InterfacePrintFieldsType>();

            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            // No success and no error means the reply is left as is, with an empty list and Error
            // unchanged.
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

            // startField marks where the current item's strings begin, and i finds the marker that
            // ends it. Markers at 3 and 6 yield slices (1, 3) and (4, 6).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    InterfacePrintFieldsType interfacePrintFieldsType = new InterfacePrintFieldsType(ResponseStrings, startField, i);

                    if (interfacePrintFieldsType.IsValidResponse)
                    {
                        this.InterfacePrintFieldsList.Add(interfacePrintFieldsType);
                    }
                    else
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    // The next item starts after the marker, so the marker string is not its first
                    // field.
                    startField = i + 1;
                }
            }

            // An empty list after a successful reply means no interface could be parsed, so Error
            // is raised.
            if (this.InterfacePrintFieldsList == null || (this.InterfacePrintFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
