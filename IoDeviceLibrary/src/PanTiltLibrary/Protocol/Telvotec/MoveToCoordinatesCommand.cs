/// <summary>
/// This command requests the system to move the laser pan and tilt axes to the commanded angle pairұ Pan and Tilt Angles (ADCP List #3) radians. This querry includes motion to the angles entered. 
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 33 and a pan/tilt angle pair; the angle payload is built and laid out
    /// by AngleCommand.
    /// </summary>
    [ComVisible(false)]
    public class MoveToCoordinatesCommand : AngleCommand
    {

        #region Constants

        private const string className = "MoveToCoordinatesCommand";

        public const byte COMMAND = 33;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds an outgoing move request from the given angles; the message is assembled by the
        /// base constructor.
        /// </summary>
        public MoveToCoordinatesCommand(CoordinatesFloatType coordinates)
            : base(COMMAND, coordinates)
        {
            string methodName = "::MoveToCoordinatesCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);
        }

        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 33, so a
        /// message of another type is never read as this one.
        /// </summary>
        public MoveToCoordinatesCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::MoveToCoordinatesCommand(IDeviceMessage)";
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
