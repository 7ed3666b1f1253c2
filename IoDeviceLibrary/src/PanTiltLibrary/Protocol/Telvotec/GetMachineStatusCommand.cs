/// <summary>
/// This command directs the pointing system to send back the overall pointing system status, drive status, communications status, and control lock status.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 65 and no payload; the more detailed drive status uses command 73.
    /// </summary>
    [ComVisible(false)]
    public class GetMachineStatusCommand : MoxaCommand
    {

        #region Constants

        private const string className = "GetMachineStatusCommand";

        public const byte COMMAND = 65;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public GetMachineStatusCommand()
            : base(COMMAND)
        {
            string methodName = "::GetMachineStatusCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 65; only
        /// the command byte is checked.
        /// </summary>
        public GetMachineStatusCommand(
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
