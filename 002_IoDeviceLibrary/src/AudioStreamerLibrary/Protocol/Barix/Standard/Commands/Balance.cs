using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the left/right balance, -10 to 10; for example -3 gives "B=-3&L=balance.ack".
    /// </summary>
    internal class Balance : BarixStandardCommand
    {
        private const string className = nameof(Balance);

        public const int MINIMUM = -10;
        public const int MAXIMUM = 10;

        public const string FileName = "balance.ack";
        public const string COMMAND = "B=";

        public Balance(int balanceValue)
            : base(COMMAND + convert(balanceValue))
        {
            string location = "::" + nameof(Balance);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            Message += " (" + nameof(Balance) + ")";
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
            Response = new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.BalanceResponse(this.Response);
            return messageLength;
        }

        private static string convert(int value)
        {
            if (value < MINIMUM || value > MAXIMUM)
            {
                throw new ArgumentOutOfRangeException("balanceValue out of range: " + value.ToString());
            }
            return value.ToString() + "&L=" + FileName;
        }
    }
}
