using System.Runtime.InteropServices;
using VideoStreamerLibrary.Protocol.Axis;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// Axis Video Streamer Device Interface Protocol
    /// </summary>
    [ComVisible(false)]
    public interface IAxisDevice : IVideoStreamerDevice
    {
        #region Interface Properties

        /// <summary>
        /// Axis Media Fields
        /// </summary>
        MediaFieldsType MediaFields { get; }

        /// <summary>
        /// Axis Display Fields
        /// </summary>
        DisplayFieldsType DisplayFields { get; }

        /// <summary>
        /// Axis Network Fields
        /// </summary>
        NetworkFieldsType NetworkFields { get; }

        /// <summary>
        /// Axis PTZ Fields
        /// </summary>
        PtzFieldsType PtzFields { get; }

        /// <summary>
        /// Axis Motion Detection Fields
        /// </summary>
        MotionDetectionFieldsType MotionDetectionFields { get; }

        /// <summary>
        /// Axis Status Fields
        /// </summary>
        StatusFieldsType StatusFields { get; }

        /// <summary>
        /// Axis Audio Fields
        /// </summary>
        AudioFieldsType AudioFields { get; }

        /// <summary>
        /// Supported Media Types
        /// </summary>
        string[] SupportedMediaTypes { get; }

        /// <summary>
        /// Media Type
        /// </summary>
        MediaTypeStringType MediaType { get; }

        /// <summary>
        /// UI Mode
        /// </summary>
        UiModeStringType UiMode { get; }

        /// <summary>
        /// Show Status Bar State
        /// </summary>
        bool ShowStatusBar { get; }

        /// <summary>
        /// Show Toolbar State
        /// </summary>
        bool ShowToolbar { get; }

        /// <summary>
        /// Axis Media Control Status Text
        /// </summary>
        string Status { get; }

        /// <summary>
        /// Audio Enabled State
        /// </summary>
        bool AudioEnabled { get; }

        /// <summary>
        /// Enable Context Menu State
        /// </summary>
        bool EnableContextMenu { get; }

        #endregion

        #region Interface Methods

        /// <summary>
        /// The properties on this interface are read-only, so each setting is changed through its
        /// matching Set method. Implementations may push the new value to the Axis media control.
        /// </summary>
        void SetMediaType(MediaTypeStringType type);

        void SetUiMode(UiModeStringType mode);

        void SetShowStatusBarState(bool state);

        void SetShowToolbarState(bool state);

        void SetAudioEnabledState(bool state);

        /// <summary>
        /// Replaces the whole field group in one call, not single fields within it.
        /// </summary>
        void SetMediaFields(MediaFieldsType fields);

        void SetDisplayFields(DisplayFieldsType fields);

        void SetNetworkFields(NetworkFieldsType fields);

        void SetPtzFields(PtzFieldsType fields);

        void SetMotionDetectionFields(MotionDetectionFieldsType fields);

        void SetAudioFields(AudioFieldsType fields);

        void SetEnableContextMenuState(bool state);

        #endregion
    }
}
