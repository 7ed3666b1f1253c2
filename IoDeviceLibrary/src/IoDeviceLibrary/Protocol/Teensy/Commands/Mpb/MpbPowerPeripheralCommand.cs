/*
 * Turns power to one named peripheral on or off. Enable picks the command name "enable" or
 * "disable", and CommandParams maps the peripheral enum to a single lowercase token. For example,
 * (POWER_FAN, true) sends "enable" with "fan". Peripheral has a public setter, so the token
 * reflects whatever value it holds when CommandParams is read, not only the constructor's value. A
 * value without a case throws ArgumentOutOfRangeException at that point. The reply is wrapped in a
 * NullResponse.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.Mpb
{
    class MpbPowerPeripheralCommand : TeensyCommand
    {
        private const string className = "MpbPowerPeripheralCommand";

        public bool Enable { get; private set; }
        /// <summary>
        /// Unlike Enable, this property can be reassigned after construction, which changes the
        /// parameter that is emitted.
        /// </summary>
        public PeripheralParameterType Peripheral { get; set; }

        public MpbPowerPeripheralCommand(PeripheralParameterType peripheral, bool enable)
        {
            Peripheral = peripheral;
            Enable = enable;
        }

        protected override string CommandName
        {
            get { return Enable ? "enable" : "disable"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                // The wire tokens do not always match the enum names: POWER_EXTPWER is sent as
                // "extpwr".
                switch (Peripheral)
                {
                    case PeripheralParameterType.POWER_APB1:
                        return new List<string> { "apb1" };
                    case PeripheralParameterType.POWER_APB2:
                        return new List<string> { "apb2" };
                    case PeripheralParameterType.POWER_DAZZ:
                        return new List<string> { "dazz" };
                    case PeripheralParameterType.POWER_FAN:
                        return new List<string> { "fan" };
                    case PeripheralParameterType.POWER_MAXA:
                        return new List<string> { "maxa" };
                    case PeripheralParameterType.POWER_EXTPWER:
                        return new List<string> { "extpwr" };
                    case PeripheralParameterType.POWER_HEAT:
                        return new List<string> { "heat" };
                    case PeripheralParameterType.POWER_CAM:
                        return new List<string> { "cam" };
                    case PeripheralParameterType.POWER_FIND:
                        return new List<string> { "find" };
                    case PeripheralParameterType.POWER_K300:
                        return new List<string> { "k300" };
                }

                // Thrown lazily, when the parameter list is built, for any value without a case
                // above.
                throw new ArgumentOutOfRangeException("Unknown peripheral: " + Peripheral.ToString());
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
