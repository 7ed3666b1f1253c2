/*
 * Repeat modes: off is 0, then a single song, then the whole playlist.
 */
namespace AudioStreamerLibrary.Protocol.Barix
{
    public enum RepeatState
    {
        off,
        song,
        playlist
    }
}
