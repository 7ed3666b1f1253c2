using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the pitch, -70 to 100; for example 10 gives "p=10&L=pitch.ack".
    /// </summary>
    internal class Pitch : BarixStandardCommand
    {
        private const string className = nameof(Pitch);

        public const int MINIMUM = -70;
        public const int MAXIMUM = 100;

        public const string FileName = "pitch.ack";
        public const string COMMAND = "p=";

        public Pitch(int pitchValue)
            : base(COMMAND + convert(pitchValue))
        {
            string location = "::" + nameof(Pitch);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Pitch) + ")";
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
            Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.PitchResponse(this.Response);
            return messageLength;
        }

        private static string convert(int value)
        {
            if (value < MINIMUM || value > MAXIMUM)
            {
                throw new ArgumentOutOfRangeException("pitchValue out of range: " + value.ToString());
            }
            return value.ToString() + "&L=" + FileName;
        }
    }
}
