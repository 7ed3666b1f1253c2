/*
 * Defines the HIPERFACE command with code 0x57; all framing and reply handling come from
 * HiperfaceCommand, giving frame FF 57 A8 with the default address.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ConfigureSerialInterface : HiperfaceCommand
    {
        private const string className = "ConfigureSerialInterface";

        public const byte COMMAND = 0x57;

        public ConfigureSerialInterface() : base(COMMAND)
        {
            string methodName = "::ConfigureSerialInterface";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
