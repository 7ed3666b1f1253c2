/*
 * Builds or parses the 0xE3 command, which carries no parameter bytes. The parameterless
 * constructor passes 0 in the base slot where the other commands here pass their parameter byte
 * count, then calls CreateMessageString. The message constructor throws FormatException unless
 * Data[2] equals 0xE3.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Protocol.NxtBoards.Commands
{
    [
    ComVisible(false)
    ]
    public class ResetMpbUsbHubCommand : MoxaCommand
    {
        private const string className = "ResetMpbUsbHubCommand";

        public const byte COMMAND = 0xE3;

        public ResetMpbUsbHubCommand()
            : base(COMMAND, 0)
        {
            const string methodName = "()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            CreateMessageString();
        }

        public ResetMpbUsbHubCommand(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            const string methodName = "::ResetMpbUsbHubCommand(IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            // The command code sits at index 2 of Data, ahead of any parameter bytes.
            if (Data[2] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }
    }
}
