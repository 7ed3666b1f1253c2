/*
 * Builds and parses the power module detailed status request, command code 0x54, which sets no
 * payload bytes of its own. The parameterless constructor passes only the code to the base and
 * calls CreateMessageString. The second constructor wraps received bytes and throws
 * FormatException when Data[1] is not 0x54.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetPowerModuleDetailedStatus : MassNotificationCommand
    {
        private const string className = "GetPowerModuleDetailedStatus";

        public const byte COMMAND = 0x54;   // 'T'

        /// <summary>
        /// With no payload field to fill, this constructor calls CreateMessageString without
        /// UpdateChecksum.
        /// </summary>
        public GetPowerModuleDetailedStatus()
        : base(COMMAND)
        {
            string methodName = "::GetPowerModuleDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            /* update command string with default command data */
            CreateMessageString();
        }

        public GetPowerModuleDetailedStatus(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetPowerModuleDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
