using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the repeat mode with its command number and asks for the repeat state back, for
    /// example 30 gives "c=30&amp;L=repeat.ack"; the reply becomes a RepeatResponse.
    /// </summary>
    internal class Repeat : BarixStandardCommand
    {
        private const string className = nameof(Repeat);

        public const string FileName = "repeat.ack";

        public Repeat(int commandNumber)
            : base("c=" + commandNumber.ToString() + "&L=" + FileName)
        {
            string location = "::" + nameof(Repeat);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);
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
            Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.RepeatResponse(this.Response);
            return messageLength;
        }
    }
}
