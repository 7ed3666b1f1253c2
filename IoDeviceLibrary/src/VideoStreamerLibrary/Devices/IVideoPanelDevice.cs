using System;
using System.Runtime.InteropServices;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// Video Panel Device Interface Protocol
    /// </summary>
    [ComVisible(false)]
    public interface IVideoPanelDevice : IVideoStreamerDevice
    {
        #region Interface Events

        /// <summary>
        /// Raised when the video panel starts playing
        /// </summary>
        event EventHandler VideoPanelPlayEvent;

        /// <summary>
        /// Raised when the video panel stops playing
        /// </summary>
        event EventHandler VideoPanelStopEvent;

        #endregion

        #region Interface Properties

        /// <summary>
        /// Redeclared with "new" to add setters over the read-only members of IVideoStreamerDevice.
        /// Callers that hold the base interface still see only the getters, and an implementation
        /// must keep both declarations returning the same value.
        /// </summary>
        new bool IsPlaying { get; set; }

        new bool VideoPanelIsPlaying { get; set; }

        new bool MaintainAspectRatio { get; set; }

        new bool StretchToFit { get; set; }

        new bool ShowDebugCoordinates { get; set; }

        new bool RememberEachDeviceSettings { get; set; }

        new bool EnableStatusUpdates { get; set; }

        #endregion
    }
}
