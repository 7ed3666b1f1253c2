using CommonLibrary.LocalizedStrings;
using IoDeviceLibrary.Devices;
using ObneVex.Devices;
using System.Runtime.InteropServices;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// Ordinal values with none given explicitly, so the member order sets each value.
    /// </summary>
    [ComVisible(false)]
    public enum TelvotecAudioPatternTypes
    {
        [LocalizedDescription("TELVOTEC_AUDIO_PATTERN_TELVOTEC1000RX", typeof(DiscreteIoDescriptions))]
        FLAME_1000_RX,
        [LocalizedDescription("TELVOTEC_AUDIO_PATTERN_360", typeof(DiscreteIoDescriptions))]
        OMNIDIRECTIONAL,
        [LocalizedDescription("TELVOTEC_AUDIO_PATTERN_HORN", typeof(DiscreteIoDescriptions))]
        HORN
    }

    /// <summary>
    /// only used for setting up tree in user control config
    /// </summary>
    enum TelvotecEventTriggersType
    {
        /// <summary>
        /// Third level - playback initiated (IsRelative == false), playback stopped (IsRelative == true)
        /// </summary>
        Audio_playback_initiated,
        /// <summary>
        /// Third level - playback initiated (IsRelative == false), playback stopped (IsRelative == true)
        /// </summary>
        Audio_playback_stopped,
        /// <summary>
        /// Third Level, activated (IsRelative == false), deactivated (IsRelative == true)
        /// </summary>
        Input_activated,
        /// <summary>
        /// Third Level, activated (IsRelative == false), deactivated (IsRelative == true)
        /// </summary>
        Input_deactivated,
        /// <summary>
        /// Schedule has no third level described, unlike the other trigger members.
        /// </summary>
        Schedule,
        /// <summary>
        /// Third level - Activated (IsRelative == false), Deactivated (IsRelative == true)
        /// </summary>
        Fault_activated,
        /// <summary>
        /// Third level - Activated (IsRelative == false), Deactivated (IsRelative == true)
        /// </summary>
        Fault_deactivated,
        /// <summary>
        /// a message received on the udp CAP port
        /// </summary>
        CAP_Alert_message
    }
    /// <summary>
    /// shown as columns on the editor grid
    /// </summary>
    [ComVisible(false)]
    public enum CapAlertTriggerColumnsType
    {
        /// <summary>
        /// the CAP_ALert message top-level node
        /// </summary>
        CAP_Alert_Property_Name,
        /// <summary>
        /// instead of input # and input state
        /// </summary>
        Trigger_Value
    }
}
