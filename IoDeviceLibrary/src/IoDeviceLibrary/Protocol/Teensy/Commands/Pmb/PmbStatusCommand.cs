/*
 * Requests status from the "pmb" board. The constructor passes "pmb" to the StatusCommand base.
 * The command name is "status", and replies are parsed into a PmbStatusResponse.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.Pmb;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.Pmb
{
    class PmbStatusCommand : StatusCommand
    {
        private const string className = "PmbStatusCommand";

        public PmbStatusCommand() : base("pmb")
        {
            string currentMethod = "::PmbStatusCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND, className + currentMethod);
        }

        protected override string CommandName
        {
            get { return "status"; }
        }

        protected override IDeviceMessage ParseResponse(string responseMessage)
        {
            string currentMethod = "::getCommandString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND, className + currentMethod);

            // The full raw reply is passed to PmbStatusResponse, which does the field extraction.
            return new PmbStatusResponse(responseMessage);
        }
    }
}
