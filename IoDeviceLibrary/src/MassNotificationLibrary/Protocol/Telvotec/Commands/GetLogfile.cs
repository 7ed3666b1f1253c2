/*
 * Builds and parses the log file request, command code 0x48, which sets no payload bytes. The
 * parameterless constructor creates the message from the code alone and calls CreateMessageString.
 * The other constructor takes received bytes and throws FormatException when Data[1] is not 0x48.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetLogfile : MassNotificationCommand
    {
        private const string className = "GetLogfile";

        public const byte COMMAND = 0x48;   // 'H'

        public GetLogfile()
            : base(COMMAND)
        {
            string methodName = "::GetLogfile";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            /* update command string with default command data */
            CreateMessageString();
        }

        /// <summary>
        /// The FormatException message is the class and constructor name joined, with no detail of
        /// the bad byte.
        /// </summary>
        public GetLogfile(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetLogfile";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
