/// <summary>
/// Read the present inverted status
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Query with command code 51 that asks for the present inversion status. It carries no data.
    /// </summary>
    [ComVisible(false)]
    public class ReadInvertedStatusCommand : MoxaCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace and exception messages.
        /// </summary>
        private const string className = "ReadInvertedStatusCommand";

        public const byte COMMAND = 51;
        #endregion

        #region Constructors

        /// <summary>
        /// Sending form: only the command code is passed to the base.
        /// </summary>
        public ReadInvertedStatusCommand()
            : base(COMMAND)
        {
            string methodName = "::ReadInvertedStatusCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }

        /// <summary>
        /// Receiving form: Data is filled by the base from the message, and then its command byte
        /// is checked.
        /// </summary>
        public ReadInvertedStatusCommand(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadInvertedStatusCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // Thrown when the received command code is not 51.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
