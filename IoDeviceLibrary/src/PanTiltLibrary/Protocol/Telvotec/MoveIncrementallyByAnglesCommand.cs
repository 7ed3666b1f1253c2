/// <summary>
/// This command requests the pointing system laser’s pan and tilt axes to move by the number of angles entered. MoveIncrementallyByAnglesCommand is in "User Coordinates"
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 35; the angles are a relative step from the present position, not a
    /// target position.
    /// </summary>
    [ComVisible(false)]
    public class MoveIncrementallyByAnglesCommand : AngleCommand
    {

        #region Constants

        private const string className = "MoveIncrementallyByAnglesCommand";

        public const byte COMMAND = 35;

        #endregion

        #region Constructors

        /// <summary>
        /// Angles passed here are offsets added to where the axes are now.
        /// </summary>
        public MoveIncrementallyByAnglesCommand(CoordinatesFloatType angles)
            : base(COMMAND, angles)
        {
            string methodName = "::MoveIncrementallyByAnglesCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);
        }
        
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 35,
        /// keeping it apart from command 33, which shares the same angle layout.
        /// </summary>
        public MoveIncrementallyByAnglesCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::MoveIncrementallyByAnglesCommand(IDeviceMessage)";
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
