/// <summary>
/// This command reads the limit of travel stored for the axis and direction commanded within the message.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Query with command code 48 that reads one stored travel limit. The base
    /// SoftLimitAxisAndDirectionCommand holds the axis-and-direction value that selects which
    /// limit.
    /// </summary>
    [ComVisible(false)]
    public class ReadSoftLimitCommand : SoftLimitAxisAndDirectionCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace and exception messages.
        /// </summary>
        private const string className = "ReadSoftLimitCommand";

        public const byte COMMAND = 48;

        #endregion

        #region Constructors

        /// <summary>
        /// Sending form: the command code and the axis/direction selector go to the base, which
        /// places the selector into the message.
        /// </summary>
        public ReadSoftLimitCommand(AxisDirectionType softLimitAxisAndDirection)
            : base(COMMAND, softLimitAxisAndDirection)
        {
            string methodName = "::ReadSoftLimitCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Receiving form: the base decodes Data, including the axis/direction, before the command
        /// byte is checked against 48.
        /// </summary>
        public ReadSoftLimitCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadSoftLimitCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // A different command code throws FormatException naming this class and
                // constructor.
                throw new FormatException(className + methodName);
            }
        }

        #endregion
    }
}
