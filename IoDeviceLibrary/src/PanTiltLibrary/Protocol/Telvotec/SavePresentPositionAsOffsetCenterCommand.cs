/// <summary>
/// This command is intended to define an offset-center based on the present pan-and-tilt angular position. 
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Command code 41 asks the device to take its present pan/tilt position as the offset-center.
    /// No angles are sent; the device uses its own current position.
    /// </summary>
    [ComVisible(false)]
    public class SavePresentPositionAsOffsetCenterCommand : MoxaCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace and exception messages.
        /// </summary>
        private const string className = "SavePresentPositionAsOffsetCenterCommand";

        public const byte COMMAND = 41;
        #endregion

        #region Constructors

        /// <summary>
        /// Sending form: only the command code goes to the base, so no position data is included.
        /// </summary>
        public SavePresentPositionAsOffsetCenterCommand()
            : base(COMMAND)
        {
            string methodName = "::SavePresentPositionAsOffsetCenterCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Receiving form: the base parses the message into Data, and then the command byte is
        /// checked against 41.
        /// </summary>
        public SavePresentPositionAsOffsetCenterCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SavePresentPositionAsOffsetCenterCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);   

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // A mismatched command code throws FormatException naming this class and
                // constructor.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
