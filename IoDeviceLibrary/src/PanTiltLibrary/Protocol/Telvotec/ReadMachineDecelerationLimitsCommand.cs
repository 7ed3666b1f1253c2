///<summary>
/// This command returns, in ADCP angle units, the maximum stopping angles allowed for the Pan and Tilt  axes. 
///</summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 74 and no payload; this is the read counterpart of command 75.
    /// </summary>
    [ComVisible(false)]
    public class ReadMachineDecelerationLimitsCommand : MoxaCommand
    {

        #region Constants

        private const string className = "ReadMachineDecelerationLimitsCommand";

        public const byte COMMAND = 74;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public ReadMachineDecelerationLimitsCommand()
            : base(COMMAND)
        {
            string methodName = "::ReadMachineDecelerationLimitsCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 74; there
        /// is no payload to check.
        /// </summary>
        public ReadMachineDecelerationLimitsCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadMachineDecelerationLimitsCommand(IDeviceMessage)";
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
