/*
 * Builds and parses the global network statistics request, command code 0x57, which has no fields
 * of its own. The parameterless constructor passes the code to the base and calls
 * CreateMessageString. The constructor taking an IDeviceMessage copies its data into the base and
 * throws FormatException unless Data[1] is 0x57.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetNetworkGlobalStatistics : MassNotificationCommand
    {
        private const string className = "GetNetworkGlobalStatistics";

        public const byte COMMAND = 0x57;   // 'W'

        /// <summary>
        /// Nothing is written into Data here, so UpdateChecksum is not called before
        /// CreateMessageString.
        /// </summary>
        public GetNetworkGlobalStatistics()
            : base(COMMAND)
        {
            string methodName = "::GetNetworkGlobalStatistics";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            /* update command string with default command data */
            CreateMessageString();
        }

        public GetNetworkGlobalStatistics(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetNetworkGlobalStatistics";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
