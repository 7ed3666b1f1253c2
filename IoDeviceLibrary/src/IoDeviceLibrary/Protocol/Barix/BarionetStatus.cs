/*
 * Barionet activity codes 0 to 3: idle, playing a local file or live stream, downloading.
 */
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Barix
{
    /// <summary>
    /// Barionet device state
    /// </summary>
    [ComVisible(false)]
    public enum BarionetStatus
    {
        idle=0,

        playing_local_file=1,

        playing_live_stream=2,

        downloading_file=3
    }
}
