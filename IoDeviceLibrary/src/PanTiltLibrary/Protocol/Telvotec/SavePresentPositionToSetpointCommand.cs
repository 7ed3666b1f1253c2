/// <summary>
/// This command orders the pointing system laser to save the present system position (position data contained in the message after the command byte) to the angle setpoint specified. 
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 38; only the setpoint number is sent, and the device stores whatever
    /// position it holds at that moment.
    /// </summary>
    [ComVisible(false)]
    public class SavePresentPositionToSetpointCommand : SetpointCommand
    {

        #region Constants

        private const string className = "SavePresentPositionToSetpointCommand";

        public const byte COMMAND = 38;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the request from a setpoint value.
        /// </summary>
        public SavePresentPositionToSetpointCommand(SetpointType setpoint)
            : base(COMMAND, setpoint)
        {
            string methodName = "::SavePresentPositionToSetpointCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 

            // Rebuilds the message string after the base constructor has run, so the string
            // matches the final Data bytes.
            CreateMessageString();
        }
        
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 38, which
        /// is needed because several commands share the setpoint layout.
        /// </summary>
        public SavePresentPositionToSetpointCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SavePresentPositionToSetpointCommand(IDeviceMessage)";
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
