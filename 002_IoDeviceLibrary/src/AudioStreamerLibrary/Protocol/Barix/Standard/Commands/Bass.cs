using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the bass level, -10 to 10; for example 4 gives "b=4&L=bass.ack".
    /// </summary>
    internal class Bass : BarixStandardCommand
    {
        private const string className = nameof(Bass);

        public const int MINIMUM = -10;
        public const int MAXIMUM = 10;

        public const string FileName = "bass.ack";
        public const string COMMAND = "b=";

        public Bass(int bassValue)
            : base(COMMAND + convert(bassValue))
        {
            string location = "::" + nameof(Bass);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Bass) + ")";
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string location = "::" + nameof(CreateResponse);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            int messageLength = base.CreateResponse(dataBuffer, startIndex, dataLength);

            if (messageLength <= 0)
            {
                CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, (int)TelvotecConsole.Program.TraceEvents.RESPONSE, className + location + ": Failed to create response");
                return 0;
            }
            Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.BassResponse(this.Response);
            return messageLength;
        }

        private static string convert(int value)
        {
            if (value < MINIMUM || value > MAXIMUM)
            {
                throw new ArgumentOutOfRangeException("bassValue out of range: " + value.ToString());
            }
            return value.ToString() + "&L=" + FileName;
        }
    }
}
