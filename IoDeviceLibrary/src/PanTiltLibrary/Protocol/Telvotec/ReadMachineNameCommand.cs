/// <summary>
/// This command directs the pointing system to send back the machine name.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Query with command code 70 for the machine name. The request holds only the command code.
    /// </summary>
    [ComVisible(false)]
    public class ReadMachineNameCommand : MoxaCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace output and FormatException text.
        /// </summary>
        private const string className = "ReadMachineNameCommand";

        public const byte COMMAND = 70;
        #endregion

        #region Constructors

        /// <summary>
        /// Sending form: no payload is added beyond the command code given to the base.
        /// </summary>
        public ReadMachineNameCommand()
            : base(COMMAND)
        {
            string methodName = "::ReadMachineNameCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Receiving form: the base decodes the message into Data before the command byte is
        /// checked against 70.
        /// </summary>
        public ReadMachineNameCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ReadMachineNameCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);  

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // A different command code aborts construction with this class and constructor
                // named in the message.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
