/*
 * Models the reply to a PMB_PERIPHERAL request and a record of five status alarm flags. The
 * response class accepts only a JSON payload: it parses it and turns any parse failure into an
 * ArgumentException, while the plain-text parse path throws NotSupportedException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.Pmb
{
    // PMB_PERIPHERAL response
    internal class PmbPeipheralResponse : TeensyCommon.TeensyResponse
    {
        const string className = "PmbPeipheralResponse";

        // C'tor
        public PmbPeipheralResponse (string message) : base (message)
        {

        }

        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            const string methodName = "::ParseJsonResponsePayload";
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TeensySoftwareTrace.TeensyInterface, className + methodName);

            try
            {
                // A parse failure surfaces as an ArgumentException tagged with the class and
                // method name, with the parser's exception kept as the inner exception.
                dynamic json = JObject.Parse (responsePayload);
            }
            catch (Exception ex)
            {
                throw new ArgumentException (className + methodName + ": Error parsing respose", ex);
            }

        }

        protected override void ParseResponsePayload(string responsePayload)
        {
            throw new NotSupportedException();
        }
    }

    // Object to hold the struct used to report the PMB status alarm
    internal class PmbStatusAlarm
    {
        public bool Vin10 { get; set; }
        public bool Vin20 { get; set; }
        public bool Vin60 { get; set; }
        public bool TemperatureWarning { get; set; }
        public bool TemperatureAlarm { get; set; }
    }
}
