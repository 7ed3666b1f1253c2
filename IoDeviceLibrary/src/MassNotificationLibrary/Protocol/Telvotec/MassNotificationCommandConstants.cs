/*
 * Gathers the protocol's one-byte command codes under one set of names and exposes them again as
 * enums and under the simulator's names. Every value is copied from the COMMAND constant of a
 * command class or from another constant here. A code is therefore defined in exactly one place,
 * and a change there reaches all of these aliases at compile time.
 */
using System;
using MassNotificationLibrary.Protocol.Telvotec.Commands;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Command codes of the TELVOTEC mass notification protocol, one per command class (each class
    /// holds its own code as COMMAND).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class MassNotificationCommandConstants
    {
        /// <summary>
        /// Each initializer must be a compile-time constant, so the COMMAND member of every command
        /// class named here has to stay const; a static readonly field would not compile.
        /// </summary>
        public const byte COMMAND_CONNECT = Connect.COMMAND;
        public const byte COMMAND_DISCONNECT = Disconnect.COMMAND;
        public const byte COMMAND_CREDENTIALS = Credentials.COMMAND;
        public const byte COMMAND_SET_NETWORK_CONFIGURATION = SetNetworkConfiguration.COMMAND;
        public const byte COMMAND_GET_NETWORK_CONFIGURATION = GetNetworkConfiguration.COMMAND;
        public const byte COMMAND_SET_DATETIME = SetDatetime.COMMAND;
        public const byte COMMAND_RESET = Reset.COMMAND;
        public const byte COMMAND_QUIT = Quit.COMMAND;
        public const byte COMMAND_SET_AUDIOSTREAM_ENDPOINTS = SetAudioStreamEndpoints.COMMAND;
        public const byte COMMAND_GET_AUDIOSTREAM_ENDPOINTS = GetAudioStreamEndpoints.COMMAND;
        public const byte COMMAND_GET_STATUS = GetStatus.COMMAND;
        public const byte COMMAND_GET_STATUS_DETAILS = GetStatusDetails.COMMAND;
        public const byte COMMAND_SET_CONFIGURATION = SetConfiguration.COMMAND;
        public const byte COMMAND_GET_CONFIGURATION = GetConfiguration.COMMAND;
        public const byte COMMAND_GET_COMBINED_STATUS = GetCombinedStatus.COMMAND;
        public const byte COMMAND_SET_VOLUME = SetVolume.COMMAND;
        public const byte COMMAND_SET_MUTESTATE = SetMuteState.COMMAND;
        public const byte COMMAND_PLAY_AUDIOFILE_BY_NAME = PlayAudioFileByName.COMMAND;
        public const byte COMMAND_PLAY_AUDIOFILE_BY_KEY = PlayAudioFileByKey.COMMAND;
        public const byte COMMAND_STOP_PLAYBACK = StopPlayback.COMMAND;
        public const byte COMMAND_SET_PAUSESTATE = SetPauseState.COMMAND;
        public const byte COMMAND_PLAYTONE = PlayTone.COMMAND;
        public const byte COMMAND_SET_REPEATSTATE = SetRepeatState.COMMAND;
        public const byte COMMAND_SET_ENDPOINT_VOLUME = SetEndpointVolume.COMMAND;
        public const byte COMMAND_GET_FILE_INFO = GetFileInfo.COMMAND;
        public const byte COMMAND_GET_ALL_FILEINFO = GetAllFileInfo.COMMAND;
        public const byte COMMAND_GET_FREESPACE = GetFreespace.COMMAND;
        public const byte COMMAND_SAVE_FILE = SaveFile.COMMAND;
        public const byte COMMAND_REMOVE_FILE = RemoveFile.COMMAND;
        public const byte COMMAND_GET_LOGFILE = GetLogfile.COMMAND;
        public const byte COMMAND_UPDATE_FIRMNARE = UpdateFirmware.COMMAND;
        public const byte COMMAND_GET_AMPLIFIER_DETAILED_STATUS = GetAmplifierDetailedStatus.COMMAND;
        public const byte COMMAND_AMPLIFIER_POWER_CONTROL = AmplifierPowerControl.COMMAND;
        public const byte COMMAND_RUN_DEVICE_DIAGNOSTIC = RunDeviceDiagnostic.COMMAND;
        public const byte COMMAND_GET_BATTERY_DETAILED_STATUS = GetBatteryDetailedStatus.COMMAND;
        public const byte COMMAND_GET_POWER_MODULE_DETAILED_STATUS = GetPowerModuleDetailedStatus.COMMAND;
        /// <summary>
        /// The simulator answers this code with its stored CPU status.
        /// </summary>
        public const byte COMMAND_GET_CPU_DETAILED_STATUS = GetCpuDetailedStatus.COMMAND;
        public const byte COMMAND_GET_SATELLITE_TERMINAL_DETAILED_STATUS = GetSatelliteTerminalDetailedStatus.COMMAND;
        /// <summary>
        /// The simulator answers this code with the statistics of the host it runs on, and answers
        /// the interface variant below with one of the host's interfaces.
        /// </summary>
        public const byte COMMAND_GET_NETWORK_GLOBAL_STATISTICS = GetNetworkGlobalStatistics.COMMAND;
        public const byte COMMAND_GET_NETWORK_INTERFACE_STATISTICS = GetNetworkInterfaceStatistics.COMMAND;
        public const byte COMMAND_GET_CLIENT_LIST = GetClientList.COMMAND;
        public const byte COMMAND_GET_AVAILABILITY_STATISTICS = GetAvailabilityStatistics.COMMAND;
        /// <summary>
        /// The constant name ends in _DATA while the command class is
        /// GetSatelliteTerminalConfiguration; both stand for the same code.
        /// </summary>
        public const byte COMMAND_GET_SATELLITE_TERMINAL_CONFIGURATION_DATA = GetSatelliteTerminalConfiguration.COMMAND;
    }

    /// <summary>
    /// Command codes as they come back in response frames; a refused command comes back as
    /// NAK_COMMAND with the refused code in byte 4.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ResponseCommandCode : byte
    {
        /// <summary>
        /// Only these two replies are listed by name; because the enum's underlying type is byte, a
        /// received code can be cast to it directly.
        /// </summary>
        GET_AVAILABILITY_STATISTICS = MassNotificationCommandConstants.COMMAND_GET_AVAILABILITY_STATISTICS,
        GET_SATELLITE_TERMINAL_CONFIGURATION = MassNotificationCommandConstants.COMMAND_GET_SATELLITE_TERMINAL_CONFIGURATION_DATA,
        /// <summary>
        /// A response whose command byte is 0xF0 is a refusal, not the reply to any command listed
        /// above.
        /// </summary>
        NAK_COMMAND = 0xF0
    }

    /// <summary>
    /// Command codes of the network and audio stream commands, by name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum MassNotificationCommandCodeType : byte
    {
        /// <summary>
        /// Each member's value is the matching code above, so a byte from a frame can be cast to
        /// this enum and compared by name.
        /// </summary>
        GetNetworkConfiguration = MassNotificationCommandConstants.COMMAND_GET_NETWORK_CONFIGURATION,
        /// <summary>
        /// Its value is the code of SetAudioStreamEndpoints, even though the member is named
        /// SetAudioStreamSources.
        /// </summary>
        SetAudioStreamSources = MassNotificationCommandConstants.COMMAND_SET_AUDIOSTREAM_ENDPOINTS,
        GetAudioStreamEndpoints = MassNotificationCommandConstants.COMMAND_GET_AUDIOSTREAM_ENDPOINTS
    }

    /// <summary>
    /// The command codes the simulator answers, under the names the simulator uses.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EasternAcousticsMassNotificationCommands
    {
        /// <summary>
        /// Each of these repeats a code defined above under a second name; none of them adds a new
        /// code.
        /// </summary>
        public const byte EASTERN_ACOUSTICS_COMMAND_GET_STATUS = MassNotificationCommandConstants.COMMAND_GET_STATUS;
        public const byte EASTERN_ACOUSTICS_COMMAND_GET_STATUS_DETAILS = MassNotificationCommandConstants.COMMAND_GET_STATUS_DETAILS;
        public const byte EASTERN_ACOUSTICS_COMMAND_GET_CONFIGURATION = MassNotificationCommandConstants.COMMAND_GET_CONFIGURATION;
        public const byte EASTERN_ACOUSTICS_COMMAND_GET_FREE_SPACE = MassNotificationCommandConstants.COMMAND_GET_FREESPACE;
        public const byte EASTERN_ACOUSTICS_COMMAND_GET_ALL_FILE_INFO = MassNotificationCommandConstants.COMMAND_GET_ALL_FILEINFO;
        public const byte EASTERN_ACOUSTICS_COMMAND_SET_MUTE = MassNotificationCommandConstants.COMMAND_SET_MUTESTATE;
        /// <summary>
        /// Starting playback maps to the play-by-name command, not to play-by-key.
        /// </summary>
        public const byte EASTERN_ACOUSTICS_COMMAND_START_PLAYBACK = MassNotificationCommandConstants.COMMAND_PLAY_AUDIOFILE_BY_NAME;
        public const byte EASTERN_ACOUSTICS_COMMAND_STOP_PLAYBACK = MassNotificationCommandConstants.COMMAND_STOP_PLAYBACK;
        public const byte EASTERN_ACOUSTICS_COMMAND_SET_VOLUME = MassNotificationCommandConstants.COMMAND_SET_VOLUME;
        /// <summary>
        /// The repeat trigger prompt name maps to the SET_REPEATSTATE code.
        /// </summary>
        public const byte EASTERN_ACOUSTICS_COMMAND_SET_REPEAT_TRIGGER_PROMPT = MassNotificationCommandConstants.COMMAND_SET_REPEATSTATE;
        public const byte EASTERN_ACOUSTICS_COMMAND_GET_AMPLIFIER_DETAILED_STATUS = MassNotificationCommandConstants.COMMAND_GET_AMPLIFIER_DETAILED_STATUS;
    }

    /// <summary>
    /// Framing bytes of the protocol.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum EasternAcousticsProtocolSpecialCharacters : byte
    {
        /// <summary>
        /// The byte that opens every frame; the simulator's IsStartOfMessage tests incoming bytes
        /// against the same START_OF_MESSAGE constant.
        /// </summary>
        STX = MassNotificationConstants.START_OF_MESSAGE
    }
}
