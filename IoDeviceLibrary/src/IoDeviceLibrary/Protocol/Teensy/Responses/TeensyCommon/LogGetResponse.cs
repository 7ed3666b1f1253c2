/*
 * Reads a Teensy board's log level from the JSON payload of its "log get" reply into LogLevel.
 */
using CommonLibrary;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    /// <summary>
    /// The reply to "log get": the board's log level as the integer LogSetCommand sends, e.g.
    /// {"logLevel":5}.
    /// </summary>
    internal class LogGetResponse : TeensyResponse
    {
        private const string className = "LogGetResponse";

        public TeensyLogLevelParameterType LogLevel { get; private set; }

        public LogGetResponse(string message) : base(message)
        {
            string methodName = className + "::LogGetResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
        }

        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string methodName = className + "::ParseJsonResponsePayload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            dynamic jsonResponse = JObject.Parse(responsePayload);
            // The JSON number is read as an int and cast to the enum without a range check, so 5
            // gives level 5, and a number with no named member is kept as that number.
            LogLevel = (TeensyLogLevelParameterType)(int)jsonResponse.logLevel;
        }
    }
}
