/*
 * Builds and recognises the Reset command frame, code 0x26, with no payload fields. A new frame is
 * made from the code alone. A received message is wrapped only when its byte 1 is 0x26.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Reset : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "Reset";

        public const byte COMMAND = 0x26;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:
        #endregion
        #region ::CTORS:

        public Reset() : base(COMMAND)
        {
            string methodName = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            CreateMessageString();
        }

        public Reset(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // Byte 1 is the command code slot. A mismatch throws FormatException before any other
            // use of the data.
            if (Data[1] != COMMAND) throw new FormatException(className + methodName);
        }

        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
