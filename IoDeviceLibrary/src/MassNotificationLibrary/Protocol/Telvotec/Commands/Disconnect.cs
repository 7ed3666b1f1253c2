/*
 * Builds and recognises the Disconnect command frame, which carries no payload. One constructor
 * builds a new frame from the command code alone. The other wraps a received message and accepts
 * it only when byte 1 holds 0x21.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Disconnect : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "Disconnect";

        public const byte COMMAND = 0x21;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:
        #endregion
        #region ::CTORS:

        public Disconnect() : base(COMMAND)
        {
            string methodName = "::Disconnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);
            
            CreateMessageString();
        }

        public Disconnect(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::Disconnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);
            
            // Byte 1 holds the command code. Any other value means the message is a different
            // command, so construction fails with a FormatException naming this class.
            if (Data[1] != COMMAND) throw new FormatException(className + methodName);
        }

        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
