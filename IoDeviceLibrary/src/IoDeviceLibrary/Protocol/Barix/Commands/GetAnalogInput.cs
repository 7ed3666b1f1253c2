/*
 * Reads one analog input through the getio command. The constructor turns input number n into
 * device port 500 + n, and GetIo parses the "state,Num,State" reply. CreateResponse then subtracts
 * the offset, so IoNumber is back in caller numbering while IoState keeps the raw reading.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetAnalogInput : GetIo
    {
        private const string className = "GetAnalogInput";
        /// <summary>
        /// Input n maps to 500 + n, so 1..9 sends 501..509.
        /// </summary>
        public const int ADDRESS_OFFSET = 500;
        public const int MAX_IO_COUNT = 9;

        /// <summary>
        /// The range check runs inside the base-constructor argument, so an out-of-range number
        /// throws before anything is built.
        /// </summary>
        public GetAnalogInput(int analogInputNumber)
            : base(assert(analogInputNumber))
        {
            string methodName = "::GetAnalogInput";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        public GetAnalogInput(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetAnalogInput(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            int responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
            // A result of 0 means no "state" reply was accepted, which includes the case where the
            // base skipped a foreign line first; IoNumber is then left as it was.
            if (responseLength <= 0)
            {
                return responseLength;
            }

            //remove address offset
            if (this.IoNumber != -1)
            {
                this.IoNumber -= ADDRESS_OFFSET;
            }

            return responseLength;
        }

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
