/// <summary>
/// This command directs the pointing machine to send back the Present Pan and Tilt Angles, the Present Pan and Tilt Speeds, the Pan and Tilt In-Motion status, and the Pan and Tilt In-Position status.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 64 and no payload; position, speed and motion flags all come back in
    /// the reply.
    /// </summary>
    [ComVisible(false)]
    public class GetPositionAndMoveStatusCommand : MoxaCommand
    {

        #region Constants

        private const string className = "GetPositionAndMoveStatusCommand";

        public const byte COMMAND = 64;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public GetPositionAndMoveStatusCommand()
            : base(COMMAND)
        {
            string methodName = "::GetPositionAndMoveStatusCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 64; there
        /// is no payload to check.
        /// </summary>
        public GetPositionAndMoveStatusCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetPositionAndMoveStatusCommand(IDeviceMessage)";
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
