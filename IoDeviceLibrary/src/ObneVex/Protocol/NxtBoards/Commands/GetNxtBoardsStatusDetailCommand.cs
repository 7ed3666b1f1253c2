/*
 * Builds or parses the 0xE0 request for detailed status. The parameterless constructor passes only
 * the command code to the MoxaCommand base. The message constructor wraps a received
 * IDeviceMessage and accepts it only when byte 2 of Data holds 0xE0.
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
    public class GetNxtBoardsStatusDetailCommand : MoxaCommand
    {
        private const string className = "GetAmplifierDetailedStatus";

        public const byte COMMAND = 0xE0;

        public GetNxtBoardsStatusDetailCommand()
            : base(COMMAND)
        {
            const string methodName = "::GetAmplifierDetailedStatus";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);
        }

        public GetNxtBoardsStatusDetailCommand(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            const string methodName = "::GetAmplifierDetailedStatus(IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceParamsMask.MaskCommandAndResponse, className + methodName);

            // Byte 2 of Data carries the command code. Any other value raises FormatException,
            // with the trace label as its message.
            if (Data[2] != COMMAND)
            {
                throw new FormatException(className + methodName);
            }
        }
    }
}
