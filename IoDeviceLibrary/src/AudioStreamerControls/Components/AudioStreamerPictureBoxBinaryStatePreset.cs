using System.Runtime.InteropServices;
using CommonControls;

namespace AudioStreamerControls.Components
{
    /// <summary>
    /// The on/off picture button of an audio preset on the streamer's tool strip; State on while
    /// its preset plays.
    /// </summary>
    [ComVisible(false)]
    public class AudioStreamerPictureBoxBinaryStatePreset : PictureBoxBinaryState
    {
    }
}
