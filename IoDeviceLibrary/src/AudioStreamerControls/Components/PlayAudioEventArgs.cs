using System;
using System.Runtime.InteropServices;

namespace AudioStreamerControls.Components
{
    /// <summary>
    /// Passed with a control's PlayAudio event when the preset sets the streamer's volume before
    /// playing (SetVolume); without a preset volume the event carries no arguments.
    /// </summary>
    [ComVisible(false)]
    public class PlayAudioEventArgs : EventArgs
    {
        public bool SetVolume { get; private set; }

        public PlayAudioEventArgs(bool setVolume)
        {
            this.SetVolume = setVolume;
        }
    }
}
