/*
 * Reads one temperature sensor through getio, with sensor n sent as port 600 + n. GetIo parses the
 * "state,Num,State" reply. CreateResponse then subtracts the offset, so IoNumber is the sensor
 * number while IoState holds the reading as GetIo parsed it.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetTemperatureSensorValue : GetIo
    {
        private const string className = "GetTemperatureSensor";
        /// <summary>
        /// Sensor n maps to 600 + n, so 1..50 sends 601..650.
        /// </summary>
        public const int ADDRESS_OFFSET = 600;
        public const int MAX_IO_COUNT = 50;

        public GetTemperatureSensorValue(int temperatureSensorNumber)
            : base(assert(temperatureSensorNumber))
        {
            string methodName = "::GetTemperatureSensor";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// IoNumber comes from the base unchanged; when it was parsed from message text it still
        /// carries the 600 offset.
        /// </summary>
        public GetTemperatureSensorValue(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetTemperatureSensor(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            int responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (responseLength <= 0)
            {
                return responseLength;
            }

            //remove address offset
            if (this.IoNumber != -1)
            {
                // Example: the reply "state,603,215" leaves IoNumber 3 and IoState 215. The
                // reply's number is used as given and is not compared with the requested sensor.
                this.IoNumber -= ADDRESS_OFFSET;
            }

            return responseLength;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for 0 or 51; 12 becomes "612".
        /// </summary>
        private static string assert(int value)
        {
            if (value < 1 || value > MAX_IO_COUNT)
            {
                throw new ArgumentOutOfRangeException();
            }

            return (ADDRESS_OFFSET + value).ToString();
        }
    }
}
