/*
 * Defines the HIPERFACE command with code 0x4B; the base builds frame FF 4B B4 and adds nothing
 * beyond its code.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class StoreData : HiperfaceCommand
    {
        private const string className = "StoreData";

        public const byte COMMAND = 0x4B;

        public StoreData() : base(COMMAND)
        {
            string methodName = "::StoreData";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
