/*
 * Wraps standard controls as tool strip items: a combo box, a progress bar, a track bar, the fast
 * level bar and a picture button. Each exposes its inner control and passes a few properties
 * straight through; the progress and track bar setters clamp values into range, and inner events
 * are re-raised with the item as sender. The track bar host holds back ValueChanged while the
 * mouse drags the thumb and reports once on release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
    /// <summary>
    /// A combo box on a tool strip.
    /// </summary>
    public class ToolStripControlHostComboBox : ToolStripControlHost
    {
        public ToolStripControlHostComboBox()
            : base(new ComboBox())
        {
            // Re-raises the inner combo box's event with this item as sender.
            ComboBoxControl.SelectedIndexChanged += (sender, e) => { if (SelectedIndexChanged != null) SelectedIndexChanged(this, e); };
        }

        public event EventHandler SelectedIndexChanged;

        public ComboBox ComboBoxControl
        {
            get { return (ComboBox)Control; }
        }

        public ComboBox.ObjectCollection Items
        {
            get { return ComboBoxControl.Items; }
        }

        public int SelectedIndex
        {
            get { return ComboBoxControl.SelectedIndex; }
            set { ComboBoxControl.SelectedIndex = value; }
        }

        public object SelectedItem
        {
            get { return ComboBoxControl.SelectedItem; }
            set { ComboBoxControl.SelectedItem = value; }
        }

        public ComboBoxStyle DropDownStyle
        {
            get { return ComboBoxControl.DropDownStyle; }
            set { ComboBoxControl.DropDownStyle = value; }
        }

        public int DropDownWidth
        {
            get { return ComboBoxControl.DropDownWidth; }
            set { ComboBoxControl.DropDownWidth = value; }
        }

        public bool FormattingEnabled
        {
            get { return ComboBoxControl.FormattingEnabled; }
            set { ComboBoxControl.FormattingEnabled = value; }
        }

        /// <summary>
        /// Draws on the combo box's surface; the caller owns the returned Graphics and has to
        /// dispose it.
        /// </summary>
        public Graphics CreateGraphics()
        {
            return ComboBoxControl.CreateGraphics();
        }
    }

    /// <summary>
    /// A progress bar on a tool strip.
    /// </summary>
    public class ToolStripControlHostProgressBar : ToolStripControlHost
    {
        public ToolStripControlHostProgressBar()
            : base(new ProgressBar())
        {
        }

        public ProgressBar ProgressBarControl
        {
            get { return (ProgressBar)Control; }
        }

        public int Value
        {
            get { return ProgressBarControl.Value; }
            // ProgressBar.Value throws outside Minimum..Maximum, so the value is clamped first;
            // with Maximum 100, setting 150 shows 100 and setting -5 shows the minimum.
            set { ProgressBarControl.Value = Math.Max(ProgressBarControl.Minimum, Math.Min(ProgressBarControl.Maximum, value)); }
        }

        public int Maximum
        {
            get { return ProgressBarControl.Maximum; }
            set { ProgressBarControl.Maximum = value; }
        }

        public ProgressBarStyle Style
        {
            get { return ProgressBarControl.Style; }
            set { ProgressBarControl.Style = value; }
        }
    }

    /// <summary>
    /// A track bar on a tool strip that reports ValueChanged only once the user has let go of it
    /// (or a key changed it), not on every step of a drag.
    /// </summary>
    public class ToolStripControlHostAsynchronousTrackBar : ToolStripControlHost
    {
        /// <summary>
        /// True from mouse down to mouse up on the track bar; while it is true, value changes are
        /// not reported.
        /// </summary>
        private bool dragging;

        public ToolStripControlHostAsynchronousTrackBar()
            : base(new TrackBar())
        {
            // AutoSize is turned off so the set height of 24 pixels is kept instead of being
            // recomputed by the track bar.
            TrackBarControl.AutoSize = false;
            TrackBarControl.Height = 24;
            TrackBarControl.MouseDown += (sender, e) => dragging = true;
            // Releasing the mouse always reports once, even when the click left the value
            // unchanged.
            TrackBarControl.MouseUp += (sender, e) => { dragging = false; raiseValueChanged(); };
            // Keyboard and code changes arrive while no drag is under way and are reported at
            // once; steps during a drag are dropped and covered by the mouse-up report.
            TrackBarControl.ValueChanged += (sender, e) => { if (!dragging) raiseValueChanged(); };
        }

        public event EventHandler ValueChanged;

        public TrackBar TrackBarControl
        {
            get { return (TrackBar)Control; }
        }

        public int Value
        {
            get { return TrackBarControl.Value; }
            // TrackBar.Value also throws outside its range, hence the clamp; a value set this way
            // raises ValueChanged when no drag is under way.
            set { TrackBarControl.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        public int Minimum
        {
            get { return TrackBarControl.Minimum; }
            set { TrackBarControl.Minimum = value; }
        }

        public int Maximum
        {
            get { return TrackBarControl.Maximum; }
            set { TrackBarControl.Maximum = value; }
        }

        public int TickFrequency
        {
            get { return TrackBarControl.TickFrequency; }
            set { TrackBarControl.TickFrequency = value; }
        }

        private void raiseValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A fast level bar on a tool strip.
    /// </summary>
    public class TschProgressBarFastResponse : ToolStripControlHost
    {
        public TschProgressBarFastResponse()
            : base(new ProgressBarFastResponse())
        {
        }

        public int Percentage
        {
            get { return ((ProgressBarFastResponse)Control).Percentage; }
            // No clamp here: ProgressBarFastResponse keeps the value in 0..100 itself and skips
            // repainting when it is unchanged.
            set { ((ProgressBarFastResponse)Control).Percentage = value; }
        }
    }

    /// <summary>
    /// A picture button on a tool strip: an image (and optional text) that raises Click.
    /// </summary>
    public class TschPictureBoxButton : ToolStripControlHostBase
    {
        private readonly PictureBox pictureBox = new PictureBox();

        public TschPictureBoxButton()
        {
            pictureBox.Size = new Size(24, 24);
            pictureBox.Cursor = Cursors.Hand;
            // The picture box's Click goes through the item's OnClick, so the item raises Click
            // with itself as sender.
            pictureBox.Click += (sender, e) => OnClick(e);
            Add(pictureBox);
        }

        public PictureBox PictureBoxControl
        {
            get { return pictureBox; }
        }

        /// <summary>
        /// Overrides the tool strip item's Image and hands it to the 24 by 24 picture box, which
        /// shows it according to SizeMode.
        /// </summary>
        public override Image Image
        {
            get { return pictureBox.Image; }
            set { pictureBox.Image = value; }
        }

        public PictureBoxSizeMode SizeMode
        {
            get { return pictureBox.SizeMode; }
            set { pictureBox.SizeMode = value; }
        }
    }
}
