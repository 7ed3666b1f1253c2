using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    /// <summary>
    /// Command 'V': requests detailed satellite terminal status. It has no payload, so the checksum
    /// is not updated.
    /// </summary>
    [ComVisible(false)]
    public class GetSatelliteTerminalDetailedStatus : MassNotificationCommand
    {
        private const string className = "GetSatelliteTerminalDetailedStatus";

        public const byte COMMAND = 0x56;   // 'V'

        public GetSatelliteTerminalDetailedStatus()
            : base(COMMAND)
        {
            string methodName = "::GetSatelliteTerminalDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            /* update command string with default command data */
            CreateMessageString();
        }

        /// <summary>
        /// Wraps a received message and rejects it if Data[1] is not 'V'.
        /// </summary>
        public GetSatelliteTerminalDetailedStatus(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetSatelliteTerminalDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
