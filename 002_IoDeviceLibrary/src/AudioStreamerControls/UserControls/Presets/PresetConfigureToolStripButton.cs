using System.Runtime.InteropServices;
using CommonControls.UserControls;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// The settings of one audio file preset's tool strip button, as an entry of the preset list
    /// (as PresetConfigureToolStripButtonAlert and ...Microphone are for the alert and the
    /// microphone).
    /// </summary>
    [ComVisible(false)]
    public class PresetConfigureToolStripButton : UserControlBase
    {
    }
}
