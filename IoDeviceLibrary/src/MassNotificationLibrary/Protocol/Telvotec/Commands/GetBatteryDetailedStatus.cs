/*
 * Builds and parses the battery detailed status request, command code 0x53, which writes no
 * payload bytes of its own. The parameterless constructor passes only the code to the base and
 * calls CreateMessageString. The second constructor wraps received bytes and throws
 * FormatException when Data[1] is not 0x53.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetBatteryDetailedStatus : MassNotificationCommand
    {
        private const string className = "GetBatteryDetailedStatus";

        public const byte COMMAND = 0x53;   // 'S'

        /// <summary>
        /// No payload field is written here, so this constructor does not call UpdateChecksum
        /// before CreateMessageString.
        /// </summary>
        public GetBatteryDetailedStatus()
            : base(COMMAND)
        {
            string methodName = "::GetBatteryDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            /* update command string with default command data */
            CreateMessageString();
        }

        public GetBatteryDetailedStatus(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetBatteryDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
