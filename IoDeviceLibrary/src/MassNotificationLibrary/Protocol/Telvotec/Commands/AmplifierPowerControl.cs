/*
 * Builds and parses the amplifier power control command, code 0x51, whose payload is a BitMask16
 * of amplifier power bits starting at Data[4]. The building constructor writes the mask into Data,
 * then calls UpdateChecksum and then CreateMessageString. The other constructor wraps received
 * bytes and only checks that Data[1] holds 0x51.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class AmplifierPowerControl : MassNotificationCommand
    {
        private const string className = "AmplifierPowerControl";

        public const byte COMMAND = 0x51;   // 'Q'

        /// <summary>
        /// Stored low byte first: with DataLength above 6, Data[4]=0x03 and Data[5]=0x01 read back
        /// as 0x0103. Otherwise only Data[4] is read, so the value never exceeds 0xFF.
        /// </summary>
        public BitMask16 AmplifierPower
        {
            get
            {
                if (DataLength > 6)
                {
                    return new BitMask16((UInt16)((Data[5] << 8) | (Data[4])));
                }
                return new BitMask16((UInt16)Data[4]);
            }
            private set
            {
                Data[4] = (byte)(UInt16)value;
                // With DataLength of 6 or less, the setter leaves Data[5] untouched and stores
                // only bits 0 to 7 of the mask.
                if (DataLength > 6)
                {
                    Data[5] = (byte)(((UInt16)value) >> 8);
                }
            }
        }

        public AmplifierPowerControl(BitMask16 amplifierPower, int length = 2)
            : base(COMMAND, length)
        {
            string methodName = "::AmplifierPowerControl";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            AmplifierPower = amplifierPower;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public AmplifierPowerControl(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::AmplifierPowerControl";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
