using System.Runtime.InteropServices;
using System.Windows.Forms.Layout;
using CommonControls.UserControls;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// The list of audio presets being edited: a panel of preset controls laid out by its
    /// PresetListManagerLayoutEngine (with the OK, Cancel, Add and Remove buttons below it).
    /// </summary>
    [ComVisible(false)]
    public class PresetListManagerUserControl : UserControlBase
    {
        private readonly PresetListManagerLayoutEngine layoutEngine = new PresetListManagerLayoutEngine();

        public override LayoutEngine LayoutEngine
        {
            get { return layoutEngine; }
        }
    }
}
