/// <summary>
/// This returns the maximum speed that the pointing system will move as it approaches the commanded position. Higher numbers mean a faster speed.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 71 and no payload; this is the read counterpart of command 68.
    /// </summary>
    [ComVisible(false)]
    public class ReadMachineSpeedLimitsCommand : MoxaCommand
    {

        #region Constants

        private const string className = "ReadMachineSpeedLimitsCommand";

        public const byte COMMAND = 71;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public ReadMachineSpeedLimitsCommand()
            : base(COMMAND)
        {
            string methodName = "::ReadMachineSpeedLimitsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 71; there
        /// is no payload to check.
        /// </summary>
        public ReadMachineSpeedLimitsCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadMachineSpeedLimitsCommand(IDeviceMessage)";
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
