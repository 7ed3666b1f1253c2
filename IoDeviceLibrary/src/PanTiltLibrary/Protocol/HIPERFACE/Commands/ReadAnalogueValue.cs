/*
 * Defines the HIPERFACE command with code 0x44; the base builds frame FF 44 BB, whose last byte is
 * the XOR of the first two.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ReadAnalogueValue : HiperfaceCommand
    {
        private const string className = "ReadAnalogueValue";

        public const byte COMMAND = 0x44;

        public ReadAnalogueValue() : base(COMMAND)
        {
            string methodName = "::ReadAnalogueValue";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
