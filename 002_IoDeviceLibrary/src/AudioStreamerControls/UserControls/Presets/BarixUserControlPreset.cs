using System.Runtime.InteropServices;
using CommonControls.UserControls;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// One audio preset as an entry of the preset list (PresetListManagerUserControl).
    /// </summary>
    [ComVisible(false)]
    public class BarixUserControlPreset : UserControlBase
    {
    }
}
