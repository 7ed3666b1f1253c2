/*
 * Defines the HIPERFACE command with code 0x52; the base builds frame FF 52 AD and keeps all echo
 * and reply handling.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ReadOutTypeLabel : HiperfaceCommand
    {
        private const string className = "ReadOutTypeLabel";

        public const byte COMMAND = 0x52;

        public ReadOutTypeLabel() : base(COMMAND)
        {
            string methodName = "::ReadOutTypeLabel";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
