/*
 * Builds and parses the firmware update command, code 0x49, which writes no payload bytes of its
 * own. The parameterless constructor passes only the code to the base and calls
 * CreateMessageString. The constructor taking an IDeviceMessage wraps its bytes and throws
 * FormatException unless Data[1] is 0x49.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class UpdateFirmware : MassNotificationCommand
    {
        private const string className = "UpdateFirmware";

        public const byte COMMAND = 0x49;    /* 'I' */

        /// <summary>
        /// No payload field is filled, so UpdateChecksum is not called before CreateMessageString.
        /// </summary>
        public UpdateFirmware()
            : base(COMMAND)
        {
            string methodName = "::UpdateFirmware";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            /* update command string with default command data */
            CreateMessageString();
        }

        public UpdateFirmware(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::UpdateFirmware";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
