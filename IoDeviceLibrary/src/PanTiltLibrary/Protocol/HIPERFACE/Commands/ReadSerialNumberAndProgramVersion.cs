/*
 * Defines the HIPERFACE command with code 0x56 (frame FF 56 A9); inside this namespace the name
 * means this class, not the same-named response class in the imported Responses namespace.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ReadSerialNumberAndProgramVersion : HiperfaceCommand
    {
        private const string className = "ReadSerialNumberAndProgramVersion";

        public const byte COMMAND = 0x56;

        public ReadSerialNumberAndProgramVersion() : base(COMMAND)
        {
            string methodName = "::ReadSerialNumberAndProgramVersion";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
