///<summary>
/// This command sets the maximum deceleration (in ADCP angle units / second) for both Pan and Tilt axes. Higher numbers mean a faster deceleration. 
///</summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 75. It uses the same pan/tilt layout as commands 68 and 69, so only
    /// the command byte tells them apart.
    /// </summary>
    [ComVisible(false)]
    public class SetMachineDecelerationLimitsCommand : MaximumPhysicsCommandType
    {

        #region Constants

        private const string className = "SetMachineDecelerationLimitsCommand";

        public const byte COMMAND = 75;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the request from the deceleration limits. The values are logged at Information
        /// level so that limit changes can be traced.
        /// </summary>
        public SetMachineDecelerationLimitsCommand(PhysicsLimitType decelerations)
            : base(COMMAND, decelerations)
        {
            string methodName = "::SetMachineDecelerationLimitsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);
            Debugging.TRACE_EVENT(TraceEventType.Information,Debugging.Trace.Framework,className + methodName + ": " + decelerations.ToString());
        }

        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 75; that
        /// check is what keeps it from being read as a speed or acceleration command.
        /// </summary>
        public SetMachineDecelerationLimitsCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SetMachineDecelerationLimitsCommand(IDeviceMessage)";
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
