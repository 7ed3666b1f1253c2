/*
 * Turns the JSON payload of an init-status reply into a voltage and a validity flag.
 * ParseJsonResponsePayload, the base class's parsing override, sets both properties from one
 * parsed object.
 */
using CommonLibrary;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    internal class IsInitResponse : TeensyResponse
    {
        private const string className = "IsInitResponse";

        public double Voltage { get; private set; }
        public bool IsValid { get; private set; }

        public IsInitResponse(string message) : base(message)
        {
            string methodName = className + "::IsInitResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
        }

        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string methodName = className + "::ParseJsonResponsePayload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            dynamic jsonResponse = JObject.Parse(responsePayload);
            // A missing voltage gives -1; otherwise the payload value is in hundredths, so 1250
            // becomes 12.5.
            Voltage = (jsonResponse.voltage == null) ? -1 : (double)jsonResponse.voltage / 100;
            // Unlike voltage, isValid has no null check before the cast.
            IsValid = (bool)jsonResponse.isValid;
        }
    }
}
