using System;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.Components;

namespace CommonControls.UserControls.Map
{
    /// <summary>
    /// Base of the map controls: a panel with the map's picture (pictureBoxMapImage), its zoom,
    /// and a context menu that derived controls fill in ContextMenuStripUpdate.
    /// </summary>
    public class UserControlMapImage : UserControlBase
    {
        protected PictureBoxMapImage pictureBoxMapImage;

        public UserControlMapImage()
        {
            this.pictureBoxMapImage = new PictureBoxMapImage();
            this.SuspendLayout();
            this.pictureBoxMapImage.Name = "pictureBoxMapImage";
            this.PanelMain.AutoScroll = false;
            this.PanelMain.Controls.Add(this.pictureBoxMapImage);
            this.ContextMenuStrip = new ContextMenuStrip();
            this.pictureBoxMapImage.ContextMenuStrip = this.ContextMenuStrip;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The zoom step of the map's picture.
        /// </summary>
        public int ZoomLevel
        {
            get { return pictureBoxMapImage.ZoomLevel; }
            set { pictureBoxMapImage.ZoomLevel = value; }
        }

        /// <summary>
        /// Shows the map (null: an empty map).
        /// </summary>
        protected void InitializeProperties(MapProperties mapProperties)
        {
            pictureBoxMapImage.InitializeProperties(mapProperties ?? new MapProperties());
        }

        /// <summary>
        /// Rebuilds the context menu; derived controls add their items after calling the base.
        /// </summary>
        protected virtual void ContextMenuStripUpdate()
        {
            ContextMenuStrip.Items.Clear();
        }
    }
}
