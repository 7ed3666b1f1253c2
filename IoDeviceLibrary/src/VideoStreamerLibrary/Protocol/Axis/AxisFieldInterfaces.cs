/*
 * Groups Axis media control settings into seven property-bag interfaces by area: audio, display,
 * media, motion detection, network, PTZ and status. Most members are read-write. Frame counts,
 * media URL, duration and status have only getters, so callers can read them but not assign them.
 * Enum-typed settings use the types declared alongside in this namespace.
 */
using System.Runtime.InteropServices;

namespace VideoStreamerLibrary.Protocol.Axis
{
    /// <summary>
    /// Axis Audio Fields
    /// </summary>
    [ComVisible(false)]
    public interface IAudioFieldsType
    {
        string AudioConfigURL { get; set; }

        string AudioReceiveURL { get; set; }

        string AudioTransmitURL { get; set; }

        bool AudioTransmitMute { get; set; }

        int AudioTransmitVolume { get; set; }
    }

    /// <summary>
    /// Axis Display Fields
    /// </summary>
    [ComVisible(false)]
    public interface IDisplayFieldsType
    {
        uint ButtonColor { get; set; }

        /// <summary>
        /// Typed as ClientOverlayType, whose values 1, 2 and 4 are separate bits, so
        /// overlay_crosshair | overlay_zoom stores 5.
        /// </summary>
        ClientOverlayType ClientOverlay { get; set; }

        bool EnableContextMenu { get; set; }

        bool EnableOverlays { get; set; }

        bool FullScreen { get; set; }

        bool MaintainAspectRatio { get; set; }

        /// <summary>
        /// A plain int, so it can hold any sum of PopupsType bits, e.g. login_dialog | no_video = 1
        /// + 4 = 5.
        /// </summary>
        int Popups { get; set; }

        bool ShowStatusBar { get; set; }

        bool ShowToolbar { get; set; }

        bool StretchToFit { get; set; }

        string ToolbarConfiguration { get; set; }

        UiModeStringType UIMode { get; set; }
    }

    /// <summary>
    /// Axis Media Fields
    /// </summary>
    [ComVisible(false)]
    public interface IMediaFieldsType
    {
        int AudioOnlyRTPDelay { get; set; }

        bool AutoStart { get; set; }

        /// <summary>
        /// Positions use ulong, so values beyond the 32-bit range fit; StartPosition64,
        /// StopPosition64 and Duration64 use the same 64-bit form.
        /// </summary>
        ulong CurrentPosition64 { get; set; }

        /// <summary>
        /// Getter only, as are FramesPerSecond, MediaURL and Duration64: they report state and
        /// cannot be assigned through this interface.
        /// </summary>
        int FramesDrawn { get; }

        int FramesPerSecond { get; }

        int H264RTPDelay { get; set; }

        int H264RTPDelayAudio { get; set; }

        H264VideoDecodingModeType H264VideoDecodingMode { get; set; }

        string MediaFile { get; set; }

        string MediaPassword { get; set; }

        MediaTypeStringType MediaType { get; set; }

        string MediaURL { get; }

        string MediaUsername { get; set; }

        int MPEG4RTPDelay { get; set; }

        int MPEG4RTPDelayAudio { get; set; }

        MPEG2VideoDecodingModeType MPEG2VideoDecodingMode { get; set; }

        MPEG4VideoDecodingModeType MPEG4VideoDecodingMode { get; set; }

        double PlaybackRate { get; set; }

        ulong StartPosition64 { get; set; }

        ulong StopPosition64 { get; set; }

        bool SynchronizeUsingRTCP { get; set; }

        bool Mute { get; set; }

        int Volume { get; set; }

        ulong Duration64 { get; }

        VideoRendererType VideoRenderer { get; set; }
    }

    /// <summary>
    /// Axis Motion Detection Fields
    /// </summary>
    [ComVisible(false)]
    public interface IMotionDetectionFieldsType
    {
        string MotionConfigURL { get; set; }

        string MotionDataURL { get; set; }
    }

    /// <summary>
    /// Axis Network Fields
    /// </summary>
    [ComVisible(false)]
    public interface INetworkFieldsType
    {
        int NetworkTimeout { get; set; }

        bool EnableReconnect { get; set; }
    }

    /// <summary>
    /// Axis PTZ Fields
    /// </summary>
    [ComVisible(false)]
    public interface IPtzFieldsType
    {
        string PTZControlURL { get; set; }

        bool EnableJoystick { get; set; }

        bool EnableAreaZoom { get; set; }

        bool OneClickZoom { get; set; }
    }

    /// <summary>
    /// Axis Status Fields
    /// </summary>
    [ComVisible(false)]
    public interface IStatusFieldsType
    {
        /// <summary>
        /// Read-only int; StatusType values are separate bits, so playing | recording reads as 2 +
        /// 8 = 10.
        /// </summary>
        int Status { get; }
    }
}
