/*
 * Shows one of two images and tool tips chosen by the boolean State, refreshing both whenever the
 * state or the image or text of either state is set. StateChanged is raised only when State really
 * changes, after the display has been refreshed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
    /// <summary>
    /// A picture box with two states: it shows TrueStateImage and TrueStateToolTipText while State
    /// is true, FalseStateImage and FalseStateToolTipText while it is false.
    /// </summary>
    public class PictureBoxBinaryState : PictureBox
    {
        /// <summary>
        /// Created with the control and disposed together with it in Dispose.
        /// </summary>
        private readonly ToolTip toolTip = new ToolTip();
        private bool state;
        private Image trueStateImage;
        private Image falseStateImage;
        private string trueStateToolTipText = string.Empty;
        private string falseStateToolTipText = string.Empty;

        public PictureBoxBinaryState()
        {
            // Zoom fits the image into the box while keeping its aspect ratio.
            SizeMode = PictureBoxSizeMode.Zoom;
        }

        public event EventHandler StateChanged;

        [DefaultValue(false)]
        public bool State
        {
            get { return state; }
            set
            {
                // Setting the value State already has does nothing, so StateChanged never fires
                // for a repeat.
                if (state == value)
                    return;
                state = value;
                // The display is refreshed before handlers run, so a handler already sees the new
                // image and tool tip.
                updateState();
                if (StateChanged != null)
                    StateChanged(this, EventArgs.Empty);
            }
        }

        public Image TrueStateImage
        {
            get { return trueStateImage; }
            // Setting the image of either state refreshes at once; setting the inactive state's
            // image just reassigns the current one.
            set { trueStateImage = value; updateState(); }
        }

        public Image FalseStateImage
        {
            get { return falseStateImage; }
            set { falseStateImage = value; updateState(); }
        }

        public string TrueStateToolTipText
        {
            get { return trueStateToolTipText; }
            // Null is stored as an empty string, so ToolTipText never returns null.
            set { trueStateToolTipText = value ?? string.Empty; updateState(); }
        }

        public string FalseStateToolTipText
        {
            get { return falseStateToolTipText; }
            set { falseStateToolTipText = value ?? string.Empty; updateState(); }
        }

        /// <summary>
        /// The tool tip text of the current state.
        /// </summary>
        public string ToolTipText
        {
            get { return state ? trueStateToolTipText : falseStateToolTipText; }
        }

        /// <summary>
        /// Nothing is shown until an image or text is set, because the constructor does not call
        /// this.
        /// </summary>
        private void updateState()
        {
            Image = state ? trueStateImage : falseStateImage;
            toolTip.SetToolTip(this, ToolTipText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
