/*
 * Drives one power-managed peripheral. The peripheral picks the command name and the requested
 * action supplies the single parameter. For example, (PMPT_FAN1, COMMANDTYPE_RESET) sends "fan1"
 * with "reset". An empty string goes to the base constructor. Both mappings throw
 * IndexOutOfRangeException, not ArgumentOutOfRangeException as in the other commands, so callers
 * that catch by type must catch that one. Even a COMMANDTYPE_GETSTATUS request gets only a
 * NullResponse, so its reply content is not parsed here.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IoDeviceLibrary.Protocol.Teensy.Commands.Pmb
{
    class PmbPeripheralCommand : TeensyCommand
    {
        private const string className = "PmbPeripheralCommand";

        public PowerManagementPeripheralType Peripheral { get; private set; }
        public PowerManagementCommandType Command { get; private set; }

        public PmbPeripheralCommand(PowerManagementPeripheralType peripheral, PowerManagementCommandType command)
            : base("")
        {
            Peripheral = peripheral;
            Command = command;
        }

        protected override string CommandName
        {
            get
            {
                // The command name is the peripheral token, so adding an enum member without a
                // case makes building the command throw.
                switch (Peripheral)
                {
                    case PowerManagementPeripheralType.PMPT_MOTOR:
                        return "motor";
                    case PowerManagementPeripheralType.PMPT_EXTPOWER:
                        return "extpower";
                    case PowerManagementPeripheralType.PMPT_SCHUB:
                        return "schub";
                    case PowerManagementPeripheralType.PMPT_FAN1:
                        return "fan1";
                    case PowerManagementPeripheralType.PMPT_FAN2:
                        return "fan2";
                }

                throw new IndexOutOfRangeException("Unknown peripheral " + Peripheral.ToString());
            }
        }

        protected override List<string> CommandParams
        {
            get
            {
                // The action is the sole parameter; unmatched values throw when the list is read,
                // not at construction.
                switch (Command)
                {
                    case PowerManagementCommandType.COMMANDTYPE_TURNON:
                        return new List<string> { "on" };
                    case PowerManagementCommandType.COMMANDTYPE_TURNOFF:
                        return new List<string> { "off" };
                    case PowerManagementCommandType.COMMANDTYPE_RESET:
                        return new List<string> { "reset" };
                    case PowerManagementCommandType.COMMANDTYPE_GETSTATUS:
                        return new List<string> { "status" };
                }

                throw new IndexOutOfRangeException("Unknown command type " + Command.ToString());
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
