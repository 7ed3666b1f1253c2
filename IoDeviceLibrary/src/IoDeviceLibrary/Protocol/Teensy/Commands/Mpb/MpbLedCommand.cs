/*
 * Switches one board LED on or off. The command name itself carries the action ("enable" or
 * "disable"), and the single parameter names the LED. For example, (LedTypeActivity, false) sends
 * "disable" with "activity". The reply is wrapped in a NullResponse without being inspected.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using System.Collections.Generic;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.Mpb
{
    class MpbLedCommand : TeensyCommand
    {
        private const string className = "MpbLedCommand";

        public enum LedType
        {
            LedTypeFault = 1,
            LedTypeActivity
        };

        public LedType TargetLed { get; private set; }
        public bool Enable { get; private set; }

        public MpbLedCommand(LedType targetLed, bool enable)
        {
            TargetLed = targetLed;
            Enable = enable;
        }

        protected override string CommandName
        {
            // The action lives in the command name rather than in a parameter, so toggling Enable
            // changes which command is sent.
            get { return Enable ? "enable" : "disable"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                // Any TargetLed other than LedTypeActivity, including values outside the enum, is
                // sent as "fault".
                return new List<string>
                {
                    TargetLed == LedType.LedTypeActivity ? "activity" : "fault"
                };
            }
        }

        protected override IDeviceMessage ParseResponse(string responseMessage)
        {
            string currentMethod = "::ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND, className + currentMethod);

            return new NullResponse(responseMessage);
        }
    }
}
