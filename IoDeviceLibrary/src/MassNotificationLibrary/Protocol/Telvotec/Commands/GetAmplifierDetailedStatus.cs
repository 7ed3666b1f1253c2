/*
 * Builds and parses the request for one amplifier's detailed status, command code 0x50, with a
 * one-byte payload holding the amplifier number at Data[4]. The first constructor fills that byte
 * and then calls UpdateChecksum and CreateMessageString. The second wraps received bytes and
 * throws FormatException unless Data[1] is 0x50.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetAmplifierDetailedStatus : MassNotificationCommand
    {
        private const string className = "GetAmplifierDetailedStatus";

        public const byte COMMAND = 0x50;   // 'P'

        public byte AmplifierNumber
        {
            get
            {
                return Data[4];
            }
            private set
            {
                Data[4] = value;
            }
        }

        public GetAmplifierDetailedStatus(int amplifierNumber)
            : base(COMMAND, 1)
        {
            string methodName = "::GetAmplifierDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            // The cast keeps only the low 8 bits, so in an unchecked context 257 is sent as
            // amplifier 1.
            AmplifierNumber = (byte)amplifierNumber;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public GetAmplifierDetailedStatus(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetAmplifierDetailedStatus";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            // Only the command byte is compared here; the received length and checksum are not
            // examined by this constructor.
            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
