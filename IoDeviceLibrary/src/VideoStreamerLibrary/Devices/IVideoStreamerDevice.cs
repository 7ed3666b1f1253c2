using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// Video Streamer Device Interface Protocol
    /// </summary>
    [ComVisible(false)]
    public interface IVideoStreamerDevice : INetworkDevice, ICommunicationsDevice, IXmlSerializable, IDisposable,
        IJsonSerializable, INotifyPropertyChanged
    {
        #region Interface Properties

        /// <summary>
        /// <c>true</c> when the video is playing
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// <c>true</c> when the video panel is playing
        /// </summary>
        bool VideoPanelIsPlaying { get; }

        /// <summary>
        /// Maintain the video aspect ratio when resizing
        /// </summary>
        bool MaintainAspectRatio { get; }

        /// <summary>
        /// Stretch the video to fit the panel
        /// </summary>
        bool StretchToFit { get; }

        /// <summary>
        /// Show the debug pixel coordinates over the video
        /// </summary>
        bool ShowDebugCoordinates { get; }

        /// <summary>
        /// Remember individual device settings flag
        /// </summary>
        bool RememberEachDeviceSettings { get; }

        /// <summary>
        /// Enable status updates from the video panels
        /// </summary>
        bool EnableStatusUpdates { get; }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Play and Stop start and stop the network stream. IsPlaying reports the result.
        /// </summary>
        void Play();

        void Stop();

        void Record();

        /// <summary>
        /// The properties above have no setters on this interface, so flags are changed only
        /// through these Set methods.
        /// </summary>
        void SetMaintainAspectRatioState(bool state);

        void SetStretchToFitState(bool state);

        void SetShowDebugCoordinatesState(bool state);

        void SetRememberEachDeviceSettingsState(bool state);

        void SetEnableStatusUpdatesState(bool state);

        #endregion
    }
}
