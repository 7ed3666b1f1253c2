using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    /// <summary>
    /// Command 0x63, framed like the other commands as address 0xFF, the code and the checksum.
    /// </summary>
    internal class SetPositionWithInternalSynchronisation : HiperfaceCommand
    {
        private const string className = "SetPositionWithInternalSynchronisation";

        public const byte COMMAND = 0x63;

        /// <summary>
        /// COMMAND 0x63 'c'.
        /// If the encoder supports node sychronisation and was programmed to the appropriate mode then this 
        /// command oversets the position value. Each encoder produces an internal synchronisation 
        /// signal which is also used to set the position value. This synchronisation mode is ideally 
        /// used for a feedback node.
        /// </summary>
        public SetPositionWithInternalSynchronisation() : base(COMMAND)
        {
            // Sends no position value. The frame carries only the address, the code and the
            // checksum.
            string methodName = "::SetPositionWithInternalSynchronisation";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
