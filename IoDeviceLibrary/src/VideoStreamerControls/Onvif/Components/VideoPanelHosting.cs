using System.Windows.Forms;

namespace VideoStreamerControls.Onvif.Components
{
    /// <summary>
    /// How the video window and the video tab show their video panel: filling them, with the
    /// picture zoomed to fit.
    /// </summary>
    internal static class VideoPanelHosting
    {
        /// <summary>
        /// Adds a new video panel to the host's controls and returns it.
        /// </summary>
        public static VideoPanelControl AddVideoPanel(Control host)
        {
            VideoPanelControl videoPanelControl = new VideoPanelControl();
            videoPanelControl.Dock = DockStyle.Fill;
            videoPanelControl.SizeMode = PictureBoxSizeMode.Zoom;
            host.Controls.Add(videoPanelControl);
            return videoPanelControl;
        }
    }
}
