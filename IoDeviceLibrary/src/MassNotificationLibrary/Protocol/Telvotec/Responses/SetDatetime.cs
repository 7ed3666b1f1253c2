/*
 * Represents the message for command byte 0x25; the class defines no date or time fields. The
 * parameterless constructor builds an empty-payload message and computes its checksum over Data.
 * The other constructor adopts a received response under the same command byte without recomputing
 * the checksum.
 */
using System.Diagnostics;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetDatetime : MassNotificationResponse
    {
        private const string className = "SetDatetime";

        public const byte COMMAND = 0x25;

        public SetDatetime(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string _METHOD_NAME = "::SetDatetime";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);
        }

        public SetDatetime()
            : base(COMMAND, 0)
        {
            string _METHOD_NAME = "::SetDatetime";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
