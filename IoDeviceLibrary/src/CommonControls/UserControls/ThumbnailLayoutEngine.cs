using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace CommonControls.UserControls
{
    /// <summary>
    /// Lays out one device thumbnail: its main panel above its label, and the picture in the main
    /// panel. The thumbnail's controls are sorted once per layout: a panel becomes PanelMain, a
    /// label LabelMain, a picture box goes to HandlePictureBoxControl and anything else to
    /// HandleOtherControl.
    /// </summary>
    public class ThumbnailLayoutEngine : LayoutEngine
    {
        protected Control Thumbnail { get; private set; }
        protected Control ParentPanelThumbnailLayoutMain { get; private set; }
        protected Panel PanelMain { get; set; }
        protected Label LabelMain { get; set; }
        protected PictureBox PictureBoxMain { get; set; }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            Control thumbnail = container as Control;
            if (thumbnail == null)
                return false;

            Thumbnail = thumbnail;
            ParentPanelThumbnailLayoutMain = thumbnail.Parent ?? thumbnail;
            foreach (Control control in thumbnail.Controls)
                sortControl(control);

            PerformLayout();
            return false;
        }

        protected virtual void PerformLayout()
        {
            LayoutThumbnail();
            LayoutPanelMain();
            LayoutPictureBox();
            LayoutLabel();
        }

        /// <summary>
        /// Sizes the thumbnail to its preferred size within its panel.
        /// </summary>
        protected virtual void LayoutThumbnail()
        {
            if (Thumbnail == null || !Thumbnail.AutoSize)
                return;
            Thumbnail.Size = Thumbnail.GetPreferredSize(ParentPanelThumbnailLayoutMain.ClientSize);
        }

        /// <summary>
        /// The main panel fills the thumbnail above the label.
        /// </summary>
        protected void LayoutPanelMain()
        {
            if (PanelMain == null || Thumbnail == null)
                return;
            int labelHeight = LabelMain != null && LabelMain.Visible ? LabelMain.Height : 0;
            Rectangle area = Thumbnail.DisplayRectangle;
            PanelMain.Bounds = new Rectangle(area.Left, area.Top, area.Width, Math.Max(0, area.Height - labelHeight));
        }

        /// <summary>
        /// The picture fills the main panel.
        /// </summary>
        protected void LayoutPictureBox()
        {
            if (PictureBoxMain == null || PanelMain == null)
                return;
            PictureBoxMain.Bounds = new Rectangle(Point.Empty, PanelMain.ClientSize);
        }

        /// <summary>
        /// The label spans the thumbnail's bottom.
        /// </summary>
        protected void LayoutLabel()
        {
            if (LabelMain == null || Thumbnail == null)
                return;
            Rectangle area = Thumbnail.DisplayRectangle;
            LabelMain.Bounds = new Rectangle(area.Left, area.Bottom - LabelMain.Height, area.Width, LabelMain.Height);
        }

        protected virtual void HandlePictureBoxControl(PictureBox control)
        {
            PictureBoxMain = control;
        }

        protected virtual void HandleOtherControl(Control control)
        {
        }

        private void sortControl(Control control)
        {
            if (control is Panel && PanelMain == null)
            {
                PanelMain = (Panel)control;
                foreach (Control child in control.Controls)
                    sortControl(child);
            }
            else if (control is Label)
                LabelMain = (Label)control;
            else if (control is PictureBox)
                HandlePictureBoxControl((PictureBox)control);
            else
                HandleOtherControl(control);
        }
    }
}
