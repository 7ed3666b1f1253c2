/*
 * Requests status from the "mpb" board. The constructor passes "mpb" to the StatusCommand base and
 * traces its creation. The command name is "status". Replies are handed to MpbStatusResponse for
 * parsing instead of being discarded.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.Mpb;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.mpb
{
    internal class MpbStatusCommand : StatusCommand
    {
        private const string className = "MpbStatusCommand";

        public MpbStatusCommand()
            : base("mpb")
        {
            string currentMethod = "::MpbStatusCommand";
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

            // The whole raw reply string is handed to MpbStatusResponse, which does the actual
            // parsing.
            return new MpbStatusResponse(responseMessage);
        }
    }
}
