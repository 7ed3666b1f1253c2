/*
 * Parses a reply to a file print command into a list of per-item field sets. The base constructor
 * decodes the raw buffer and fills Error, Success, Message and ResponseStrings. This constructor
 * then walks ResponseStrings and cuts it at each start or done marker. Each slice goes to
 * FilePrintFieldsType, and only slices reporting IsValidResponse are kept. An error reply, a
 * non-success reply, or a missing or empty string list leaves the list empty. A successful reply
 * that yields no valid item is turned into an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    // '/file/print' may return multiple items
    internal class FilePrintResponse : MikroTikResponse
    {
        const string className = "FilePrintResponse";

        /// <summary>
        /// Assigned before any check, so it is non-null after construction on every path. It holds
        /// only items whose IsValidResponse was true.
        /// </summary>
        public List<FilePrintFieldsType> FilePrintFieldsList
        {
            get;
            private set;
        }

        public FilePrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::FilePrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            FilePrintFieldsList = new List<FilePrintFieldsType>();

            // The base parse has already flagged this reply. Its message is traced and nothing is
            // parsed.
            if (this.Error == true)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_ERROR_RECEIVED, className + methodName + ": Error: " + this.Message);
                return;
            }

            // A reply that is not a success returns quietly here, without setting Error.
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

            // Scanning starts at index 1, so index 0 never closes a slice. Example: [START, a, b,
            // START, c, DONE] has markers at 3 and 5, giving slices (1, 3) and (4, 5).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    FilePrintFieldsType filePrintFieldsType = new FilePrintFieldsType(ResponseStrings, startField, i);

                    if (filePrintFieldsType.IsValidResponse)
                    {
                        this.FilePrintFieldsList.Add(filePrintFieldsType);
                    }
                    else
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    // The next slice begins just after the marker that closed this one.
                    startField = i + 1;
                }
            }

            // Reached only on a successful reply. If every slice was invalid, or no marker
            // followed index 0, the whole response is marked as an error.
            if (this.FilePrintFieldsList == null || (this.FilePrintFieldsList.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
