/// <summary>
/// This command requests the pointing system laser’s pan and tilt axes to drive to their Factory-calibrated Machine Center Position. This system position is determined at the Factory. 
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 37 and no payload; the target is the factory center, not the
    /// installed home position of command 36.
    /// </summary>
    [ComVisible(false)]
    public class MoveToMachineCenterCommand : MoxaCommand
    {

        #region Constants

        private const string className = "MoveToMachineCenterCommand";

        public const byte COMMAND = 37;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public MoveToMachineCenterCommand()
            : base(COMMAND)
        {
            string methodName = "::MoveToMachineCenterCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);            
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 37;
        /// nothing else in the message is checked.
        /// </summary>
        public MoveToMachineCenterCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::MoveToMachineCenterCommand(IDeviceMessage)";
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
