/*
 * Defines the HIPERFACE command with code 0x43; the base builds frame FF 43 BC and handles the
 * reply unchanged.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class SetPosition : HiperfaceCommand
    {
        private const string className = "SetPosition";

        public const byte COMMAND = 0x43;

        public SetPosition() : base(COMMAND)
        {
            string methodName = "::SetPosition";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
