/*
 * Builds and recognises the command with code 0x24, which carries one payload byte for a network
 * interface index. The building constructor stores that index at byte 4, then calls UpdateChecksum
 * and CreateMessageString. The wrapping constructor keeps a received message unchanged once its
 * byte 1 matches 0x24.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetNetworkConfiguration : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "GetNetworkConfiguration";

        public const byte COMMAND = 0x24;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:

        private const int indexOfNicIndex = 4;

        /// <summary>
        /// Maps straight onto byte 4 of Data. A later change through the setter is not followed by
        /// UpdateChecksum.
        /// </summary>
        public byte NicIndex
        {
            get { return Data[indexOfNicIndex]; }
            set { Data[indexOfNicIndex] = value; }
        }

        #endregion
        #region ::CTORS:

        public GetNetworkConfiguration(int nicIndex = 0) : base(COMMAND, 1)
        {
            string methodName = "::GetNetworkConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // The cast keeps only the low eight bits, so 300 is stored as 44. It is written ahead
            // of UpdateChecksum so that call sees the final byte.
            NicIndex = (byte)nicIndex;
            UpdateChecksum();
            CreateMessageString();
        }

        public GetNetworkConfiguration(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetNetworkConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            if (Data[1] != COMMAND) throw new FormatException(className + methodName);
        }

        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
