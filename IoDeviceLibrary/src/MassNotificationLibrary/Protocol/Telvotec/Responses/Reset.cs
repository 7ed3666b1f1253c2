/*
 * Represents the message for command byte 0x26, which carries no fields of its own. The
 * parameterless constructor builds an empty-payload message and computes its checksum over Data.
 * The other constructor adopts a received response under the same command byte without recomputing
 * the checksum.
 */
using System.Diagnostics;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Reset : MassNotificationResponse
    {
        private const string className = "Reset";

        public const byte COMMAND = 0x26;

        public Reset(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string _METHOD_NAME = "::Reset";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);
        }

        public Reset()
            : base(COMMAND, 0)
        {
            string _METHOD_NAME = "::Reset";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
