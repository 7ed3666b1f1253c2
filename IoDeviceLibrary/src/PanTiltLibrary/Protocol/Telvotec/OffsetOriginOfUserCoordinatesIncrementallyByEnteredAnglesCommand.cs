/// <summary>
/// This command requests the X-Y origin of “User Coordinates” to be moved by the pan and tilt angle pair entered. 
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Angle-carrying command (code 42). Its pan/tilt pair is applied as an increment to the
    /// user-coordinate origin, not as an absolute position.
    /// </summary>
    [ComVisible(false)]
    public class OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand : AngleCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace output and exception text in both constructors.
        /// </summary>
        private const string className = "OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand";

        /// <summary>
        /// Command code written by the base constructor and matched against received messages.
        /// </summary>
        public const byte COMMAND = 42;

        #endregion

        #region Constructors

        /// <summary>
        /// The base AngleCommand encodes the pan and tilt angles into Data. This constructor only
        /// adds a trace line.
        /// </summary>
        public OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand(CoordinatesFloatType panAndTiltAngles)
            : base(COMMAND, panAndTiltAngles)
        {
            string methodName = "::OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Rebuilds the command from a received message. Data has been decoded by the base before
        /// the command byte is checked here.
        /// </summary>
        public OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::OffsetOriginOfUserCoordinatesIncrementallyByEnteredAnglesCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);  

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // Any command code other than 42 stops construction, so a caller never gets an
                // object built from the wrong message type.
                throw new FormatException(className + methodName);
            }
        }
        #endregion

        #region Constants

        private const int PAN_ANGLE_MINIMUM = -21400;
        private const int PAN_ANGLE_MAXIMUM = 21400;

        #endregion
    }
}
