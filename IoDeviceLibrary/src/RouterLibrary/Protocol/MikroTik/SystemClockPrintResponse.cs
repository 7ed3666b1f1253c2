/*
 * Parses a system clock print reply into one SystemClockPrintFieldsType and renders it as text.
 * The base constructor decodes the buffer. This constructor returns early on an error, a
 * non-success reply, or no strings. Otherwise it scans for start or done markers, rebuilding the
 * field set at each one, so the result from the last marker is kept. Error is set when that kept
 * field set is invalid. ToString then prints the kept fields as comma-separated name=value pairs.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class SystemClockPrintResponse : MikroTikResponse
    {
        const string className = "SystemClockPrintResponse";

        public SystemClockPrintFieldsType SystemClockPrintFields
        {
            get;
            private set;
        }

        public SystemClockPrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::SystemClockPrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // A default field set is stored first, so early returns leave a non-null value. It is
            // also the one judged when no marker follows index 0.
            SystemClockPrintFields = new SystemClockPrintFieldsType();

            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            if (this.Success != true)
            {
                return;
            }

            // A null list and an empty list share one check and one trace text.
            if (this.ResponseStrings == null ||
                this.ResponseStrings.Count <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName + ": no ResponseStrings");
                return;
            }

            // Every start or done marker after index 0 rebuilds the fields from startField to that
            // marker, replacing the earlier result.
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    SystemClockPrintFields = new SystemClockPrintFieldsType(ResponseStrings, startField, i);
                }
            }

            // Only the kept field set is judged. An invalid one sets Error, even on a successful
            // reply.
            if (SystemClockPrintFields == null || (this.SystemClockPrintFields.IsValidResponse == false))
            {
                Error = true;
            }
        }
    

        /// <summary>
        /// Traced at Information level with the method-exit message id. The output looks like
        /// "Time=T,Date=D,TimeZoneName=Z,GmtOffset=G,DstActive=A".
        /// </summary>
        public override string ToString()
        {
            string methodName = "::ToString";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_EXIT, className + methodName);

            // Falls back to the base text when no field set is present.
            if (null == SystemClockPrintFields)
            {
                return base.ToString();
            }

            return  "Time=" + this.SystemClockPrintFields.Time +
                    ",Date=" + this.SystemClockPrintFields.Date +
                    ",TimeZoneName=" + this.SystemClockPrintFields.TimeZoneName +
                    ",GmtOffset=" + this.SystemClockPrintFields.GmtOffset +
                    ",DstActive=" + this.SystemClockPrintFields.DstActive;
        }
    }
}
