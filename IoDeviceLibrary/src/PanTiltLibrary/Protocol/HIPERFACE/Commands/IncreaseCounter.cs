/*
 * Defines the HIPERFACE command with code 0x47; the base builds frame FF 47 B8 and handles the
 * reply without any extra fields here.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class IncreaseCounter : HiperfaceCommand
    {
        private const string className = "IncreaseCounter";

        public const byte COMMAND = 0x47;

        public IncreaseCounter() : base(COMMAND)
        {
            string methodName = "::IncreaseCounter";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
