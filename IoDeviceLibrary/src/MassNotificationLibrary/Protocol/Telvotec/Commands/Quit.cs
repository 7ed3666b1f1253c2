/*
 * Builds and recognises the Quit command frame, code 0x27, which has no payload. One constructor
 * builds it from the code. The other accepts a received message only if byte 1 equals 0x27.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Quit : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "Quit";

        public const byte COMMAND = 0x27;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:
        #endregion
        #region ::CTORS:

        public Quit() : base(COMMAND)
        {
            string methodName = "::Quit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            CreateMessageString();
        }

        public Quit(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::Quit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // Rejects a message whose byte 1 is not 0x27 with a FormatException carrying the class
            // and constructor name, so no Quit object exists for it.
            if (Data[1] != COMMAND) throw new FormatException(className + methodName);
        }

        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
