/*
 * Defines the HIPERFACE command with code 0x4E; the base builds frame FF 4E B1 with the XOR
 * checksum last and parses whatever reply follows.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class DetermineAvailableMemoryArea : HiperfaceCommand
    {
        private const string className = "DetermineAvailableMemoryArea";

        public const byte COMMAND = 0x4E;

        public DetermineAvailableMemoryArea() : base(COMMAND)
        {
            string methodName = "::DetermineAvailableMemoryArea";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
