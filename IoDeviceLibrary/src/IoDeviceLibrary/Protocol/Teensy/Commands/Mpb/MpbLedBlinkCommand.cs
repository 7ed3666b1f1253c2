/*
 * Builds a one-shot LED blink command. The constructor stores the target LED and the duration.
 * CommandParams emits the LED token, the fixed word "oneshot" and the duration, in that order,
 * after the name "blink". For example, (LedTypeActivity, 200) gives the params "activity",
 * "oneshot", "200". The reply is wrapped in a NullResponse without being inspected.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using System.Collections.Generic;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.Mpb
{
    class MpbLedBlinkCommand : TeensyCommand
    {
        private const string className = "MpbLedBlinkCommand";

        /// <summary>
        /// Numbering starts at 1, so LedTypeActivity is 2 and the default value 0 names no member.
        /// </summary>
        public enum LedType
        {
            LedTypeFault = 1,
            LedTypeActivity
        };

        public LedType TargetLed { get; private set; }
        public int BlinkDuration { get; private set; }

        public MpbLedBlinkCommand(LedType targetLed, int blinkDuration)
        {
            TargetLed = targetLed;
            BlinkDuration = blinkDuration;
        }

        protected override string CommandName
        {
            get { return "blink"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                // Only LedTypeActivity maps to "activity"; any other value, including 0 or an
                // out-of-range cast, is sent as "fault".
                return new List<string>
                {
                    TargetLed == LedType.LedTypeActivity ? "activity" : "fault",
                    "oneshot",
                    BlinkDuration.ToString()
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
