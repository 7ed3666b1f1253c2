using System.Runtime.InteropServices;
using CommonControls.UserControls;
using VideoStreamerLibrary.Devices;

namespace VideoStreamerControls.Onvif.UserControls
{
    /// <summary>
    /// Common User Control Video Control Panel Interface
    /// </summary>
    [ComVisible(false)]
    public interface IVideoPanelUserControl : IDeviceUserControl
    {
        #region Interface Properties
        /// <summary>
        /// Device behind this user control. It is separate from
        /// IVideoStreamerUserControl.VideoStreamer, so a control can hold a panel device rather
        /// than a bare streamer.
        /// </summary>
        IVideoPanelDevice VideoPanel { get; set; }

        #endregion
    }
}
