/*
 * Sends the bare "ignorevin" command. It adds no parameters of its own and overrides no
 * CommandParams, so the base supplies them. The reply is wrapped in a NullResponse without being
 * parsed.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;


namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    class IgnoreVinCommand : TeensyCommand
    {
        private const string className = "IgnoreVinCommand";

        public IgnoreVinCommand()
        {
            string currentMethod = "::IgnoreVinCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND, className + currentMethod);
        }

        protected override string CommandName
        {
            get { return "ignorevin"; }
        }

        protected override IDeviceMessage ParseResponse(string responseMessage)
        {
            return new NullResponse(responseMessage);
        }
    }
}
