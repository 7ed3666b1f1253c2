using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;
using ObneVex.Devices;
using VideoStreamerControls.Onvif.Components;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// One tile of the TELVOTEC list: the unit's video (or a still picture while no video plays)
    /// above its name, laid out by LayoutEngineTelvotecThumbnail at a 4:3 picture for the width
    /// of the list.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceThumbnail : DeviceThumbnail
    {
        private const string className = "TelvotecDeviceThumbnail";

        private const int LABEL_HEIGHT = 18;
        private const int DEFAULT_WIDTH = 160;

        private readonly LayoutEngineTelvotecThumbnail layoutEngine = new LayoutEngineTelvotecThumbnail();
        private readonly VideoPanelControl videoPanel;
        private readonly Label labelName;
        private ICommunicationsDevice device;

        public TelvotecDeviceThumbnail()
        {
            const string methodName = "::TelvotecDeviceThumbnail";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.SuspendLayout();
            this.PanelMain.Dock = DockStyle.None;

            this.videoPanel = new VideoPanelControl();
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.SizeMode = PictureBoxSizeMode.Zoom;
            this.videoPanel.BackColor = Color.Black;
            this.videoPanel.Click += new EventHandler(child_Click);
            this.PanelMain.Controls.Add(this.videoPanel);

            this.labelName = new Label();
            this.labelName.Name = "labelName";
            this.labelName.AutoSize = false;
            this.labelName.Height = LABEL_HEIGHT;
            this.labelName.TextAlign = ContentAlignment.MiddleCenter;
            this.labelName.Click += new EventHandler(child_Click);
            this.Controls.Add(this.labelName);

            this.Margin = new Padding(3);
            this.Padding = new Padding(2);
            this.ResumeLayout(false);
        }

        public override LayoutEngine LayoutEngine
        {
            get { return layoutEngine; }
        }

        /// <summary>
        /// The unit the tile stands for; its name goes under the picture and its video streamer
        /// feeds the picture.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ICommunicationsDevice Device
        {
            get { return device; }
            set
            {
                device = value;
                labelName.Text = (device == null) ? string.Empty : device.DeviceName;
                ITelvotecDevice telvotecDevice = device as ITelvotecDevice;
                videoPanel.VideoStreamer = (telvotecDevice == null) ? null : telvotecDevice.VideoStreamer;
                layoutEngine.VideoStreamerConnected = (videoPanel.VideoStreamer != null) && !videoPanel.VideoStreamer.NotConnected;
            }
        }

        /// <summary>
        /// Marks the tile of the selected unit.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Selected
        {
            get { return BorderStyle == BorderStyle.Fixed3D; }
            set { BorderStyle = value ? BorderStyle.Fixed3D : BorderStyle.None; }
        }

        /// <summary>
        /// The full width on offer (less the margins), with a 4:3 picture above the name.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            int width = proposedSize.Width - Margin.Horizontal;
            if (width <= 0)
            {
                width = DEFAULT_WIDTH;
            }
            int pictureWidth = width - Padding.Horizontal;
            return new Size(width, (pictureWidth * 3) / 4 + LABEL_HEIGHT + Padding.Vertical);
        }

        private void child_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }
    }
}
