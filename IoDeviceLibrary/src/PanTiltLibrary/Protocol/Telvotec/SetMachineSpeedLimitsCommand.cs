/// <summary>
/// Sets the maximum speed that the pointing system will move as it approaches the commanded position.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Command code 68 writes maximum approach-speed limits for pan and tilt. The base
    /// MaximumPhysicsCommandType places the values into the message.
    /// </summary>
    [ComVisible(false)]
    public class SetMachineSpeedLimitsCommand : MaximumPhysicsCommandType
    {

        #region Constants

        /// <summary>
        /// Prefix for trace output and exception text.
        /// </summary>
        private const string className = "SetMachineSpeedLimitsCommand";

        public const byte COMMAND = 68;
        #endregion

        #region Constructors

        /// <summary>
        /// The base encodes the speeds. The constructor then records them at Information level on
        /// the Framework trace, not only as a verbose entry.
        /// </summary>
        public SetMachineSpeedLimitsCommand(PhysicsLimitType speeds)
            : base(COMMAND, speeds)
        {
            string methodName = "::SetMachineSpeedLimitsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);
            // Uses the limit object's ToString for the logged values.
            Debugging.TRACE_EVENT(TraceEventType.Information,Debugging.Trace.Framework,className + methodName + ": " + speeds.ToString());
        }

        /// <summary>
        /// Receiving form: the base fills Data from the message, and then the command byte is
        /// compared with 68.
        /// </summary>
        public SetMachineSpeedLimitsCommand(IDeviceMessage message) : base(message)
        {
            string methodName = "::SetMachineSpeedLimitsCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);  

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // A different command code aborts construction.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
