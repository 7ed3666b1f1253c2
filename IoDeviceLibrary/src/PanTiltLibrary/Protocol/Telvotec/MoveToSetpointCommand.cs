/// <summary>
/// This command requests the system to move the laser pan and tilt axes to the pan and tilt angles previously stored in the angle setpoint specified. 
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
    /// Sent with command byte 34; SetpointCommand carries the number of the stored setpoint to move
    /// to.
    /// </summary>
    [ComVisible(false)]
    public class MoveToSetpointCommand : SetpointCommand
    {

        #region Constants

        private const string className = "MoveToSetpointCommand";

        public const byte COMMAND = 34;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the request from a setpoint value; the base constructor writes the setpoint and
        /// the command byte.
        /// </summary>
        public MoveToSetpointCommand(SetpointType setpoint)
            : base(COMMAND, setpoint)
        {
            string methodName = "::MoveToSetpointCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);            
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException when the command byte is not 34,
        /// which stops other setpoint commands from being taken as this one.
        /// </summary>
        public MoveToSetpointCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::MoveToSetpointCommand(IDeviceMessage)";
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
