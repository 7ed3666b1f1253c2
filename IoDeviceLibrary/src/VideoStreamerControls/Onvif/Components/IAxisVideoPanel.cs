using VideoStreamerLibrary.Protocol.Axis;

namespace VideoStreamerControls.Onvif.Components
{
    /// <summary>
    /// Interface for panels that display Axis audio and video streams.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IAxisVideoPanel : IVideoPanel
    {
        #region Interface Properties

        /// <summary>
        /// Specifies whether audio in video streams is enabled
        /// </summary>
        bool AudioEnabled { get; set; }

        /// <summary>
        /// Specifies whether the Axis video context menu is enabled
        /// </summary>
        bool EnableContextMenu { get; set; }

        /// <summary>
        /// Specifies the media type being used in the Axis media stream
        /// </summary>
        MediaTypeStringType MediaType { get; set; }

        /// <summary>
        /// Specifies the UI mode to use in the Axis media stream
        /// </summary>
        UiModeStringType UIMode { get; set; }

        /// <summary>
        /// Text description of current status of the Axis video streamer
        /// </summary>
        string Status { get; }

        /// <summary>
        /// 32-bit numeric value associated with the preceding sentence, corresponding with a list of enumerated error constants in package, listed above in the topic. To find out what error corresponds a value, test it against each enumerated value using the bitwise AND operator. For example, to test whether ErrorCode holds AMC_E_HTTP_NOT_FOUND, use if((ErrorCode & AMC_E_HTTP_NOT_FOUND) != 0). Inspect both the sentence and the value when debugging. Additionally, the LogLevel tells how to interpret the numeric value.
        /// </summary>
        ErrorFlagsType ErrorCode { get; }

        /// <summary>
        /// Text string describing in more detail a complex error that can occur during initialization. This is not a section that is referenced by the application, but is displayed by the Axis media control.
        /// </summary>
        string ErrorInfo { get; }

        /// <summary>
        /// Text string that describes the overall status of the media control. For example, when the control is streaming, the text "Playing..." is displayed.
        /// </summary>
        string StatusInfoOld { get; }
        #endregion
    }
}
