/*
 * Four firmware activity states, valued 0 to 3 in declaration order.
 */
namespace AudioStreamerLibrary.Protocol.Barix.Custom
{
    public enum BarixCustomFirmwareStatus
    {
        idle,
        playing_local_file,
        playing_live_stream,
        downloading_file
    }
}
