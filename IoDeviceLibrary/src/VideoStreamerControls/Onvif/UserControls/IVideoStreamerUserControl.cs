using CommonControls.UserControls;
using System.Runtime.InteropServices;
using VideoStreamerLibrary.Devices;

namespace VideoStreamerControls.Onvif.UserControls
{
    /// <summary>
    /// Common User Control Video Control Panel Interface
    /// </summary>
    [ComVisible(false)]
    public interface IVideoStreamerUserControl : IDeviceUserControl
    {
        #region Interface Properties

        /// <summary>
        /// Onvif Digital Network Protocol
        /// </summary>
        IVideoStreamerDevice VideoStreamer { get; set; }

        #endregion
    }
}
