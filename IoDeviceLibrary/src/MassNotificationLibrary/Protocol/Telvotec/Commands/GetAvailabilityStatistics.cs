/*
 * Builds and parses the availability statistics request, command code 0x5A, whose one payload byte
 * at Data[4] is exposed as ClientIndex. The first constructor stores the index and then calls
 * UpdateChecksum and CreateMessageString. The second wraps received bytes and throws
 * FormatException unless Data[1] is 0x5A.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetAvailabilityStatistics : MassNotificationCommand
    {
        private const string className = "GetAvailabilityStatistics";

        public const byte COMMAND = 0x5A;   // 'Z'

        /// <summary>
        /// The setter is public but writes Data[4] only. It does not call UpdateChecksum or
        /// CreateMessageString, which the constructor runs after setting this value.
        /// </summary>
        public byte ClientIndex
        {
            get
            {
                return Data[4];
            }
            set
            {
                Data[4] = value;
            }
        }

        public GetAvailabilityStatistics(int nicIndex)
            : base(COMMAND, 1)
        {
            string methodName = "::GetAvailabilityStatistics";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            // The nicIndex argument becomes the client index byte, keeping only its low 8 bits.
            ClientIndex = (byte)nicIndex;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public GetAvailabilityStatistics(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetAvailabilityStatistics";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
