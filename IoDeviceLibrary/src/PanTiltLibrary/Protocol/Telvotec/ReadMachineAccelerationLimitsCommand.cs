/// <summary>
/// This command returns, in ADCP angle units, the maximum startup angles allowed for the Pan and Tilt  axes.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 72 and no payload; this is the read counterpart of command 69.
    /// </summary>
    [ComVisible(false)]
    public class ReadMachineAccelerationLimitsCommand : MoxaCommand
    {

        #region Constants

        private const string className = "ReadMachineAccelerationLimitsCommand";

        public const byte COMMAND = 72;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public ReadMachineAccelerationLimitsCommand()
            : base(COMMAND)
        {
            string methodName = "::ReadMachineAccelerationLimitsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 72; there
        /// is no payload to check.
        /// </summary>
        public ReadMachineAccelerationLimitsCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadMachineAccelerationLimitsCommand(IDeviceMessage)";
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
