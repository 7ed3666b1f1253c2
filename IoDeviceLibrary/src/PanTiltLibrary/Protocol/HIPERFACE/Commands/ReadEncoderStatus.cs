/*
 * Defines the HIPERFACE command with code 0x50; the base builds frame FF 50 AF, the checksum being
 * 0xFF XOR 0x50.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ReadEncoderStatus : HiperfaceCommand
    {
        private const string className = "ReadEncoderStatus";

        public const byte COMMAND = 0x50;

        public ReadEncoderStatus() : base(COMMAND)
        {
            string methodName = "::ReadEncoderStatus";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
