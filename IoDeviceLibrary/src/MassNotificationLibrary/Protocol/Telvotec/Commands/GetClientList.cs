/*
 * Builds and parses the client list request, command code 0x59, which carries no fields of its
 * own. One constructor builds an outgoing message from the code alone and calls
 * CreateMessageString. The other adopts received bytes and rejects them with FormatException when
 * Data[1] differs from 0x59.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetClientList : MassNotificationCommand
    {
        private const string className = "GetClientList";

        public const byte COMMAND = 0x59;   // 'Y'

        public GetClientList()
            : base(COMMAND)
        {
            string methodName = "::GetClientList";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            /* update command string with default command data */
            CreateMessageString();
        }

        /// <summary>
        /// The whole received buffer, from offset 0 for DataLength bytes, is handed to the base
        /// before the command byte is checked.
        /// </summary>
        public GetClientList(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetClientList";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
