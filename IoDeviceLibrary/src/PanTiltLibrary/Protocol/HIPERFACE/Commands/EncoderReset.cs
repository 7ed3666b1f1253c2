/*
 * Defines the HIPERFACE command with code 0x53, framed by the base as FF 53 AC.
 */
using CommonLibrary.Protocol;

using PanTiltLibrary.Protocol.HIPERFACE.Responses;

namespace PanTiltLibrary.Protocol.HIPERFACE.Commands
{   
    internal class EncoderReset : HiperfaceCommand
    {
        private const string className = "EncoderReset";

        public const byte COMMAND = 0x53;

        public EncoderReset() : base(COMMAND)
        {
            string methodName = "::EncoderReset";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Clears the waiting flag after the base constructor, so this command starts out not
            // expecting a reply, unlike the other commands shown.
            WaitingForResponse = false;
        }
    }
}
