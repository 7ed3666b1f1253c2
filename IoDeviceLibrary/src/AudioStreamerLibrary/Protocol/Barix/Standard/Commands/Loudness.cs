/*
 * Loudness command with a range of 0 to 20, so any negative value throws
 * ArgumentOutOfRangeException, unlike Balance and Bass. For example 21 throws and 20 gives
 * "l=20&L=loudness.ack". Complete replies become LoudnessResponse.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the loudness level, 0 to 20; for example 5 gives "l=5&L=loudness.ack".
    /// </summary>
    internal class Loudness : BarixFileReplyCommand
    {
        public const int MINIMUM = 0;
        public const int MAXIMUM = 20;

        public const string FileName = "loudness.ack";
        public const string COMMAND = "l=";

        public Loudness(int loudnessValue)
            : base(nameof(Loudness), COMMAND, FileName, MINIMUM, MAXIMUM, nameof(loudnessValue), loudnessValue)
        {
        }

        protected override BarixResponse CreateReplyResponse(BarixResponse response)
        {
            return new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.LoudnessResponse(response);
        }
    }
}
