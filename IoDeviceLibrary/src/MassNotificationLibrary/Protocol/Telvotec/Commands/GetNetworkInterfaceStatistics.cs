/*
 * Builds and parses the statistics request for one network interface, command code 0x58, whose
 * single payload byte at Data[4] is NicIndex. The first constructor stores the index and then
 * calls UpdateChecksum and CreateMessageString. The second wraps received bytes and throws
 * FormatException unless Data[1] is 0x58.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetNetworkInterfaceStatistics : MassNotificationCommand
    {
        private const string className = "GetNetworkInterfaceStatistics";

        public const byte COMMAND = 0x58;   // 'X'

        /// <summary>
        /// Public setter writes Data[4] only; it does not call UpdateChecksum or
        /// CreateMessageString.
        /// </summary>
        public byte NicIndex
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

        /// <summary>
        /// Overrides the inherited access level with a constant 0 for this command.
        /// </summary>
        public override int RequiredAccessLevel { get { return 0; } }

        public GetNetworkInterfaceStatistics(int nicIndex)
            : base(COMMAND, 1)
        {
            string methodName = "::GetNetworkInterfaceStatistics";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            // Only the low 8 bits of nicIndex are kept in the payload byte.
            NicIndex = (byte)nicIndex;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public GetNetworkInterfaceStatistics(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetNetworkInterfaceStatistics";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
