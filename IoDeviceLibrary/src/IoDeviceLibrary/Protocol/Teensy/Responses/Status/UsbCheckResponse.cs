/*
 * Reads a Teensy JSON reply whose payload is a boolean check result into CheckSuccess. A non-JSON
 * reply with error code CMD_OK ends in ParseResponsePayload, which rejects it, and the base turns
 * that rejection into an ArgumentException.
 */
using System;
using CommonLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.Status {
    class UsbCheckResponse : TeensyResponse {
        private const string className = "UsbCheckResponse";

        public bool CheckSuccess { get; private set; }

        public UsbCheckResponse(string message) : base(message) {
            String METHOD = "::UsbCheckResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);
        }

        protected override void ParseJsonResponsePayload(string responsePayload) {
            string METHOD = "::ParseJsonResponsePayload";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + METHOD);

            // The base constructor makes this call, so the value is set before this class's
            // constructor body runs; it stays false on error replies.
            CheckSuccess = bool.Parse(responsePayload);
        }

        protected override void ParseResponsePayload(string responsePayload) {
            throw new NotSupportedException("CLI responses are not supported.");
        }
    }
}
