/*
 * Defines the HIPERFACE command with code 0x4F; the base frames it as address 0xFF, 0x4F and
 * checksum 0xB0, shown in Message as FF4FB0.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class ChangeAccessCode : HiperfaceCommand
    {
        private const string className = "ChangeAccessCode";

        public const byte COMMAND = 0x4F;

        public ChangeAccessCode() : base(COMMAND)
        {
            string methodName = "::ChangeAccessCode";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
