/*
 * Defines the HIPERFACE command with code 0x4D; the base builds frame FF 4D B2, where 0xB2 is 0xFF
 * XOR 0x4D.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class CreateDataField : HiperfaceCommand
    {
        private const string className = "CreateDataField";

        public const byte COMMAND = 0x4D;

        public CreateDataField() : base(COMMAND)
        {
            string methodName = "::CreateDataField";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
