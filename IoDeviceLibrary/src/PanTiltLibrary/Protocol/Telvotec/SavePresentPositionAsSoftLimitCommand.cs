/// <summary>
/// This command orders the pointing system laser to save the present position (determined by the axis commanded within the message and the present pan-tilt angles) as the limit of travel for this axis in this direction, and implement this limit immediately.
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
    /// Sent with command byte 40; only the axis and direction are sent, and the device's present
    /// position becomes that limit.
    /// </summary>
    [ComVisible(false)]
    public class SavePresentPositionAsSoftLimitCommand : SoftLimitAxisAndDirectionCommand
    {

        #region Constants

        private const string className = "SavePresentPositionAsSoftLimitCommand";

        public const byte COMMAND = 40;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the request from an axis and direction value.
        /// </summary>
        public SavePresentPositionAsSoftLimitCommand(AxisDirectionType softLimitDirection)
            : base(COMMAND, softLimitDirection)
        {
            string methodName = "::SavePresentPositionAsSoftLimitCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 40, which
        /// separates it from the read (48) and entered-value (47) soft-limit commands.
        /// </summary>
        public SavePresentPositionAsSoftLimitCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SavePresentPositionAsSoftLimitCommand(IDeviceMessage)";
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
