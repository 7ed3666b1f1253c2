/*
 * Reads an LTE interface info reply into a single LteInterfaceInfoFieldsType. The base constructor
 * decodes the buffer into status flags and ResponseStrings. This constructor scans for start or
 * done markers and builds a field set from the slice ending at each one. Each new field set
 * replaces the previous one, so only the last slice survives. After the scan, Error is raised when
 * that surviving field set is not valid.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class InterfaceLteInfoResponse : MikroTikResponse
    {
        const string className = "InterfaceLteInfoResponse";

        public LteInterfaceInfoFieldsType LteInterfaceInfoFields
        {
            get;
            private set;
        }

        public InterfaceLteInfoResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::InterfaceLteInfoResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // A default instance is stored first so the property is non-null on every early
            // return. If no marker appears after index 0, this default is also the one checked at
            // the end.
            LteInterfaceInfoFields = new LteInterfaceInfoFieldsType();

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

            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    // Each marker replaces the stored fields. With [START, a, START, b, DONE],
                    // slice (1, 2) is parsed and then replaced by slice (3, 4).
                    LteInterfaceInfoFields = new LteInterfaceInfoFieldsType(ResponseStrings, startField, i);
                    startField = i + 1;
                }
            }

            // Validity is judged on the last slice alone. An earlier valid slice does not prevent
            // the error.
            if (LteInterfaceInfoFields == null || (this.LteInterfaceInfoFields.IsValidResponse == false))
            {
                Error = true;
            }
        }
    }
}
