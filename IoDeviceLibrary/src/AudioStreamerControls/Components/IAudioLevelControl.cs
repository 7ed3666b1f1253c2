/*
 * Audio streamer user control contract that adds a microphone-monitoring flag and an integer level
 * value.
 */
using System.Runtime.InteropServices;
using AudioStreamerControls.UserControls;
using CommonControls.UserControls;

namespace AudioStreamerControls.Components
{
    [ComVisible(false)]
    public interface IAudioLevelControl : IAudioStreamerUserControl
    {
        bool MonitorMicrophone { get; set; }
        int Value { get; set; }
    }
}
