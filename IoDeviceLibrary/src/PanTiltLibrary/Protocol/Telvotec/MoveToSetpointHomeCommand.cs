/// <summary>
/// This command requests the pointing system laser’s pan and tilt axes to drive to their Set Point Home Position. This system position is determined at Installation via this command.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 36 and no data of its own; only the command byte identifies it.
    /// </summary>
    [ComVisible(false)]
    public class MoveToSetpointHomeCommand : MoxaCommand
    {

        #region Constants

        private const string className = "MoveToSetpointHomeCommand";

        public const byte COMMAND = 36;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public MoveToSetpointHomeCommand()
            : base(COMMAND)
        {
            string methodName = "::MoveToSetpointHomeCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);            
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 36; since
        /// the message has no payload, this check is the only validation.
        /// </summary>
        public MoveToSetpointHomeCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::MoveToSetpointHomeCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);
            
            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
