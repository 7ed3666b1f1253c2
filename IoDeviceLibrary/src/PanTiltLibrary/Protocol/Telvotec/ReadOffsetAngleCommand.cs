/// <summary>
/// This command reads the offset-center Pan and Tilt Angles (ADCP List #3).
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Query with command code 50 that reads the offset-center pan and tilt angles. The request
    /// itself carries no angles.
    /// </summary>
    [ComVisible(false)]
    public class ReadOffsetAngleCommand : MoxaCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace and exception messages.
        /// </summary>
        private const string className = "ReadOffsetAngleCommand";

        public const byte COMMAND = 50;
        #endregion

        #region Constructors

        /// <summary>
        /// Sending form: only the command code is handed to the base.
        /// </summary>
        public ReadOffsetAngleCommand()
            : base(COMMAND)
        {
            string methodName = "::ReadOffsetAngleCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }

        /// <summary>
        /// Receiving form: the base fills Data from the message, and the command byte is then
        /// compared with 50.
        /// </summary>
        public ReadOffsetAngleCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadOffsetAngleCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // Any other command code throws, so the object is never built from a mismatched
                // message.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
