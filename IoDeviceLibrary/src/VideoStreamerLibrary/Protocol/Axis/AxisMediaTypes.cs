/*
 * Declares the enumerations used by the Axis media control settings: overlays, decoding modes,
 * media and toolbar kinds, popups, recording and window flags, status bits and renderers. Many
 * values are single bits or non-overlapping bit ranges that can be combined with |. Only
 * StartRecordMediaFlagsType and UserWindowFlagsType carry [Flags], which controls whether ToString
 * names each set bit.
 */
using System;
using System.Runtime.InteropServices;

namespace VideoStreamerLibrary.Protocol.Axis
{
    /// <summary>
    /// Client Overlay Types
    /// </summary>
    [ComVisible(false)]
    public enum ClientOverlayType
    {
        overlay_crosshair = 1,
        overlay_vector = 2,
        overlay_zoom = 4
    }

    /// <summary>
    /// H.264 Video Decoding Mode Types
    /// </summary>
    [ComVisible(false)]
    public enum H264VideoDecodingModeType
    {
        /// <summary>
        /// Frame modes use the two low bits (0 or 3), quality levels 16, 20, 24 and 28 use bit
        /// values 4, 8 and 16, and no_frame_dropping uses 32. Because these ranges don't overlap,
        /// decode_all_frames | decoding_quality_high = 3 | 24 = 27 keeps both.
        /// </summary>
        decode_only_key_frames = 0,
        decode_all_frames = 3,
        decoding_quality_low = 16,
        decoding_quality_medium = 20,
        decoding_quality_high = 24,
        decoding_quality_dynamic = 28,
        no_frame_dropping = 32
    }

    /// <summary>
    /// MPEG-2 Video Decoding Mode Types
    /// </summary>
    [ComVisible(false)]
    public enum MPEG2VideoDecodingModeType
    {
        /// <summary>
        /// Frame modes sit in the low bits (0, 1, 3) and deinterlace at 0x10000, so decode_only_I |
        /// deinterlace = 0x10001.
        /// </summary>
        decode_all_frames = 0,
        decode_only_I = 1,
        decode_only_I_and_P_frames = 3,
        deinterlace = 0x10000
    }

    /// <summary>
    /// MPEG-4 Video Decoding Mode Types
    /// </summary>
    [ComVisible(false)]
    public enum MPEG4VideoDecodingModeType
    {
        /// <summary>
        /// Frame modes 0, 1 and 3 occupy the low bits; no_frame_dropping (32), deinterlace
        /// (0x10000) and video_deblock (0x20000) are separate bits, e.g. decode_all_frames |
        /// video_deblock = 0x20003.
        /// </summary>
        decode_only_I_frames = 0,
        decode_only_I_and_P_frames = 1,
        decode_all_frames = 3,
        no_frame_dropping = 32,
        deinterlace = 0x10000,
        video_deblock = 0x20000
    }

    /// <summary>
    /// Media Types
    /// </summary>
    [ComVisible(false)]
    public enum MediaTypeStringType
    {
        /// <summary>
        /// Member names are lowercase, so ToString gives text such as "h264" or "mpeg2_unicast".
        /// </summary>
        mjpeg = 0,
        mpeg4 = 1,
        h264 = 2,
        mpeg2_unicast = 3,
        mpeg2_multicast = 4
    }

    /// <summary>
    /// Popup Types
    /// </summary>
    [ComVisible(false)]
    public enum PopupsType
    {
        login_dialog = 1,
        messages = 2,
        no_video = 4,
        suppress_untrusted_certificate_alert = 8
    }

    /// <summary>
    /// Start Record Media Flags
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum StartRecordMediaFlagsType
    {
        /// <summary>
        /// [Flags] lets ToString name each set bit of a combination such as VIDEO | RECEIVED_AUDIO
        /// = 9.
        /// </summary>
        RECEIVED_AUDIO = 1,
        TRANSMITTED_AUDIO = 2,
        ENCODED_AUDIO = 4,
        VIDEO = 8,
        VIDEO_AUDIO = 16
    }

    /// <summary>
    /// Media Control Status Types
    /// </summary>
    [ComVisible(false)]
    public enum StatusType
    {
        /// <summary>
        /// not_initialized is zero, so HasFlag(StatusType.not_initialized) is true for every value;
        /// test it by equality with 0.
        /// </summary>
        not_initialized = 0,
        initialized = 1,
        playing = 2,
        paused = 4,
        recording = 8,
        opening = 16,
        reconnecting = 32,
        issuing_ptz_command = 512,
        extended_text = 1024,
        ptz_uimode_abs = 2048,
        ptz_uimode_rel = 4096,
        /// <summary>
        /// Bits 64 to 256 and 0x2000 to 0x8000 have no member.
        /// </summary>
        opening_receive_audio = 0x10000,
        opening_transmit_audio = 0x20000,
        receive_audio = 0x40000,
        transmit_audio = 0x80000,
        transmit_audio_file = 0x100000,
        recording_audio = 0x200000
    }

    /// <summary>
    /// Toolbar Configuration Types
    /// </summary>
    [ComVisible(false)]
    public enum ToolbarConfigurationStringType
    {
        audiocontrol = 0,
        Default = 1,
        mic = 2,
        micvolume = 3,
        mute = 4,
        play = 5,
        ptz = 6,
        rec = 7,
        fullscreen = 8,
        snapshot = 9,
        talk = 10,
        talklisten = 11,
        talklistenpush = 12,
        talkpush = 13,
        volume = 14
    }

    /// <summary>
    /// UI Mode Types
    /// </summary>
    [ComVisible(false)]
    public enum UiModeStringType
    {
        none = 0,
        ptz_absolute = 1,
        ptz_relative = 2,
        ptz_relative_no_cross = 3,
        ptz_user_setting = 4,
        MDConfig = 5
    }

    /// <summary>
    /// User Window Flags
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum UserWindowFlagsType
    {
        /// <summary>
        /// RESIZEABLE | MOVABLE | FILLED combine to 7.
        /// </summary>
        USER_WINDOW_PROPERTY_RESIZEABLE = 1,
        USER_WINDOW_PROPERTY_MOVABLE = 2,
        USER_WINDOW_PROPERTY_FILLED = 4,
        USER_WINDOW_PROPERTY_MAINTAIN_ASPECT_RATIO = 8,
        USER_WINDOW_PROPERTY_NOT_SELECTABLE = 16,
        USER_WINDOW_PROPERTY_PIXEL_COUNTER = 32,
        USER_WINDOW_HIDE_HEADER = 64
    }

    /// <summary>
    /// Video Renderer Types
    /// </summary>
    [ComVisible(false)]
    public enum VideoRendererType
    {
        /// <summary>
        /// Being 0, Video_Mixing_Renderer_7 is also the default value of an unset
        /// VideoRendererType.
        /// </summary>
        Video_Mixing_Renderer_7 = 0,
        Video_Mixing_Renderer_9 = 0x1000,
        Enhanced_Video_Renderer = 0x10000
    }
}
