/*
 * Sets the Teensy's real-time clock from the DateTime given at construction. The JSON command is
 * named "rtc" with params ["set", date, time], and the reply is wrapped as a NullResponse.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using System;
    using System.Collections.Generic;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Diagnostics;

    internal class RtcSetCommand : TeensyCommand
    {
        private const string className = nameof(RtcSetCommand);

        public DateTime NewRtcValue { get; private set; }

        public RtcSetCommand(DateTime newRtcValue) : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            NewRtcValue = newRtcValue;
        }


        protected override string CommandName
        {
            get { return "rtc"; }
        }


        protected override List<string> CommandParams
        {
            get
            {
                List<string> commandParams = new List<string>();
                commandParams.Add("set");
                // Date and time go as separate params. HH is a 24-hour hour, so 2:05:09 PM becomes
                // "14:05:09". Neither format applies a time-zone conversion, so the value's Kind
                // has no effect.
                commandParams.Add(NewRtcValue.ToString("yyyy-MM-dd"));
                commandParams.Add(NewRtcValue.ToString("HH:mm:ss"));
                return commandParams;
            }
        }


        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            return new NullResponse(responseMessage);

        }
    }
}
