/*
 * Builds and parses the device diagnostic command, code 0x52, whose two-byte payload at Data[4]
 * and Data[5] is a DeviceIndicatorType value stored low byte first. The first constructor writes
 * the value and then calls UpdateChecksum and CreateMessageString. The second wraps received bytes
 * and throws FormatException unless Data[1] is 0x52.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class RunDeviceDiagnostic : MassNotificationCommand
    {
        private const string className = "RunDeviceDiagnostic";

        public const byte COMMAND = 0x52;   // 'R'

        /// <summary>
        /// Little-endian split: a value of 0x0102 is stored as Data[4]=0x02 and Data[5]=0x01, and
        /// the getter joins them back the same way. Only the low 16 bits of the value are stored.
        /// </summary>
        public DeviceIndicatorType Device
        {
            get
            {
                return (DeviceIndicatorType)((Data[5] << 8) | Data[4]);
            }
            set
            {
                Data[4] = (byte)(ushort)value;
                Data[5] = (byte)((ushort)value >> 8);
            }
        }

        public RunDeviceDiagnostic(DeviceIndicatorType device)
            : base(COMMAND, 2)
        {
            string methodName = "::RunDeviceDiagnostic";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            // Both payload bytes are set before UpdateChecksum, which runs before
            // CreateMessageString.
            Device = device;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public RunDeviceDiagnostic(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::RunDeviceDiagnostic";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }
    }
}
