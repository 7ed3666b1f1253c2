using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the loudness level, 0 to 20; for example 5 gives "l=5&L=loudness.ack".
    /// </summary>
    internal class Loudness : BarixStandardCommand
    {
        private const string className = nameof(Loudness);

        public const int MINIMUM = 0;
        public const int MAXIMUM = 20;

        public const string FileName = "loudness.ack";
        public const string COMMAND = "l=";

        public Loudness(int loudnessValue)
            : base(COMMAND + convert(loudnessValue))
        {
            string location = "::" + nameof(Loudness);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Loudness) + ")";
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
            Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.LoudnessResponse(this.Response);
            return messageLength;
        }

        private static string convert(int value)
        {
            if (value < MINIMUM || value > MAXIMUM)
            {
                throw new ArgumentOutOfRangeException("loudnessValue out of range: " + value.ToString());
            }
            return value.ToString() + "&L=" + FileName;
        }
    }
}
