/*
 * Builds and parses the satellite terminal configuration request, command code 0x5B, whose one
 * payload byte at Data[4] is a set of flags selecting which optional items to include. The flags
 * constructor writes that byte and then calls UpdateChecksum and CreateMessageString. The
 * parameterless constructor chains to it with GetMinimum, and the IDeviceMessage constructor wraps
 * received bytes and throws FormatException unless Data[1] is 0x5B.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class GetSatelliteTerminalConfiguration : MassNotificationCommand
    {
        /// <summary>
        /// Bit flags that can be combined: IncludeLongSwVersion | IncludeWifiSsid gives 0b00000011.
        /// GetMinimum is 0, and GetAll sets all eight bits, including five that have no named
        /// member.
        /// </summary>
        [Flags]
        public enum ConfigurationFlagsType : byte
        {
            GetMinimum = 0b00000000,
            IncludeLongSwVersion = 0b00000001,
            IncludeWifiSsid = 0b00000010,
            IncludeWifiPassword = 0b00000100,
            GetAll = 0b11111111
        }

        private const string className = "GetSatelliteTerminalConfiguration";

        public const byte COMMAND = 0x5B;   // '['

        /// <summary>
        /// The chained constructor runs first and builds the full message with flags 0, so the
        /// trace event is emitted twice.
        /// </summary>
        public GetSatelliteTerminalConfiguration()
            : this(ConfigurationFlagsType.GetMinimum)
        {
            string methodName = "::GetSatelliteTerminalConfiguration";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);
        }

        /// <summary>
        /// Public setter changes Data[4] only; UpdateChecksum and CreateMessageString are not
        /// rerun.
        /// </summary>
        public byte Flags
        {
            get
            {
                return Data[4];
            }
            set
            {
                Data[4] = value;
            }
        }

        public GetSatelliteTerminalConfiguration(ConfigurationFlagsType flags)
            : base(COMMAND, 1)
        {
            string methodName = "::GetSatelliteTerminalConfiguration";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            Flags = (byte)flags;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public GetSatelliteTerminalConfiguration(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::GetSatelliteTerminalConfiguration";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
