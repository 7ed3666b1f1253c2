using CommonLibrary;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using static IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.Enums;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    /// <summary>
    /// The reply to "sdcard test": the test's result code (0 when every step passed) and the
    /// board's details of the run, kept as the JSON text it sent, e.g. {"testError":0,...}.
    /// </summary>
    internal class SdCardTestResponse : TeensyResponse
    {
        private const string className = "SdCardTestResponse";

        public TeensySdCardTestResultParameterType TestError { get; private set; }
        public string TestDetailJson { get; private set; }

        public SdCardTestResponse(string message) : base(message)
        {
            string methodName = className + "::SdCardTestResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
        }

        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string methodName = className + "::ParseJsonResponsePayload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            dynamic jsonResponse = JObject.Parse(responsePayload);
            TestError = (TeensySdCardTestResultParameterType)(int)jsonResponse.testError;
            TestDetailJson = responsePayload;
        }
    }
}
