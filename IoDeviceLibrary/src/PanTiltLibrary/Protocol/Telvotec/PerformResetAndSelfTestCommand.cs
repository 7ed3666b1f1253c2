/// <summary>
/// This command directs the pointing system to perform a reset and/or self-test.
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Command code 67 asks the pointing system for a reset and/or self-test. The request carries
    /// no argument.
    /// </summary>
    [ComVisible(false)]
    public class PerformResetAndSelfTestCommand : MoxaCommand
    {

        #region Constants

        /// <summary>
        /// Prefix for trace output and for the exception text.
        /// </summary>
        private const string className = "PerformResetAndSelfTestCommand";

        public const byte COMMAND = 67;
        #endregion

        #region Constructors

        /// <summary>
        /// Sending form: only the command code reaches the base, so no payload is set.
        /// </summary>
        public PerformResetAndSelfTestCommand()
            : base(COMMAND)
        {
            string methodName = "::PerformResetAndSelfTestCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Receiving form: the base constructor populates Data, and then the command byte is
        /// compared with 67.
        /// </summary>
        public PerformResetAndSelfTestCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::PerformResetAndSelfTestCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName);  

            // confirm this message is the correct type
            if (Data[MoveCommand.indexOfCommand] != COMMAND)
            {
                // A mismatch throws FormatException naming this class and constructor.
                throw new FormatException(className + methodName);
            }
        }
        #endregion
    }
}
