/*
 * Balance command. The constructor hands the range -10 to 10 to BarixFileReplyCommand, which
 * throws ArgumentOutOfRangeException outside it and otherwise builds "B=" + value +
 * "&L=balance.ack". Each complete reply is wrapped in a BalanceResponse.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the left/right balance, -10 to 10; for example -3 gives "B=-3&L=balance.ack".
    /// </summary>
    internal class Balance : BarixFileReplyCommand
    {
        public const int MINIMUM = -10;
        public const int MAXIMUM = 10;

        public const string FileName = "balance.ack";
        public const string COMMAND = "B=";

        public Balance(int balanceValue)
            : base(nameof(Balance), COMMAND, FileName, MINIMUM, MAXIMUM, nameof(balanceValue), balanceValue)
        {
        }

        protected override BarixResponse CreateReplyResponse(BarixResponse response)
        {
            return new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.BalanceResponse(response);
        }
    }
}
