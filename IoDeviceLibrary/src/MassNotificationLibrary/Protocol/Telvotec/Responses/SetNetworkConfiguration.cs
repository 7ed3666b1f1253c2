/*
 * Models the reply to command 0x23: one constructor wraps a response already received, the other
 * builds a payload-free reply, sets its checksum and refreshes its debug message.
 */
using System.Diagnostics;

using CommonLibrary;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Reply to command 0x23. It carries no payload, only the checksum.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetNetworkConfiguration : MassNotificationResponse
    {
        private const string className = "SetNetworkConfiguration";

        public const byte COMMAND = 0x23;

        /// <summary>
        /// Wraps a response already received, giving the base class the command code 0x23 along
        /// with it.
        /// </summary>
        public SetNetworkConfiguration(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string _METHOD_NAME = "::SetNetworkConfiguration";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);
        }

        /// <summary>
        /// Empty payload. The checksum is computed over zero bytes.
        /// </summary>
        public SetNetworkConfiguration()
            : base(COMMAND, 0)
        {
            string _METHOD_NAME = "::SetNetworkConfiguration";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (long)Debugging.EventId.PrivaRix, className + _METHOD_NAME);

            // Constructor bodies run after the base constructor, so the Data and DataLength read
            // here are the ones in place after base(COMMAND, 0).
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }
    }
}
