/*
 * Pitch command whose range is uneven: -70 to 100. So -71 throws ArgumentOutOfRangeException while
 * 100 gives "p=100&L=pitch.ack". The base does the check and builds the request, and each complete
 * reply is wrapped in a PitchResponse.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the pitch, -70 to 100; for example 10 gives "p=10&L=pitch.ack".
    /// </summary>
    internal class Pitch : BarixFileReplyCommand
    {
        public const int MINIMUM = -70;
        public const int MAXIMUM = 100;

        public const string FileName = "pitch.ack";
        public const string COMMAND = "p=";

        public Pitch(int pitchValue)
            : base(nameof(Pitch), COMMAND, FileName, MINIMUM, MAXIMUM, nameof(pitchValue), pitchValue)
        {
        }

        protected override BarixResponse CreateReplyResponse(BarixResponse response)
        {
            return new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.PitchResponse(response);
        }
    }
}
