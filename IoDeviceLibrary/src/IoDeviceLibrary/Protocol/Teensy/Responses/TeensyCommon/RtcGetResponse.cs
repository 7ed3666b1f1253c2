/*
 * Turns the JSON payload of a Teensy board's "rtc get" reply into the DateTime RtcValue.
 */
using CommonLibrary;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.Globalization;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    /// <summary>
    /// The reply to "rtc get": the board clock in the form RtcSetCommand sets it, e.g.
    /// {"date":"2024-03-05","time":"14:07:09"}.
    /// </summary>
    internal class RtcGetResponse : TeensyResponse
    {
        private const string className = "RtcGetResponse";

        public DateTime RtcValue { get; private set; }

        public RtcGetResponse(string message) : base(message)
        {
            string methodName = className + "::RtcGetResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
        }

        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string methodName = className + "::ParseJsonResponsePayload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            dynamic jsonResponse = JObject.Parse(responsePayload);
            // Date and time are joined with one space and must match the pattern exactly, with a
            // 24-hour clock and the invariant culture; any other shape throws FormatException. The
            // result has DateTimeKind.Unspecified.
            RtcValue = DateTime.ParseExact((string)jsonResponse.date + " " + (string)jsonResponse.time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
