/*
 * Bass command. The lowercase "b=" keeps it apart from Balance's "B=". Values -10 to 10 pass, and
 * 11 throws ArgumentOutOfRangeException in the base. For example -2 gives "b=-2&L=bass.ack", and
 * replies become BassResponse.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the bass level, -10 to 10; for example 4 gives "b=4&L=bass.ack".
    /// </summary>
    internal class Bass : BarixFileReplyCommand
    {
        public const int MINIMUM = -10;
        public const int MAXIMUM = 10;

        public const string FileName = "bass.ack";
        public const string COMMAND = "b=";

        public Bass(int bassValue)
            : base(nameof(Bass), COMMAND, FileName, MINIMUM, MAXIMUM, nameof(bassValue), bassValue)
        {
        }

        protected override BarixResponse CreateReplyResponse(BarixResponse response)
        {
            return new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.BassResponse(response);
        }
    }
}
