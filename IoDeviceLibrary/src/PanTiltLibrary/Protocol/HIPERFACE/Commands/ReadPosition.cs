/*
 * Defines the HIPERFACE command with code 0x42; the base builds frame FF 42 BD, which Message
 * shows as FF42BD.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ReadPosition : HiperfaceCommand
    {
        private const string className = "ReadPosition";

        public const byte COMMAND = 0x42;

        public ReadPosition() : base(COMMAND)
        {
            string methodName = "::ReadPosition";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
