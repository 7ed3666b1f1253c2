/// <summary>
/// This command will have the pointing system respond with the pan and tilt angles stored in the angle setpoint number specified.  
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
    /// Sent with command byte 49; the setpoint number chooses which stored angle pair is returned.
    /// </summary>
    [ComVisible(false)]
    public class ReadSetpointCoordinatesCommand : SetpointCommand
    {

        #region Constants

        private const string className = "ReadSetpointCoordinatesCommand";

        public const byte COMMAND = 49;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the read request from a setpoint value.
        /// </summary>
        public ReadSetpointCoordinatesCommand(SetpointType setpoint)
            : base(COMMAND, setpoint)
        {
            string methodName = "::ReadSetpointCoordinatesCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 49, since
        /// the setpoint layout is shared with commands 34 and 38.
        /// </summary>
        public ReadSetpointCoordinatesCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadSetpointCoordinatesCommand(IDeviceMessage)";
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
