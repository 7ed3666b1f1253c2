/*
 * Wraps a PictureBoxBinaryState in a ToolStripControlHost so a two-state picture button can sit on
 * a tool strip. Each property passes through to the hosted control. Whenever the state or one of
 * the two tooltip texts changes, the control's resulting ToolTipText is copied onto the item, so
 * the strip shows the tooltip of the current state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
    /// <summary>
    /// A tool strip item showing a PictureBoxBinaryState (e.g. a play/stop button).
    /// </summary>
    public class ToolStripControlHostPictureBoxBinaryState : ToolStripControlHost
    {
        public ToolStripControlHostPictureBoxBinaryState()
            : base(new PictureBoxBinaryState())
        {
            // The size is fixed at 24 by 24 on creation; the host takes its size from the hosted
            // control.
            PictureBoxBinaryStateControl.Size = new Size(24, 24);
            // Mono's host raises no Click for a click on the hosted control; it is forwarded.
            PictureBoxBinaryStateControl.Click += (sender, e) => OnClick(e);
        }

        /// <summary>
        /// The cursor over the hosted button.
        /// </summary>
        public Cursor Cursor
        {
            // Sets and reads the hosted control's cursor, not a cursor of the tool strip item.
            get { return Control.Cursor; }
            set { Control.Cursor = value; }
        }

        public PictureBoxBinaryState PictureBoxBinaryStateControl
        {
            // The cast always succeeds because the constructor hands the host a
            // PictureBoxBinaryState and Control is never replaced here.
            get { return (PictureBoxBinaryState)Control; }
        }

        public bool State
        {
            get { return PictureBoxBinaryStateControl.State; }
            set
            {
                PictureBoxBinaryStateControl.State = value;
                // The state is set first, so the copied tooltip is the one for the new state.
                ToolTipText = PictureBoxBinaryStateControl.ToolTipText;
            }
        }

        public Image TrueStateImage
        {
            get { return PictureBoxBinaryStateControl.TrueStateImage; }
            set { PictureBoxBinaryStateControl.TrueStateImage = value; }
        }

        public Image FalseStateImage
        {
            get { return PictureBoxBinaryStateControl.FalseStateImage; }
            set { PictureBoxBinaryStateControl.FalseStateImage = value; }
        }

        public string TrueStateToolTipText
        {
            get { return PictureBoxBinaryStateControl.TrueStateToolTipText; }
            // The item's tooltip is refreshed from the control after each text change, so a change
            // to the current state's text shows at once.
            set { PictureBoxBinaryStateControl.TrueStateToolTipText = value; ToolTipText = PictureBoxBinaryStateControl.ToolTipText; }
        }

        public string FalseStateToolTipText
        {
            get { return PictureBoxBinaryStateControl.FalseStateToolTipText; }
            set { PictureBoxBinaryStateControl.FalseStateToolTipText = value; ToolTipText = PictureBoxBinaryStateControl.ToolTipText; }
        }
    }
}
