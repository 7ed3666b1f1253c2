using System.Runtime.InteropServices;
using VideoStreamerLibrary.Protocol.Axis;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// Axis Video Panel Interface Protocol
    /// </summary>
    [ComVisible(false)]
    public interface IAxisPanel : IVideoPanelDevice
    {
        #region Interface Properties

        /// <summary>
        /// Axis Media Fields
        /// </summary>
        MediaFieldsType MediaFields { get; set; }

        /// <summary>
        /// Axis Display Fields
        /// </summary>
        DisplayFieldsType DisplayFields { get; set; }

        /// <summary>
        /// Axis Network Fields
        /// </summary>
        NetworkFieldsType NetworkFields { get; set; }

        /// <summary>
        /// Axis PTZ Fields
        /// </summary>
        PtzFieldsType PtzFields { get; set; }

        /// <summary>
        /// Axis Motion Detection Fields
        /// </summary>
        MotionDetectionFieldsType MotionDetectionFields { get; set; }

        /// <summary>
        /// Axis Status Fields
        /// </summary>
        StatusFieldsType StatusFields { get; set; }

        /// <summary>
        /// Axis Audio Fields
        /// </summary>
        AudioFieldsType AudioFields { get; set; }

        /// <summary>
        /// Show Status Bar State
        /// </summary>
        bool ShowStatusBar { get; set; }

        /// <summary>
        /// Show Toolbar State
        /// </summary>
        bool ShowToolbar { get; set; }

        /// <summary>
        /// Enable Context Menu State
        /// </summary>
        bool EnableContextMenu { get; set; }

        /// <summary>
        /// Axis Media Control Status Text
        /// </summary>
        string Status { get; set; }

        /// <summary>
        /// Audio Enabled State
        /// </summary>
        bool AudioEnabled { get; set; }

        /// <summary>
        /// Supported Media Types
        /// </summary>
        string[] SupportedMediaTypes { get; set; }

        /// <summary>
        /// Media Type
        /// </summary>
        MediaTypeStringType MediaType { get; set; }

        /// <summary>
        /// UI Mode
        /// </summary>
        UiModeStringType UiMode { get; set; }

        #endregion
    }
}
