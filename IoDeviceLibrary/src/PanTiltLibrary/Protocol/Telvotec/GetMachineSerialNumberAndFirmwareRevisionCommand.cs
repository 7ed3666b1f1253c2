/// <summary>
/// This command directs the pointing system to send back the machine serial number and the firmware revision. This serial number of the pointing system (TBD)
/// </summary>
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Sent with command byte 66 and no payload; the serial number and firmware revision arrive
    /// together in one reply.
    /// </summary>
    [ComVisible(false)]
    public class GetMachineSerialNumberAndFirmwareRevisionCommand : MoxaCommand
    {

        #region Constants

        private const string className = "GetMachineSerialNumberAndFirmwareRevisionCommand";

        public const byte COMMAND = 66;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a request that has only a command byte.
        /// </summary>
        public GetMachineSerialNumberAndFirmwareRevisionCommand()
            : base(COMMAND)
        {
            string methodName = "::GetMachineSerialNumberAndFirmwareRevisionCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Trace.General, className + methodName); 
        }
            
        /// <summary>
        /// Wraps a received message. It throws FormatException unless the command byte is 66;
        /// nothing else in the message is checked.
        /// </summary>
        public GetMachineSerialNumberAndFirmwareRevisionCommand(
            IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetMachineSerialNumberAndFirmwareRevisionCommand(IDeviceMessage)";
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
