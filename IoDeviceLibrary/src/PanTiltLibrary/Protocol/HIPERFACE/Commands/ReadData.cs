/*
 * Defines the HIPERFACE command with code 0x4A; the base builds frame FF 4A B5 and parses whatever
 * bytes come back.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ReadData : HiperfaceCommand
    {
        private const string className = "ReadData";

        public const byte COMMAND = 0x4A;

        public ReadData() : base(COMMAND)
        {
            string methodName = "::ReadData";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
