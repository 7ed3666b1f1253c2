namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// Sets the repeat mode with its command number and asks for the repeat state back, for
    /// example 30 gives "c=30&amp;L=repeat.ack"; the reply becomes a RepeatResponse.
    /// </summary>
    internal class Repeat : BarixFileReplyCommand
    {
        public const string FileName = "repeat.ack";

        public Repeat(int commandNumber)
            : base(nameof(Repeat), "c=" + commandNumber.ToString() + "&L=" + FileName)
        {
        }

        protected override BarixResponse CreateReplyResponse(BarixResponse response)
        {
            return new AudioStreamerLibrary.Protocol.Barix.Standard.Responses.RepeatResponse(response);
        }
    }
}
