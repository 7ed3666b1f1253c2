/*
 * Places a title label at the top of a panel, then stacks each visible preset button whose
 * ShowButton is set in a single column beneath it, giving each its preferred size. Both properties
 * must be set before layout does anything.
 */
namespace AudioStreamerControls.UserControls.Presets
{
    using System.Windows.Forms;
    using System.Drawing;
    using System.Windows.Forms.Layout;
    using System.Runtime.InteropServices;


    [ComVisible(false)]
    public class PresetAudioFilePlaybackLayoutEngine : LayoutEngine
    {
        private const string className = nameof(PresetAudioFilePlaybackLayoutEngine);

        public Label LabelPresetAudioFilePlayback { get; set; } = null;
        public Panel PanelMain { get; set; } = null;

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            if (this.LabelPresetAudioFilePlayback == null || this.PanelMain == null)
            {
                // Returning true asks the parent to lay out again, since nothing was placed.
                return true;
            }

            Rectangle containerDisplayRectangle = this.PanelMain.DisplayRectangle;
            Point nextControlLocation = containerDisplayRectangle.Location;

            nextControlLocation.Offset(this.LabelPresetAudioFilePlayback.Margin.Left, this.LabelPresetAudioFilePlayback.Margin.Top);
            this.LabelPresetAudioFilePlayback.Location = nextControlLocation;

            // The label's bottom margin and height move the cursor below it; each button then adds
            // its own top margin.
            nextControlLocation.Y += this.LabelPresetAudioFilePlayback.Margin.Bottom + this.LabelPresetAudioFilePlayback.Height;
            foreach (Control control in this.PanelMain.Controls)
            {
                if (!control.Visible || control is BarixUserControlPresetButton == false || ((BarixUserControlPresetButton)control).ShowButton == false) continue;

                // X restarts for every button, taken from the panel padding rather than the
                // display rectangle.
                nextControlLocation.X = this.PanelMain.Padding.Left + control.Margin.Left;
                nextControlLocation.Y += (control.Margin.Top);
                control.Location = nextControlLocation;
                // The offered width is the display width minus X: for example, 300 wide at X 8
                // offers 292.
                Size preferredSize = control.GetPreferredSize(new Size(containerDisplayRectangle.Width - nextControlLocation.X, containerDisplayRectangle.Height));
                control.Size = preferredSize;

                nextControlLocation.Y += (control.Height + control.Margin.Bottom);
            }

            return false;
        }
    }
}
