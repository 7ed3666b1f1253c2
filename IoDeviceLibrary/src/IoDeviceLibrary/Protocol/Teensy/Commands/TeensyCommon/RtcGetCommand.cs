/*
 * Sends the JSON command named "rtc" with params ["get"] and parses the reply into an
 * RtcGetResponse. RtcSetCommand uses the same "rtc" name with "set" params, so the first param is
 * what tells the two apart.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using System.Collections.Generic;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Diagnostics;

    internal class RtcGetCommand : TeensyCommand
    {
        private const string className = nameof(RtcGetCommand);

        public RtcGetCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }

        protected override List<string> CommandParams
        {
            get
            {
                return new List<string> { "get" };
            }
        }

        protected override string CommandName
        {
            get { return "rtc"; }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            return new RtcGetResponse(responseMessage);
        }
    }
}
