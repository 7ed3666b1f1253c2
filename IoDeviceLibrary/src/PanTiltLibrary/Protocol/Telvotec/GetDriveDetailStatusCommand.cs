/// <summary>
/// This command directs the pointing system to send back the information that provides instantaneous detailed status of the overall POINT system.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 73 and no payload; this is the detailed counterpart of command 65.
    /// </summary>
    [ComVisible(false)]
    public class GetDriveDetailStatusCommand : MoxaCommand
    {

        #region Constants

        private const string className = "GetMachineStatusCommand";

        public const byte COMMAND = 73;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public GetDriveDetailStatusCommand()
            : base(COMMAND)
        {
            string methodName = "::GetMachineStatusCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 73; only
        /// the command byte is checked.
        /// </summary>
        public GetDriveDetailStatusCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetMachineStatusCommand(IDeviceMessage)";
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
