/*
 * Builds or parses the 0xE4 command, which carries no parameter bytes. The parameterless
 * constructor passes 0 as the parameter count to the base, then calls CreateMessageString. The
 * message constructor throws FormatException unless Data[2] equals 0xE4.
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
    public class ResetPmbUsbHubCommand : MoxaCommand
    {
        private const string className = "ResetPmbUsbHubCommand";

        public const byte COMMAND = 0xE4;

        public ResetPmbUsbHubCommand()
            : base(COMMAND, 0)
        {
            const string methodName = "()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            CreateMessageString();
        }

        public ResetPmbUsbHubCommand(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            const string methodName = "::ResetPmbUsbHubCommand(IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            // The command code sits at index 2 of Data, ahead of any parameter bytes.
            if (Data[2] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }
    }
}
