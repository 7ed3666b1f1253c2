/// <summary>
/// Command addresses Device 0 (pan-axis) only, Either a ‘1’ or a ‘0’ Character.
/// This command is used when installing the pan-and-tilt unit; it is typically used only once, when the laser system is commissioned.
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
    /// Sent with command byte 80 and a single data byte holding the inversion flag; command 51
    /// reads the flag back.
    /// </summary>
    [ComVisible(false)]
    public class SetPanAndTiltAxisInversionCommand : MoxaCommand
    {

        #region Constants

        private const string className = "SetPanAndTiltAxisInversionCommand";

        public const byte COMMAND = 80;
        /// <summary>
        /// One data byte is enough for the 0/1 flag.
        /// </summary>
        public const int COMMAND_DATA_LENGTH = 1;
        #endregion

        #region Constructors

        #region Properties

        /// <summary>
        /// Returns true only when the byte is exactly 1. A 0 or any other value reads as false.
        /// </summary>
        public bool InvertedStatus
        {
            get
            {
                // Compares with the number 1, not the character '1'; the constructor writes the
                // numbers 1 and 0.
                if(Data[indexOfData] == 1)
                {
                    return(true);
                }
                else
                {
                    return(false);
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the request. The single data byte is always either 0 or 1.
        /// </summary>
        public SetPanAndTiltAxisInversionCommand(bool inverted)
            : base(COMMAND, COMMAND_DATA_LENGTH)
        {
            string methodName = "::SetPanAndTiltAxisInversionCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 

            // true for a '1'; false for a '0'
            if(inverted)
            {
                Data[indexOfData] = 1;
            }
            else
            {
                Data[indexOfData] = 0;
            }

            // The message string is rebuilt after the flag byte is written, so it includes the
            // flag.
            CreateMessageString();
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 80; the
        /// flag byte is not range-checked.
        /// </summary>
        public SetPanAndTiltAxisInversionCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::SetPanAndTiltAxisInversionCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);  

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }

        #endregion

        #endregion
    }
}
