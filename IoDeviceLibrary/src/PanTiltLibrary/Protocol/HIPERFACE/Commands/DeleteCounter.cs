/*
 * Defines the HIPERFACE command with code 0x49; the base builds frame FF 49 B6 and handles the
 * reply, adding no fields of its own.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class DeleteCounter : HiperfaceCommand
    {
        private const string className = "DeleteCounter";

        public const byte COMMAND = 0x49;

        public DeleteCounter() : base(COMMAND)
        {
            string methodName = "::DeleteCounter";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
