/*
 * Encodes a date and time into the command with code 0x25 and decodes it back. The seven payload
 * bytes hold second, minute, hour, day and month at bytes 4 to 8, and the year as two bytes at 9
 * and 10, low byte first. Encoding writes the components of the given DateTime as they are,
 * without converting them. Decoding rebuilds a DateTime marked as UTC.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetDatetime : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "SetDatetime";

        public const byte COMMAND = 0x25;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:

        /// <summary>
        /// Overrides the base value with a fixed access level of 2 for this command.
        /// </summary>
        public override int RequiredAccessLevel
        {
            get
            {
                return 2;
            }
        }

        private const int indexOfSecond = 4;
        public int Second
        {
            get { return Data[indexOfSecond]; }
            private set { Data[indexOfSecond] = (byte)value; }
        }

        private const int indexOfMinute = 5;
        public int Minute
        {
            get { return Data[indexOfMinute]; }
            private set { Data[indexOfMinute] = (byte)value; }
        }

        private const int indexOfHour = 6;
        public int Hour
        {
            get { return Data[indexOfHour]; }
            private set { Data[indexOfHour] = (byte)value; }
        }

        private const int indexOfDay = 7;
        public int Day
        {
            get { return Data[indexOfDay]; }
            private set { Data[indexOfDay] = (byte)value; }
        }

        private const int indexOfMonth = 8;
        public int Month
        {
            get { return Data[indexOfMonth]; }
            private set { Data[indexOfMonth] = (byte)value; }
        }

        private const int indexOfYear = 9;
        public int Year
        {
            get { int retVal = Data[indexOfYear] | Data[indexOfYear + 1] << 8; return retVal; }
            // Year 2024 (0x07E8) is stored as 0xE8 at byte 9 and 0x07 at byte 10, and the getter
            // ORs them back to 2024.
            private set { Data[indexOfYear + 0] = (byte)(0xFF & value); Data[indexOfYear + 1] = (byte)((0xFF & (value >> 8))); }
        }

        public DateTime DateTime { get; private set; }

        #endregion
        #region ::CTORS:

        public SetDatetime(DateTime dateTime) : base(COMMAND, 7)
        {
            string methodName = "::SetDatetime";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // DateTime is set first because the assignments after it read their components from
            // it. All fields are written before UpdateChecksum runs.
            DateTime = dateTime;
            Second = DateTime.Second;
            Minute = DateTime.Minute;
            Hour = DateTime.Hour;
            Day = DateTime.Day;
            Month = DateTime.Month;
            Year = DateTime.Year;

            UpdateChecksum();
            CreateMessageString();
        }

        public SetDatetime(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::SetDatetime";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            if (Data[1] != COMMAND) throw new FormatException(className + methodName);

            // The DateTime constructor throws ArgumentOutOfRangeException when the received bytes
            // are not a valid date, such as a month of 0.
            DateTime = new DateTime(Year, Month, Day, Hour, Minute, Second, DateTimeKind.Utc);
        }

        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
