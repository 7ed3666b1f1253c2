/*
 * Declares plain data holders for a device's status and configuration, grouped by area.
 * StatusStates holds version, time and mode strings plus one object each for stream status and for
 * network, streaming, audio, playlist, WLAN, control and security settings, and
 * ControlConfiguration in turn holds a SerialConfiguration. Every property has a private setter
 * and no class declares a constructor or method, so outside code cannot assign values through the
 * properties. Every class is marked ComVisible(false).
 */
namespace AudioStreamerLibrary.Protocol.Barix.Standard.HttpProtocol
{
    /// <summary>
    /// Keeps this type hidden from COM regardless of the assembly-level COM visibility setting.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class StatusStates
    {
        /// <summary>
        /// Version values are held as strings, so no numeric ordering or comparison of versions is
        /// built in.
        /// </summary>
        public string ServerVersion { get; private set; }
        public string HardwareVersion { get; private set; }
        public string CodecVersion { get; private set; }
        public string Mac { get; private set; }
        /// <summary>
        /// Ticks and Time are strings too, so any arithmetic on them requires parsing by the
        /// consumer.
        /// </summary>
        public string Ticks { get; private set; }
        public string Time { get; private set; }
        public string FirmwareVersion { get; private set; }
        public string WebApplicationVersion { get; private set; }
        public string BootloaderVersion { get; private set; }
        public string SetupVersion { get; private set; }
        public string SongVersion { get; private set; }
        public string XtVersion { get; private set; }
        public string Mode { get; private set; }
        public string Status { get; private set; }
        public string ViewPlaylist { get; private set; }
        public string Playlists { get; private set; }
        public string Song { get; private set; }

        /// <summary>
        /// The nested groups are reference types that default to null until assigned, so chained
        /// access such as StreamStatus.Bitrate needs a null check.
        /// </summary>
        public StreamStatus StreamStatus { get; private set; }
        public NetworkConfiguration NetworkConfiguration { get; private set; }
        public StreamingConfiguration StreamingConfiguration { get; private set; }
        public AudioConfiguration AudioConfiguration { get; private set; }
        public PlaylistConfiguration PlaylistConfiguration { get; private set; }
        public WlanConfiguration WlanConfiguration { get; private set; }
        public ControlConfiguration ControlConfiguration { get; private set; }
        public SecurityConfiguration SecurityConfiguration { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class StreamStatus
    {
        /// <summary>
        /// All stream figures are strings, including values that look numeric, such as bitrate and
        /// sample rate.
        /// </summary>
        public string Bitrate { get; private set; }
        public string SampleRate { get; private set; }
        public string ChannelMode { get; private set; }
        public string Extension { get; private set; }
        public string Emphasis { get; private set; }
        public string Crc { get; private set; }
        public string Admin { get; private set; }
        public string Media { get; private set; }
        public string Buf { get; private set; }
        public string Counter { get; private set; }
        public string Frm { get; private set; }
        public string Crcerr { get; private set; }
        public string QuasiPeakLeft { get; private set; }
        public string QuasiPeakRight { get; private set; }
        public string Ir { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class NetworkConfiguration
    {
        public string IpAddress { get; private set; }
        /// <summary>
        /// SonicIp is the only bool in this group. The address settings otherwise come in pairs of
        /// a configured value and a Current value.
        /// </summary>
        public bool SonicIp { get; private set; }
        public string CurrentIpAddress { get; private set; }
        public string Netmask { get; private set; }
        public string CurrentNetmask { get; private set; }
        public string Gateway { get; private set; }
        public string CurrentGateway { get; private set; }
        public string Dns1 { get; private set; }
        public string Dns2 { get; private set; }
        public string CurrentDns { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class StreamingConfiguration
    {
        /// <summary>
        /// Every streaming setting, including ports, timeouts and thresholds, is stored as a
        /// string, so any range check falls to whoever reads them.
        /// </summary>
        public string BootTarget { get; private set; }
        public string Mode { get; private set; }
        public string ServerIp { get; private set; }
        public string ServerPort { get; private set; }
        public string ServerPath { get; private set; }
        public string PlaylistlistPath { get; private set; }
        public string TcpStreamingListenPort { get; private set; }
        public string UdpStreamingListenPort { get; private set; }
        public string TcpPriorityStreamingListenPort { get; private set; }
        public string UdpPriorityStreamingListenPort { get; private set; }
        public string PriorityMessageMinimumVolume { get; private set; }
        public string RtpRxPort { get; private set; }
        public string RtpTxPort { get; private set; }
        public string SyncPort { get; private set; }
        public string TcpUdpThreshold { get; private set; }
        public string RtpStartThreshold { get; private set; }
        public string BufferUnderrunMode { get; private set; }
        public string BufferUnderrunTimeout { get; private set; }
        public string NumberOfReconnections { get; private set; }
        public string ConnectionTimeout { get; private set; }
        public string InitSequence { get; private set; }
        public string CodecClockOffset { get; private set; }
        public string FillBufferTime { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class AudioConfiguration
    {
        /// <summary>
        /// Mute and Lock are bools, while CurrentMute is a string. Volume, balance, bass, treble
        /// and loudness each have a configured value and a Current counterpart.
        /// </summary>
        public string Volume { get; private set; }
        public string Gain { get; private set; }
        public bool Mute { get; private set; }
        public bool Lock { get; private set; }
        public string CurrentVolume { get; private set; }
        public string CurrentMute { get; private set; }

        public string Balance { get; private set; }
        public string CurrentBalance { get; private set; }

        public string Bass { get; private set; }
        public string CurrentBass { get; private set; }

        public string Treble { get; private set; }
        public string CurrentTreble { get; private set; }

        public string Loudness { get; private set; }
        public string CurrentLoudness { get; private set; }

        public string OutputMode { get; private set; }
        public string Configuration { get; private set; }
        public string Store { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class PlaylistConfiguration
    {
        public string OwnName { get; private set; }
        /// <summary>
        /// The four switches are bools and default to false. The remaining playlist settings are
        /// strings.
        /// </summary>
        public bool Shuffle { get; private set; }
        public bool Repeat { get; private set; }
        public bool ShowCover { get; private set; }
        public bool WalkThroughPlaylists { get; private set; }
        public string InfoUpdateDelay { get; private set; }
        public string PlaylistPathMatchString { get; private set; }
        public string PlaylistPathSubstString { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class WlanConfiguration
    {
        /// <summary>
        /// The WLAN settings, including the key, are held as plain strings.
        /// </summary>
        public string Ssid { get; private set; }
        public string WlanMode { get; private set; }
        public string WepMode { get; private set; }
        public string WepKey { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class ControlConfiguration
    {
        public string UdpCommandPort { get; private set; }
        public string TcpCommandPort { get; private set; }
        public string WebServerPort { get; private set; }
        public string IrSource { get; private set; }
        public string IrGateway { get; private set; }
        public string IrPassthrough { get; private set; }
        /// <summary>
        /// Serial settings live in their own nested object, which defaults to null like the other
        /// groups.
        /// </summary>
        public SerialConfiguration SerialConfiguration { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class SerialConfiguration
    {
        /// <summary>
        /// Serial parameters such as baud rate, data bits and stop bits are strings, not numeric or
        /// enum types.
        /// </summary>
        public string BaudRate { get; private set; }
        public string DataBits { get; private set; }
        public string Parity { get; private set; }
        public string StopBits { get; private set; }
        public string FlowControl { get; private set; }
        public string LocalPort { get; private set; }
        public string Destination { get; private set; }
        public string RtsFunction { get; private set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class SecurityConfiguration
    {
        /// <summary>
        /// The password slots are plain string properties, four named by purpose and three numbered
        /// Password4 to Password6.
        /// </summary>
        public string PasswordTelnetSerialConfiguration { get; private set; }
        public string PasswordSaveConfiguration { get; private set; }
        public string PasswordViewConfiguration { get; private set; }
        public string PasswordControlCommand { get; private set; }
        public string Password4 { get; private set; }
        public string Password5 { get; private set; }
        public string Password6 { get; private set; }
        public string Licences { get; private set; }
    }
}
