/*
 * Reads the state of one digital output through getio, with output n sent as port 100 + n. Once
 * GetIo accepts a "state,Num,State" reply, CreateResponse subtracts the offset from IoNumber and
 * maps IoState to the boolean Value.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetDigitalOutput : GetIo
    {
        private const string className = "GetDigitalOutput";
        /// <summary>
        /// Output n is device port 100 + n, so 1..100 maps to 101..200.
        /// </summary>
        public const int ADDRESS_OFFSET = 100;
        public const int MAX_IO_COUNT = 100;

        public bool Value { get; private set; }

        public GetDigitalOutput(int digitalOutputNumber)
            : base(assert(digitalOutputNumber))
        {
            string methodName = "::GetDigitalOutput";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Value = false;
        }

        /// <summary>
        /// Value is copied only when the message is another GetDigitalOutput; otherwise it starts
        /// false.
        /// </summary>
        public GetDigitalOutput(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetDigitalOutput(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            GetDigitalOutput command = message as GetDigitalOutput;
            if (command == null)
            {
                this.Value = false;
            }
            else
            {
                this.Value = command.Value;
            }
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // A return of 0 or less means no reply was accepted, so IoNumber keeps its earlier
            // value and Value is unchanged.
            int responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (responseLength <= 0)
            {
                return responseLength;
            }

            //remove address offset
            if (this.IoNumber != -1)
            {
                // Example: the reply "state,104,1" stores IoNumber 104, which becomes 4 here.
                this.IoNumber -= ADDRESS_OFFSET;
            }

            // Any nonzero state, such as 1, gives true; 0 and the unparsed default -1 give false.
            if (this.IoState == 0 || this.IoState == -1)
            {
                this.Value = false;
            }
            else
            {
                this.Value = true;
            }

            return responseLength;
        }

        /// <summary>
        /// Runs before the base constructor, so 0 or 101 throws; 5 becomes "105".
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
