/*
 * Defines the HIPERFACE command with code 0x55; with the default address 0xFF the base builds
 * frame FF 55 AA, the last byte being the XOR of the first two.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class AllocateEncoderAddress : HiperfaceCommand
    {
        private const string className = "AllocateEncoderAddress";

        public const byte COMMAND = 0x55;

        public AllocateEncoderAddress() : base(COMMAND)
        {
            string methodName = "::AllocateEncoderAddress";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
