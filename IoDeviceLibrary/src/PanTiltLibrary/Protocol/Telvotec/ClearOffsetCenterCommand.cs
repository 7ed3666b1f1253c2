/// <summary>
/// This command clears the offset-center previously defined. 
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Request sent with command code 81 to clear a stored offset-center. It carries no data after
    /// the command code.
    /// </summary>
    [ComVisible(false)]
    public class ClearOffsetCenterCommand : MoxaCommand
    {

        #region Constants

        /// <summary>
        /// Prefix used for trace output and for the FormatException message text.
        /// </summary>
        private const string className = "ClearOffsetCenterCommand";

        public const byte COMMAND = 81;
        #endregion

        #region Constructors

        /// <summary>
        /// Used when sending: the base constructor receives only the command code.
        /// </summary>
        public ClearOffsetCenterCommand()
            : base(COMMAND)
        {
            string methodName = "::ClearOffsetCenterCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Used when receiving: the base constructor fills Data from the message first, so the
        /// command byte can be checked afterwards.
        /// </summary>
        public ClearOffsetCenterCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ClearOffsetCenterCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);   

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // Any other command code is rejected, with the class and constructor name as the
                // message text.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
