/*
 * Reads a script environment print reply to learn a power state flag and the entry's Id. The base
 * constructor decodes the buffer into status flags and ResponseStrings. This constructor returns
 * early, with Id empty and PowerIsOn false, on error, non-success, or no strings. Each slice
 * ending at a start or done marker is parsed as a PowerFieldsType, and valid slices update Id and
 * the power flag. Unlike the other replies, no final check sets Error here.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class SystemScriptEnvironmentPrintResponse : MikroTikResponse
    {
        const string className = "SystemScriptEnvironmentPrintResponse";

        const string COMMAND_ARGUMENT_POWER_ON_SCRIPT = "power_on";
        const string COMMAND_ARGUMENT_POWER_OFF_SCRIPT = "power_off";
        /// <summary>
        /// Compared with exact string equality against each valid slice's Value.
        /// </summary>
        const string COMMAND_ARGUMENT_GLOBAL_STATE_POWER_ON_VALUE = "is_on";
        const string COMMAND_ARGUMENT_GLOBAL_STATE_POWER_OFF_VALUE = "is_off";

        public bool PowerIsOn
        {
            get;
            private set;
        }
        public string Id
        {
            get;
            private set;
        }

        public SystemScriptEnvironmentPrintResponse(
            byte[] dataBuffer,
            int startIndex,
            int dataLength)
            :
            base(dataBuffer, startIndex, dataLength)
        {
            string methodName = "::SystemScriptEnvironmentPrintResponse";

            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonLibrary.Debugging.eMessages.MSG_METHOD_ENTER, className + methodName);

            // Defaults returned when construction ends early or no valid slice is found.
            this.Id = string.Empty;

            this.PowerIsOn = false;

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
                    PowerFieldsType powerFieldsType = new PowerFieldsType(ResponseStrings, startField, i);

                    // Invalid slices are skipped without a trace and leave Id and PowerIsOn
                    // unchanged.
                    if (powerFieldsType.IsValidResponse == false)
                    {
                        continue;
                    }

                    // Id is copied before Value is checked, so a slice with an unknown value still
                    // updates Id.
                    Id = powerFieldsType.Id;

                    // Value "is_off" sets false and "is_on" sets true. Any other value is traced,
                    // and PowerIsOn keeps whatever an earlier slice or the default set.
                    if (powerFieldsType.Value == COMMAND_ARGUMENT_GLOBAL_STATE_POWER_OFF_VALUE)
                    {
                        PowerIsOn = false;
                    }
                    else if (powerFieldsType.Value == COMMAND_ARGUMENT_GLOBAL_STATE_POWER_ON_VALUE)
                    {
                        PowerIsOn = true;
                    }
                    else
                    {
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonLibrary.Debugging.eMessages.MSG_INTERESTING_EVENT, className + methodName + ": Power State unknown.");
                    }
                }
            }
        }
    }
}
