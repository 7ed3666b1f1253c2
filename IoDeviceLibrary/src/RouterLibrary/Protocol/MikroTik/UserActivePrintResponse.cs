/*
 * Builds a list of UserActivePrintFieldsType from an active user print reply. The base constructor
 * decodes the buffer into Error, Success, Message and ResponseStrings. Early returns on error,
 * non-success, or an absent or empty string list leave the list empty. Otherwise the strings are
 * split at start or done markers, and each slice is parsed. Valid entries are appended and invalid
 * ones traced. If nothing was appended, Error is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class UserActivePrintResponse : MikroTikResponse
    {
        const string className = "UserActivePrintResponse";

        public List<UserActivePrintFieldsType> UserActivePrintFields
        {
            get;
            private set;
        }

        public UserActivePrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::UserActivePrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Created before the checks so the property is non-null on every path.
            UserActivePrintFields = new List<UserActivePrintFieldsType>();

            // An error from the base parse is traced with its message and parsing is skipped.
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

            // startField holds the first index of the current entry, and each marker at i ends it.
            // [START, u1, START, u2, DONE] gives slices (1, 2) and (3, 4).
            for (int i = 1, startField = i; i < this.ResponseStrings.Count; ++i)
            {
                if (ResponseStrings[i] == MikroTikResponse.RESPONSE_START ||
                    ResponseStrings[i] == MikroTikResponse.RESPONSE_DONE)
                {
                    UserActivePrintFieldsType userActivePrintFieldsType = new UserActivePrintFieldsType(ResponseStrings, startField, i);

                    if (userActivePrintFieldsType.IsValidResponse)
                    {
                        this.UserActivePrintFields.Add(userActivePrintFieldsType);
                    }
                    else
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName);
                    }

                    // Moves the next entry's start past the marker just handled.
                    startField = i + 1;
                }
            }

            // A successful reply with no valid active user entry is marked as an error.
            if (this.UserActivePrintFields == null || (this.UserActivePrintFields.Count <= 0))
            {
                Error = true;
            }
        }
    }
}
