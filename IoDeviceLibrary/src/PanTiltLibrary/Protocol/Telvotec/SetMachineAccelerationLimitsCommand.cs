/// <summary>
/// Sets the maximum acceleration (in ADCP angle units / second) for both Pan and Tilt axes. Higher numbers mean a faster acceleration. 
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
    /// Command code 69 writes acceleration limits for pan and tilt. Encoding of the limit values
    /// into the message is done by the base MaximumPhysicsCommandType.
    /// </summary>
    [ComVisible(false)]
    public class SetMachineAccelerationLimitsCommand : MaximumPhysicsCommandType
    {

        #region Constants

        /// <summary>
        /// Prefix for both trace levels and for exception text.
        /// </summary>
        private const string className = "SetMachineAccelerationLimitsCommand";

        public const byte COMMAND = 69;
        #endregion

        #region Constructors

        /// <summary>
        /// The base encodes the limits first. The constructor then logs them at Information level
        /// on the Framework trace so changed limits show up in ordinary traces.
        /// </summary>
        public SetMachineAccelerationLimitsCommand(PhysicsLimitType accelerations)
            : base(COMMAND, accelerations)
        {
            string methodName = "::SetMachineAccelerationLimitsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);
            // The limits are logged through their ToString output.
            Debugging.TRACE_EVENT(TraceEventType.Information,Debugging.Trace.Framework,className + methodName + ": " + accelerations.ToString());
        }

        /// <summary>
        /// Receiving form: the base decodes the limit values from the message before the command
        /// byte is checked.
        /// </summary>
        public SetMachineAccelerationLimitsCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SetMachineAccelerationLimitsCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);  

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // Any command code other than 69 throws.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
