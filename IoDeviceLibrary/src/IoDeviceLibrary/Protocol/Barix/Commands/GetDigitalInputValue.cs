/*
 * Reads one digital input through getio. Input n is sent as port 200 + n, and GetIo parses the
 * "state,Num,State" reply. CreateResponse then removes the offset from IoNumber and turns IoState
 * into the boolean Value.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetDigitalInputValue : GetIo
    {
        private const string className = "GetDigitalInputValue";
        /// <summary>
        /// Input n maps to 200 + n; with a maximum of 99 the sendable range is 201..299.
        /// </summary>
        public const int ADDRESS_OFFSET = 200;
        public const int MAX_IO_COUNT = 99;

        public bool Value { get; private set; }

        public GetDigitalInputValue(int digitalInputNumber)
            : base(assert(digitalInputNumber))
        {
            string methodName = "::GetDigitalInputValue";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.Value = false;
        }

        /// <summary>
        /// Value is copied only from another GetDigitalInputValue. IoNumber from the base may still
        /// be the device-side number when it was parsed from message text.
        /// </summary>
        public GetDigitalInputValue(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetDigitalInputValue(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            GetDigitalInputValue command = message as GetDigitalInputValue;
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

            // Only a positive length from GetIo means IoNumber and IoState were filled from this
            // reply; on 0 the method returns before touching them.
            int responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (responseLength <= 0)
            {
                return responseLength;
            }

            //remove address offset
            if (this.IoNumber != -1)
            {
                // Example: the reply "state,205,1" gives IoNumber 205 - 200 = 5 and Value true. A
                // -1 means no number was parsed, so it is not shifted.
                this.IoNumber -= ADDRESS_OFFSET;
            }

            // Nonzero counts as active; an unparsed -1 yields false.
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
        /// Static because it runs in the constructor initializer. For example, 7 returns "207",
        /// while 0 or 100 throws ArgumentOutOfRangeException.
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
