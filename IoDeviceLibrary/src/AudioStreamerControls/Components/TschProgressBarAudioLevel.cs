/*
 * Hosts a ProgressBarAudioLevel on a tool strip and exposes its Value, clamped to the bar's range.
 */
#region Using Directives

using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion Using Directives

namespace AudioStreamerControls.Components
{
    /// <summary>
    /// The status strip's audio level meter (a ProgressBarAudioLevel on a tool strip).
    /// </summary>
    [ComVisible(false)]
    public class TschProgressBarAudioLevel : ToolStripControlHost
    {
        public TschProgressBarAudioLevel()
            : base(new ProgressBarAudioLevel())
        {
        }

        public ProgressBarAudioLevel ProgressBarControl
        {
            get { return (ProgressBarAudioLevel)Control; }
        }

        public int Value
        {
            get { return ProgressBarControl.Value; }
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum; with
            // a 0..100 range, 130 becomes 100 and -4 becomes 0.
            set { ProgressBarControl.Value = System.Math.Max(ProgressBarControl.Minimum, System.Math.Min(ProgressBarControl.Maximum, value)); }
        }
    }
}
