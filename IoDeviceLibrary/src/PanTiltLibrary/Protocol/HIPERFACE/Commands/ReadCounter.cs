/*
 * Defines the HIPERFACE command with code 0x46; with the default address the base frame is FF 46
 * B9, shown as FF46B9.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ReadCounter : HiperfaceCommand
    {
        private const string className = "ReadCounter";

        public const byte COMMAND = 0x46;

        public ReadCounter() : base(COMMAND)
        {
            string methodName = "::ReadCounter";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
