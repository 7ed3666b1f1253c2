using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// The button that plays one audio preset; PresetAudioFilePlaybackLayoutEngine stacks the
    /// buttons whose preset is shown (ShowButton).
    /// </summary>
    [ComVisible(false)]
    public class BarixUserControlPresetButton : Button
    {
        public bool ShowButton { get; set; }
    }
}
