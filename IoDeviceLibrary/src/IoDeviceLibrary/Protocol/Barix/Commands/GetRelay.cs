using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Barix.Commands
{
    /// <summary>
    /// getio<br />
    /// <br />Parameter 3:<br />Type=INTEGER<br />Min=1<br />Max=100<br />Notes=Relay Address
    /// <para />
    /// ANSWER: state,Num,State<br />
    /// Example:<br /> state,100,0<br />
    /// <br />Num=Number of the I/O (100..)<br />
    /// State=0..Low; 1..High; an A/D value is returned for analog input channels
    /// <para />
    /// Reads the state of a specified relay.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetRelay : GetIo
    {
        private const string className = "GetRelay";
        /// <summary>
        /// Relays use no offset: relay n is device port n, valid for 1..100.
        /// </summary>
        public const int ADDRESS_OFFSET = 0;
        public const int MAX_IO_COUNT = 100;

        public bool Value { get; private set; } 

        public GetRelay(int relay)
            : base(assert(relay))
        {
            string methodName = "::GetRelay";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.IoNumber = relay;
            this.Value = false;
        }

        public GetRelay(IDeviceMessage message)
            : base(message)
        {
            string methodName = "::GetRelay(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            GetRelay command = message as GetRelay;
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

            int responseLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (responseLength <= 0)
            {
                return responseLength;
            }

            // Any state other than 0 reads as true; -1 left after a failed parse reads as false.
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
        /// Rejects numbers outside 1..MAX_IO_COUNT before anything is sent, throwing
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string assert(int value)
        {
            if (value < 1 || value > MAX_IO_COUNT)
            {
                throw new ArgumentOutOfRangeException();
            }

            return value.ToString();
        }
    }
}
