/*
 * Lists four playback kinds with fixed values: all 0, broadcast 1, multicast 2, unicast 3.
 */
namespace ObneVex.Automation
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AudioPlaybackType
    {
        all = 0,
        broadcast = 1,
        multicast = 2,
        unicast = 3,
    }
}
