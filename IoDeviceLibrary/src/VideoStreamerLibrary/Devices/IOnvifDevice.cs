using System.Drawing;
using System.Runtime.InteropServices;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// Onvif Video Streamer Device Interface Protocol
    /// </summary>
    [ComVisible(false)]
    public interface IOnvifDevice : IVideoStreamerDevice
    {
        #region Interface Properties

        /// <summary>
        /// Video resolution of the video stream
        /// </summary>
        Size VideoResolution { get; }

        /// <summary>
        /// Video panel display window aspect ratio: Width/Height
        /// </summary>
        double AspectRatio { get; }

        /// <summary>
        /// Frames per second being displayed
        /// </summary>
        double FramesPerSecond { get; }

        /// <summary>
        /// Initialized size of the video stream
        /// </summary>
        Size VideoSize { get; }

        /// <summary>
        /// Device User Name
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Device Password
        /// </summary>
        string Password { get; }

        #endregion
    }
}
