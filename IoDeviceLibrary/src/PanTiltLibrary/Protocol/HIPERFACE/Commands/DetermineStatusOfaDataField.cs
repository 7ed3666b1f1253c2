/*
 * Defines the HIPERFACE command with code 0x4C; the base builds frame FF 4C B3, the checksum being
 * the XOR of address and code.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class DetermineStatusOfaDataField : HiperfaceCommand
    {
        private const string className = "DetermineStatusOfaDataField";

        public const byte COMMAND = 0x4C;

        public DetermineStatusOfaDataField() : base(COMMAND)
        {
            string methodName = "::DetermineStatusOfaDataField";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
