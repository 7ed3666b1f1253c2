/*
 * Sends "getstatus" and, once the base command reads a reply, wraps it in a BarixSipClientResponse
 * and copies the user, registration state and input, output and relay masks into properties that
 * callers read afterwards. A reply that is not a status line fails the command instead.
 */
using System.Diagnostics;

using AudioStreamerLibrary.Protocol.Barix.SipClient.Responses;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.SipClient.Commands
{
    /// <summary>
    /// Asks the SIP client for its status ("getstatus"); the STATUS reply gives the user, the
    /// registration state and the input, output and relay masks.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DeviceStatusQuery : BarixSipClientCommand
    {
        private const string className = "DeviceStatusQuery";

        public const string COMMAND = "getstatus";

        public string UserId { get; private set; }
        public BarixSipClientResponse.ConnectionStateType ConnectionState { get; private set; }
        public byte Inputs { get; private set; }
        public byte Outputs { get; private set; }
        public byte Relays { get; private set; }

        public DeviceStatusQuery()
            : base(COMMAND)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::DeviceStatusQuery");

            // Starts empty rather than null, so it can be read before any reply arrives.
            UserId = string.Empty;
            Message += " (DeviceStatusQuery)";
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            int result = base.CreateResponse(dataBuffer, startIndex, dataLength);
            // Zero or less means the base read no complete reply, so nothing is parsed here.
            if (result <= 0)
            {
                return result;
            }

            BarixSipClientResponse status = new BarixSipClientResponse(Response);
            // A non-status reply ends the wait with Error set, leaving Response and the properties
            // unchanged.
            if (!status.IsStatus)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, className + "::CreateResponse: not a status line: " + Response.Message);
                Error = true;
                WaitingForResponse = false;
                return result;
            }

            // Readers of Response get the parsed status type.
            Response = status;
            UserId = status.UserId;
            ConnectionState = status.ConnectionState;
            Inputs = status.Inputs;
            Outputs = status.Outputs;
            Relays = status.Relays;
            WaitingForResponse = false;
            return result;
        }
    }
}
