/*
 * Drives a mass notification unit over a framed binary protocol. Public methods and property
 * setters only queue command objects with AddCommandToTransmitQueue; the stored state changes only
 * when replies come back. Replies to queued commands enter through
 * ProcessReceivedMessage(IDeviceCommand), and frames found in raw data enter through
 * ProcessUnsolicitedResponse. Both end in the switch of ProcessReceivedMessage(response, command),
 * which stores configuration, status, details, file lists and other reports, and raises
 * PropertyChanged for them and for the properties derived from them. Startup runs in order:
 * StartupQuery asks for the configuration; the first reply sets StartupComplete and queues the
 * first status, details, file list and free-space queries; only after that does the status timer
 * poll. InitializeProperties must run before the getters that dereference the lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;

using IoDeviceLibrary.Protocol;

using MassNotificationLibrary.Protocol.Teensy.Apb.Responses;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;

namespace MassNotificationLibrary.Devices
{
    /// <summary>
    /// A TELVOTEC mass notification unit driven over its binary control protocol (start byte, command
    /// code, little-endian length, payload, checksum). The port (socket, serial line, DTMF channel) is
    /// chosen by the derived classes; this class queues the commands and keeps the unit's state from
    /// the replies: configuration, status, status details, amplifiers, files, CPU, power module and
    /// satellite terminal.
    /// </summary>
    [ComVisible(false)]
    public class TelvotecMassNotificationDevice : ControlInterfaceDevice, IMassNotificationDevice
    {
        #region Constants

        /// <summary>
        /// Prefix of every trace and exception message this class writes.
        /// </summary>
        private const string className = "TelvotecMassNotificationDevice";

        /// <summary>
        /// Applied by InitializeProperties only when DeviceDescription is still empty, so a
        /// description already loaded is kept.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "TELVOTEC Mass Notification Device";

        /// <summary>
        /// Attenuation range of the unit in dB: 0 is full volume, -103 the quietest setting.
        /// </summary>
        public const int GAIN_MAXIMUM = 0;
        /// <summary>
        /// These seed gainMaximum and gainMinimum in InitializeProperties. The GainMaximum and
        /// GainMinimum setters can change the working range later; by default VolumePercentage
        /// scales over this 103 dB span.
        /// </summary>
        public const int GAIN_MINIMUM = -103;

        /// <summary>
        /// SPL at one meter for 100 % and 0 % volume; GetSpl interpolates linearly between them, so
        /// 50 % gives 50 + 0.5 × 103 = 101.5 dB.
        /// </summary>
        public const double MAXIMUM_SPL_AT_1_METER_DB = 153.0;
        public const double MINIMUM_SPL_AT_1_METER_DB = 50.0;

        /// <summary>
        /// Copied into FtpPort, TelnetPort and RapidStatusTimerInterval by InitializeProperties;
        /// the interval is in milliseconds, as for the status timer.
        /// </summary>
        public const int DEFAULT_FTP_PORT = 21;
        public const int DEFAULT_TELNET_PORT = 23;
        public const double DEFAULT_RAPID_STATUS_TIMER_INTERVAL = 1000.0;

        #endregion Constants

        #region Private Members

        /// <summary>
        /// Stays null until the first configuration reply. IsConfigurable, SerialNumber,
        /// DriversMuted and the version parts test it for null rather than reading an empty
        /// instance.
        /// </summary>
        private ConfigurationType configuration;
        /// <summary>
        /// Replaced whole by every status-bearing reply. AudioActive, Mute, Repeat, Gain,
        /// EndpointVolume and FaultActive all read from it, so they change together.
        /// </summary>
        private StatusType status;
        /// <summary>
        /// Supplies AmplifierCount and DriverCount, which size the fault masks and the amplifier
        /// details list.
        /// </summary>
        private StatusDetailsType statusDetails;
        private CombinedStatusType combinedStatus;
        private AudioFilePlaybackStatusType audioFilePlaybackStatus;
        /// <summary>
        /// Indexed by 0-based amplifier number. setAmplifierDetailsStatus grows it, and
        /// updateAmplifierDetailsList rebuilds it when the reported amplifier count changes.
        /// </summary>
        private List<GenericAmplifierDetailsType> amplifierDetailsList;
        /// <summary>
        /// Replaced by a whole file list reply, or patched by a single file info reply matched on
        /// Key.
        /// </summary>
        private List<AudioFileInfoType> remoteAudioFiles;
        private long freeSpace;
        private CpuDetailedStatusType cpuDetailedStatus;
        private IPowerModuleDetailedStatusType powerModuleDetailedStatus;
        private SatelliteTerminalDetailedStatusType satelliteTerminalDetailedStatus;
        private SatelliteTerminalConfigurationType satelliteTerminalConfiguration;
        private FileTransferStatusType fileTransferStatus;
        /// <summary>
        /// Working limits for Gain and EndpointVolume (−103..0 dB and 0..100 after
        /// InitializeProperties); both setters clamp into them before a command is built.
        /// </summary>
        private int gainMaximum;
        private int gainMinimum;
        private int endpointVolumeMaximum;
        private int endpointVolumeMinimum;
        /// <summary>
        /// Set by UpdateFirmware; cleared when the unit acknowledges or refuses the UpdateFirmware
        /// command. No other path clears it.
        /// </summary>
        private bool updatingFirmware;
        private string updatingFirmwarePath;
        private string updatingFirmwareVersion;
        /// <summary>
        /// Hold the names of the command types used for routine and detailed status polling. These
        /// readonly lists are only cleared and refilled, so the read-only wrappers handed out stay
        /// current.
        /// </summary>
        private readonly List<string> statusQueries = new List<string>();
        private readonly List<string> detailedStatusQueries = new List<string>();

        #endregion Private Members

        #region Construction

        /// <summary>
        /// Sets no state; every field gets its value in InitializeProperties.
        /// </summary>
        public TelvotecMassNotificationDevice()
        {
            string methodName = "::TelvotecMassNotificationDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);
        }

        #endregion Construction

        #region IMassNotifier

        [XmlIgnore]
        public virtual ConfigurationType Configuration
        {
            get { return configuration; }
            // Raises only "Configuration". SerialNumber and DriversMuted derive from it and are
            // raised separately, in ProcessGetConfigurationResponse.
            protected set
            {
                configuration = value;
                OnPropertyChanged("Configuration");
            }
        }

        [XmlIgnore]
        public int AmplifierCount
        {
            // 0 while no details are held; updateAmplifierDetailsList and AmpsFaulted size
            // themselves from this value.
            get { return (statusDetails == null) ? 0 : statusDetails.AmplifierCount; }
        }

        [XmlIgnore]
        public int DriverCount
        {
            get { return (statusDetails == null) ? 0 : statusDetails.DriverCount; }
        }

        /// <summary>
        /// The status the unit last reported (every acknowledgement of a playback, volume, mute or
        /// repeat command carries it as well).
        /// </summary>
        [XmlIgnore]
        public virtual StatusType Status
        {
            get { return status; }
            protected set
            {
                // AudioActive is read before and after the swap, so AudioActive and
                // RemotePlaybackActive are raised only on an actual change, e.g. false → true when
                // playback starts.
                bool wasActive = AudioActive;
                status = value;
                OnPropertyChanged("Status");
                if (wasActive != AudioActive)
                {
                    OnPropertyChanged("AudioActive");
                    OnPropertyChanged("RemotePlaybackActive");
                }
            }
        }

        [XmlIgnore]
        public StatusDetailsType StatusDetails
        {
            get { return statusDetails; }
            protected set
            {
                statusDetails = value;
                OnPropertyChanged("StatusDetails");
            }
        }

        [XmlIgnore]
        public AudioFilePlaybackStatusType AudioFilePlaybackStatus
        {
            get { return audioFilePlaybackStatus; }
            set
            {
                audioFilePlaybackStatus = value;
                OnPropertyChanged("AudioFilePlaybackStatus");
            }
        }

        /// <summary>
        /// Reads the repeat flag of the last status; setting it sends SetRepeatState.
        /// </summary>
        [XmlIgnore]
        public virtual bool Repeat
        {
            get { return (status != null) && status.StatusFlags.RepeatEnabled; }
            set
            {
                string methodName = "::Repeat.set";
                Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

                // Only queues the command and raises at once. The getter still shows the old flag
                // until the acknowledgement replaces Status; that handler raises Repeat again.
                AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetRepeatState(value));
                OnPropertyChanged("Repeat");
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<GenericAmplifierDetailsType> AmplifierDetailsList
        {
            // Requires the list created by InitializeProperties. The wrapper follows the list it
            // was taken from; a rebuild assigns a new list, so a wrapper held earlier keeps
            // showing the old entries.
            get { return amplifierDetailsList.AsReadOnly(); }
        }

        [XmlIgnore]
        public long FreeSpace
        {
            get { return freeSpace; }
        }

        [XmlIgnore]
        public IPowerModuleDetailedStatusType PowerModuleDetailedStatus
        {
            get { return powerModuleDetailedStatus; }
        }

        [XmlIgnore]
        public CpuDetailedStatusType CpuDetailedStatus
        {
            get { return cpuDetailedStatus; }
        }

        [XmlIgnore]
        public SatelliteTerminalDetailedStatusType SatelliteTerminalDetailedStatus
        {
            get { return satelliteTerminalDetailedStatus; }
        }

        [XmlIgnore]
        public SatelliteTerminalConfigurationType SatelliteTerminalConfiguration
        {
            get { return satelliteTerminalConfiguration; }
        }

        [XmlIgnore]
        public CombinedStatusType CombinedStatus
        {
            get { return combinedStatus; }
        }

        /// <summary>
        /// Volume of the unit's audio endpoint, bounded by EndpointVolumeMinimum and
        /// EndpointVolumeMaximum; setting it sends SetEndpointVolume.
        /// </summary>
        [XmlIgnore]
        public int EndpointVolume
        {
            // 0 until a status exists. A new value shows only after a reply carrying the new
            // status replaces Status.
            get { return (status == null) ? 0 : status.EndpointVolume; }
            set
            {
                // Clamped to the endpoint limits before queuing: with the defaults, 150 → 100 and
                // −5 → 0.
                int volume = Math.Max(endpointVolumeMinimum, Math.Min(endpointVolumeMaximum, value));
                AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetEndpointVolume(volume));
            }
        }

        [XmlIgnore]
        public int EndpointVolumeMaximum
        {
            get { return endpointVolumeMaximum; }
            set { endpointVolumeMaximum = value; OnPropertyChanged("EndpointVolumeMaximum"); }
        }

        [XmlIgnore]
        public int EndpointVolumeMinimum
        {
            get { return endpointVolumeMinimum; }
            set { endpointVolumeMinimum = value; OnPropertyChanged("EndpointVolumeMinimum"); }
        }

        [XmlIgnore]
        public string SerialNumber
        {
            // Empty string until the first configuration reply arrives.
            get { return (configuration == null) ? string.Empty : configuration.SerialNumber; }
        }

        [XmlIgnore]
        public bool AudioActive
        {
            get { return (status != null) && status.StatusFlags.AudioActive; }
        }

        [XmlIgnore]
        public BitMask32 DriversMuted
        {
            // The same mask SetDriverMuteState writes, where a set bit mutes that driver; 0 before
            // any configuration.
            get { return (BitMask32)((configuration == null) ? 0u : configuration.DriverMuteMask); }
        }

        /// <summary>
        /// The drivers the last status details report as working.
        /// </summary>
        [XmlIgnore]
        public BitMask32 DriversActive
        {
            // A set bit in DriverStatus marks a faulted driver, so the active drivers are its
            // complement within the driver mask. With 3 drivers and DriverStatus 0b010 the result
            // is 0b111 & ~0b010 = 0b101.
            get { return (statusDetails == null) ? (BitMask32)0u : (BitMask32)(allDrivers & ~(uint)statusDetails.DriverStatus); }
        }

        /// <summary>
        /// The mask of the unit's DriverCount drivers.
        /// </summary>
        private uint allDrivers
        {
            // The 32 test is needed because C# masks a uint shift count to five bits: 1u << 32
            // gives 1, and the mask would become 0. With 3 drivers, (1 << 3) − 1 = 0b111.
            get { return (DriverCount >= 32) ? uint.MaxValue : ((1u << DriverCount) - 1u); }
        }

        #endregion IMassNotifier

        #region IMassNotificationDevice

        [XmlIgnore]
        public bool IsConfigurable
        {
            // Needs both a finished startup and a stored configuration; both come from the first
            // configuration reply.
            get { return StartupComplete && (configuration != null); }
        }

        /// <summary>
        /// 1000 ms after InitializeProperties.
        /// </summary>
        [XmlIgnore]
        public double RapidStatusTimerInterval { get; set; }

        /// <summary>
        /// What the unit is playing from, as the playback statistics name it.
        /// </summary>
        public string AudioPlaybackStatisticsSource { get; protected set; }

        public int FtpPort { get; set; }

        public int TelnetPort { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// True while the unit reports any fault.
        /// </summary>
        [XmlIgnore]
        public bool FaultActive
        {
            // Any nonzero raw fault word counts as a fault; false while there is no status.
            get { return (status != null) && (status.DeviceFaults.DeviceFaultsRaw != 0); }
        }

        [XmlIgnore]
        public ReadOnlyCollection<string> StatusQueries
        {
            get { return statusQueries.AsReadOnly(); }
        }

        [XmlIgnore]
        public ReadOnlyCollection<string> DetailedStatusQueries
        {
            get { return detailedStatusQueries.AsReadOnly(); }
        }

        /// <summary>
        /// The drivers reported but not working, within DriverCount.
        /// </summary>
        [XmlIgnore]
        public BitMask32 DriversFaulted
        {
            get
            {
                if (statusDetails == null) return (BitMask32)0u;
                // Bits above DriverCount are dropped: with 2 drivers and DriverStatus 0b110 the
                // result is 0b10.
                return (BitMask32)(allDrivers & (uint)statusDetails.DriverStatus);
            }
        }

        /// <summary>
        /// The amplifiers reported but not working, within AmplifierCount.
        /// </summary>
        [XmlIgnore]
        public BitMask16 AmpsFaulted
        {
            get
            {
                if (statusDetails == null) return (BitMask16)(ushort)0;
                // Counts of 16 or more give all 16 bits. With 3 amplifiers the mask is 0b111, and
                // AmplifierStatus bits above it are dropped.
                uint all = (AmplifierCount >= 16) ? 0xFFFFu : ((1u << AmplifierCount) - 1u);
                return (BitMask16)(ushort)(all & (uint)(ushort)statusDetails.AmplifierStatus);
            }
        }

        [XmlIgnore]
        public bool UpdatingFirmware
        {
            get { return updatingFirmware; }
        }

        [XmlIgnore]
        public string UpdatingFirmwarePath
        {
            get { return updatingFirmwarePath; }
        }

        [XmlIgnore]
        public string UpdatingFirmwareVersion
        {
            get { return updatingFirmwareVersion; }
        }

        /// <summary>
        /// Sends the name exactly as given, without checking it against RemoteAudioFiles;
        /// PlayRemoteFile is the entry point that does that lookup.
        /// </summary>
        public void PlayRemoteAudioFileByName(string fileName)
        {
            string methodName = "::PlayRemoteAudioFileByName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.PlayAudioFileByName(fileName));
        }

        /// <summary>
        /// The frequency goes into the command unchanged. Like the other playback commands, the
        /// reply is an extended acknowledgement that refreshes Status.
        /// </summary>
        public void PlayTone(ushort frequency)
        {
            string methodName = "::PlayTone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.PlayTone(frequency));
        }

        /// <summary>
        /// Sends the key as given; the reply updates Status like the other playback commands.
        /// </summary>
        public void PlayRemoteAudioFileByKey(string fileKey)
        {
            string methodName = "::PlayRemoteAudioFileByKey";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.PlayAudioFileByKey(fileKey));
        }

        /// <summary>
        /// Stops the file or tone the unit is playing.
        /// </summary>
        public virtual void Stop()
        {
            string methodName = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // The acknowledgement carries the status, so AudioActive drops once the reply arrives,
            // not when this returns.
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.StopPlayback());
        }

        public virtual void Reset()
        {
            string methodName = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Nothing is cleared locally; the state is updated only from the unit's later replies.
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.Reset());
        }

        public void RunDeviceDiagnostic(DeviceIndicatorType device)
        {
            string methodName = "::RunDeviceDiagnostic";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.RunDeviceDiagnostic(device));
        }

        /// <summary>
        /// Switches the amplifiers whose bits are set on and the others off.
        /// </summary>
        public void SetDevicePower(BitFlag16 device)
        {
            string methodName = "::SetDevicePower";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // The flag goes through ushort into a 16-bit mask, so each set bit maps to the
            // amplifier of the same index; bits 0 and 2 address amplifiers 0 and 2.
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.AmplifierPowerControl(new BitMask16((ushort)device)));
        }

        /// <summary>
        /// Each query only queues a request. The matching case in ProcessReceivedMessage(response,
        /// command) stores the reply and raises the property change.
        /// </summary>
        public void QueryConfiguration()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetConfiguration());
        }

        public virtual void QueryStatus()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetStatus());
        }

        public void QueryStatusDetails()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetStatusDetails());
        }

        public void QueryFileInfo(string fileKey)
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetFileInfo(fileKey));
        }

        public void QueryAllFileInfo()
        {
            // Uses the same false argument that the reply parser GetAllFileInfo(response, false)
            // is given.
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetAllFileInfo(false));
        }

        public void QueryFreespace()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetFreespace());
        }

        /// <summary>
        /// amplifierNumber is 0-based; updateAmplifierDetailsList passes 0 to AmplifierCount − 1.
        /// </summary>
        public void QueryAmplifierDetails(int amplifierNumber)
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetAmplifierDetailedStatus(amplifierNumber));
        }

        public void QueryPowerModuleDetailedStatus()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetPowerModuleDetailedStatus());
        }

        public void QueryCpuDetailedStatus()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetCpuDetailedStatus());
        }

        public void QuerySatelliteTerminalDetailedStatus()
        {
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.GetSatelliteTerminalDetailedStatus());
        }

        /// <summary>
        /// Sends the new configuration, then reads it back.
        /// </summary>
        public void UpdateConfiguration(UpdateConfigurationEventArgs e)
        {
            string methodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Queued before the read-back so the unit applies the change first. Both replies set
            // Configuration, and only the read-back also raises SerialNumber and DriversMuted.
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetConfiguration(e));
            QueryConfiguration();
        }

        /// <summary>
        /// Sends a configuration update that changes only the serial number.
        /// </summary>
        public void UpdateSerialNumber(string serialNumber)
        {
            string methodName = "::UpdateSerialNumber";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Only the serial number arguments are named; every other field of the update keeps
            // the constructor's defaults.
            UpdateConfiguration(new UpdateConfigurationEventArgs(updateSerialNumber: true, serialNumber: serialNumber));
        }

        /// <summary>
        /// Sends a configuration update that changes only the driver mute mask (a set bit mutes that driver).
        /// </summary>
        public void SetDriverMuteState(BitMask32 muteBits)
        {
            string methodName = "::SetDriverMuteState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // The mask goes into the update unchanged through its uint value, so bit n is driver
            // n.
            UpdateConfiguration(new UpdateConfigurationEventArgs(updateDriverMuteMask: true, driverMuteMask: (uint)muteBits));
        }

        /// <summary>
        /// Starts a firmware update from the given file; UpdatingFirmware stays true until the unit
        /// answers the command.
        /// </summary>
        public void UpdateFirmware(string path)
        {
            string methodName = "::UpdateFirmware";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // State is stored and raised before the command is queued, so listeners see the update
            // as started. The version is the file name without extension: a path ending in
            // fw_2.1.bin gives fw_2.1.
            updatingFirmware = true;
            updatingFirmwarePath = path;
            updatingFirmwareVersion = System.IO.Path.GetFileNameWithoutExtension(path);
            OnPropertyChanged("UpdatingFirmware");
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.UpdateFirmware());
        }

        /// <summary>
        /// The mass notification protocol has no command that deletes the unit's configuration file.
        /// </summary>
        public void DeleteConfigFile()
        {
            string methodName = "::DeleteConfigFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Always throws, after tracing the call.
            throw new NotSupportedException(className + methodName + ": not supported by the mass notification protocol");
        }

        /// <summary>
        /// True when the amplifier (0-based) is reported as working.
        /// </summary>
        public virtual bool IsAmplifierOn(byte ampIndex)
        {
            // Indexes of 16 and above cannot appear in the 16-bit status, so they report off. A
            // clear bit means working: AmplifierStatus 0b0100 gives amplifiers 0 and 1 on and 2
            // off.
            if (statusDetails == null || ampIndex >= 16) return false;
            return (((ushort)statusDetails.AmplifierStatus >> ampIndex) & 1) == 0;
        }

        #endregion IMassNotificationDevice

        #region IAudioAmplifierDevice

        /// <summary>
        /// Attenuation in dB from full volume; setting it sends SetVolume, limited to
        /// [GainMinimum, GainMaximum].
        /// </summary>
        [XmlIgnore]
        public int Gain
        {
            // Reports the quietest setting while there is no status; otherwise the attenuation
            // last reported.
            get { return (status == null) ? gainMinimum : status.Attenuation; }
            set
            {
                // Clamped, then narrowed to sbyte, which holds the default range −103..0: 10 → 0
                // and −200 → −103.
                int attenuation = Math.Max(gainMinimum, Math.Min(gainMaximum, value));
                AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetVolume((sbyte)attenuation));
            }
        }

        [XmlIgnore]
        public int GainMaximum
        {
            get { return gainMaximum; }
            // Changing a limit sends nothing; it only affects later clamping and the
            // VolumePercentage scale.
            set { gainMaximum = value; OnPropertyChanged("GainMaximum"); }
        }

        [XmlIgnore]
        public int GainMinimum
        {
            get { return gainMinimum; }
            set { gainMinimum = value; OnPropertyChanged("GainMinimum"); }
        }

        /// <summary>
        /// The gain as a percentage of [GainMinimum, GainMaximum]; setting it is limited by
        /// VolumePercentageLimit.
        /// </summary>
        [XmlIgnore]
        public double VolumePercentage
        {
            get
            {
                // Equal limits would divide by zero, so 0 % is returned.
                if (gainMaximum == gainMinimum) return 0.0;
                // With the default range, a Gain of −103 gives 0 %, 0 gives 100 %, and −51 gives
                // 52 / 103 × 100 ≈ 50.5 %.
                return (double)(Gain - gainMinimum) / (double)(gainMaximum - gainMinimum) * 100.0;
            }
            set
            {
                // Clamped to 0 .. VolumePercentageLimit (85 by default): 100 → 85 → −103 + 0.85 ×
                // 103 = −15.45, rounded to −15. 50 % gives −51.5, which Math.Round's default
                // to-even rounding makes −52.
                double percentage = Math.Max(0.0, Math.Min(VolumePercentageLimit, value));
                Gain = (int)Math.Round(gainMinimum + (percentage / 100.0) * (gainMaximum - gainMinimum));
            }
        }

        [XmlIgnore]
        public int VolumePercentageLimit
        {
            // Goes to the shared settings store on every read and write, so all devices share one
            // limit.
            get { return DataManager.Instance.SettingDefaultVolumePercentageLimit; }
            set
            {
                DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
                OnPropertyChanged("VolumePercentageLimit");
            }
        }

        /// <summary>
        /// Reads the mute flag of the last status; setting it sends SetMuteState.
        /// </summary>
        [XmlIgnore]
        public bool Mute
        {
            get { return (status != null) && status.StatusFlags.MuteEnable; }
            // Only queues the command; the getter shows the new flag once the acknowledgement
            // replaces Status and raises Mute.
            set { AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetMuteState(value)); }
        }

        /// <summary>
        /// Seeded from the settings by LoadOptionSettings; read by CloseConnection.
        /// </summary>
        public bool MuteOnClose { get; set; }

        /// <summary>
        /// Meters; seeded from the settings by LoadOptionSettings. GetSpl throws for values below
        /// 1.
        /// </summary>
        public int SplTargetDistance { get; set; }

        [XmlIgnore]
        public double MaximumSplAtOneMeter { get; protected set; }

        /// <summary>Position of the unit, as the location devices hold it (changes are raised).</summary>
        [XmlIgnore]
        public double Latitude
        {
            get { return latitude; }
            // Raises a change only when the value differs, so repeating an identical position
            // stays silent; the other three coordinates work the same way.
            set { if (latitude != value) { latitude = value; OnPropertyChanged("Latitude"); } }
        }

        [XmlIgnore]
        public double Longitude
        {
            get { return longitude; }
            set { if (longitude != value) { longitude = value; OnPropertyChanged("Longitude"); } }
        }

        [XmlIgnore]
        public double Heading
        {
            get { return heading; }
            set { if (heading != value) { heading = value; OnPropertyChanged("Heading"); } }
        }

        [XmlIgnore]
        public double Elevation
        {
            get { return elevation; }
            set { if (elevation != value) { elevation = value; OnPropertyChanged("Elevation"); } }
        }

        private double latitude;
        private double longitude;
        private double heading;
        private double elevation;

        [XmlIgnore]
        public double MinimumSplAtOneMeter { get; protected set; }

        /// <summary>
        /// Sound pressure level at SplTargetDistance for the current volume (inverse square law:
        /// -20 log10 of the distance in meters).
        /// </summary>
        public virtual double GetSpl()
        {
            // Distances below 1 m are rejected. 1 m gives log10(1) = 0, the level at one meter.
            if (SplTargetDistance < 1)
            {
                throw new ArgumentOutOfRangeException(className + "::GetSpl: distance out of range: " + SplTargetDistance.ToString());
            }
            // VolumePercentage comes from the last reported Gain. At 50 % with the default limits:
            // 50 + 0.5 × 103 = 101.5 dB at 1 m, and at 10 m, 101.5 − 20 × 1 = 81.5 dB.
            double splAtOneMeter = MinimumSplAtOneMeter + (VolumePercentage / 100.0) * (MaximumSplAtOneMeter - MinimumSplAtOneMeter);
            return splAtOneMeter - 20.0 * Math.Log10(SplTargetDistance);
        }

        #endregion IAudioAmplifierDevice

        #region IRemoteAudioPlayer

        /// <summary>
        /// The audio files stored on the unit (filled by QueryAllFileInfo).
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles
        {
            // The field is replaced by each whole file list reply, so a wrapper taken earlier
            // keeps the previous list.
            get { return remoteAudioFiles.AsReadOnly(); }
        }

        [XmlIgnore]
        public bool RemotePlaybackActive
        {
            // Raised together with AudioActive by the Status setter.
            get { return AudioActive; }
        }

        /// <summary>
        /// State of the last transfer of an audio file to the unit.
        /// </summary>
        [XmlIgnore]
        public FileTransferStatusType FileTransferStatus
        {
            get { return fileTransferStatus; }
            protected set
            {
                // AddRemoteAudioFile sets a new value at each stage of a transfer, and each one
                // raises the change.
                fileTransferStatus = value;
                OnPropertyChanged("FileTransferStatus");
            }
        }

        /// <summary>
        /// Plays the stored file whose name or key is fileName (case ignored), after setting the
        /// volume and the repeat flag when asked to.
        /// </summary>
        public void PlayRemoteFile(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            string methodName = "::PlayRemoteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Empty is rejected as well as null, with ArgumentNullException in both cases.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(className + methodName + ": fileName == null");
            }
            // These commands are queued ahead of the play command, and they stay queued even when
            // the lookup below fails.
            if (setVolume)
            {
                VolumePercentage = volumePercentage;
            }
            if (setRepeat)
            {
                Repeat = repeat;
            }
            // Each entry is tested by name, then by key, so the first entry in list order that
            // matches either wins. Before the file list reply the list is empty and every call
            // ends in the exception.
            foreach (AudioFileInfoType audioFile in RemoteAudioFiles)
            {
                if (string.Equals(audioFile.Name, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    PlayRemoteAudioFileByName(audioFile.Name);
                    return;
                }
                if (string.Equals(audioFile.Key, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    PlayRemoteAudioFileByKey(audioFile.Key);
                    return;
                }
            }
            throw new System.IO.FileNotFoundException(className + methodName + ": remote file name not found: " + fileName);
        }

        /// <summary>
        /// Copies the file to the unit (TransferAudioFile) and registers it there with SaveFile.
        /// </summary>
        public void AddRemoteAudioFile(string localFilePath, string description = "")
        {
            string methodName = "::AddRemoteAudioFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            if (string.IsNullOrEmpty(localFilePath))
            {
                throw new ArgumentNullException(className + methodName);
            }
            // One transfer at a time: IsActive is true from the status set below until the
            // transfer returns or throws.
            if (fileTransferStatus.IsActive)
            {
                throw new InvalidOperationException(className + methodName + ": a file transfer is in progress");
            }
            // The first field is the file name without extension, the second the full file name;
            // the transfer uses the former as the remote name. For C:\a\alert.wav: alert and
            // alert.wav.
            AudioFileInfoType audioFileInfo = new AudioFileInfoType(System.IO.Path.GetFileNameWithoutExtension(localFilePath), System.IO.Path.GetFileName(localFilePath), description);
            FileTransferStatus = new FileTransferStatusType(FileTransferRequestMethodTypes.Upload_File, true, FileTransferResultType.Null);
            // The status moves from active to Success or File_transfer_failure, raising
            // FileTransferStatus each time. A failure is recorded, then rethrown, and SaveFile is
            // not queued.
            try
            {
                TransferAudioFile(localFilePath, audioFileInfo.Name);
            }
            catch (Exception)
            {
                FileTransferStatus = new FileTransferStatusType(FileTransferRequestMethodTypes.Upload_File, false, FileTransferResultType.File_transfer_failure);
                throw;
            }
            FileTransferStatus = new FileTransferStatusType(FileTransferRequestMethodTypes.Upload_File, false, FileTransferResultType.Success);
            // SaveFile's reply queues a new file list and free-space query.
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SaveFile(audioFileInfo));
        }

        public void RemoveRemoteAudioFile(string remoteFileName)
        {
            string methodName = "::RemoveRemoteAudioFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Looked up by name so the unit's key can be sent; a name not in the list is sent
            // unchanged in the key's place.
            AudioFileInfoType audioFile = remoteAudioFiles.Find(f => string.Equals(f.Name, remoteFileName, StringComparison.OrdinalIgnoreCase));
            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.RemoveFile(true, (audioFile == null) ? remoteFileName : audioFile.Key));
        }

        public void SetAudioFileDescription(string remoteFileName, string description)
        {
            string methodName = "::SetAudioFileDescription";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            AddCommandToTransmitQueue(new Protocol.Telvotec.Commands.SetAudioFileDescription(remoteFileName, description));
            // The file list is read again so RemoteAudioFiles shows the new description.
            QueryAllFileInfo();
        }

        /// <summary>
        /// Copies a local file onto the unit under remoteFileName. Only a unit reached over the
        /// network has a file transfer channel.
        /// </summary>
        protected virtual void TransferAudioFile(string localFilePath, string remoteFileName)
        {
            // The base always throws, which AddRemoteAudioFile records as a failed transfer before
            // rethrowing.
            throw new NotSupportedException(className + "::TransferAudioFile: this connection has no file transfer channel");
        }

        #endregion IRemoteAudioPlayer

        #region Firmware version

        /// <summary>
        /// Parts of configuration.FwVersion split on dots: "2.4.17" gives Major 2, Minor 4, Build
        /// 17 and Revision 0. Missing or non-numeric parts give 0.
        /// </summary>
        [XmlIgnore]
        public int Major { get { return getVersionPart(0); } }

        [XmlIgnore]
        public int Minor { get { return getVersionPart(1); } }

        [XmlIgnore]
        public int Build { get { return getVersionPart(2); } }

        [XmlIgnore]
        public int Revision { get { return getVersionPart(3); } }

        #endregion Firmware version

        #region ControlInterfaceDevice

        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.Command, className + methodName);

            try
            {
                // Base settings load first. An exception from any step is traced and swallowed, so
                // the assignments after it are skipped and those properties keep their earlier
                // values.
                base.LoadOptionSettings();
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
                MuteOnClose = DataManager.Instance.SettingDefaultMuteOnClose;
                SplTargetDistance = DataManager.Instance.SettingDefaultSplTargetDistance;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Error, className + methodName + ": Error loading option settings: " + ex.ToString());
            }
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // The enum member's name becomes the device type text.
            InterfaceDeviceType = MassNotificationDeviceTypes.TELVOTEC_Mass_Notification.ToString();
            if (string.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // Only the configuration goes back to null, since it marks whether a configuration has
            // arrived. Every other report gets an empty instance so getters can read through it.
            configuration = null;
            status = new StatusType();
            statusDetails = new StatusDetailsType();
            combinedStatus = new CombinedStatusType();
            audioFilePlaybackStatus = new AudioFilePlaybackStatusType();
            amplifierDetailsList = new List<GenericAmplifierDetailsType>();
            remoteAudioFiles = new List<AudioFileInfoType>();
            freeSpace = 0;
            cpuDetailedStatus = new CpuDetailedStatusType();
            powerModuleDetailedStatus = new PowerModuleDetailedStatusType();
            satelliteTerminalDetailedStatus = new SatelliteTerminalDetailedStatusType();
            satelliteTerminalConfiguration = new SatelliteTerminalConfigurationType();
            fileTransferStatus = new FileTransferStatusType();
            // These limits feed the clamping in Gain and EndpointVolume, and the interpolation in
            // VolumePercentage and GetSpl.
            gainMaximum = GAIN_MAXIMUM;
            gainMinimum = GAIN_MINIMUM;
            endpointVolumeMaximum = 100;
            endpointVolumeMinimum = 0;
            MaximumSplAtOneMeter = MAXIMUM_SPL_AT_1_METER_DB;
            MinimumSplAtOneMeter = MINIMUM_SPL_AT_1_METER_DB;
            RapidStatusTimerInterval = DEFAULT_RAPID_STATUS_TIMER_INTERVAL;
            FtpPort = DEFAULT_FTP_PORT;
            TelnetPort = DEFAULT_TELNET_PORT;
            Username = string.Empty;
            Password = string.Empty;
            updatingFirmware = false;
            updatingFirmwarePath = string.Empty;
            updatingFirmwareVersion = string.Empty;

            // Cleared before adding, so repeated initialization does not duplicate the names.
            statusQueries.Clear();
            statusQueries.Add(typeof(Protocol.Telvotec.Commands.GetStatus).Name);
            detailedStatusQueries.Clear();
            detailedStatusQueries.Add(typeof(Protocol.Telvotec.Commands.GetStatusDetails).Name);

            // The base runs after this class's fields are set.
            base.InitializeProperties();
        }

        /// <summary>
        /// The unit is asked for its configuration first; the reply completes the startup
        /// (ProcessGetConfigurationResponse).
        /// </summary>
        protected override void StartupQuery()
        {
            string methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // The configuration reply then sets StartupComplete and queues the first status round.
            base.StartupQuery();
            QueryConfiguration();
        }

        /// <summary>
        /// Polls the status, and the status details with it.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string methodName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // No polling until the first configuration reply has set StartupComplete.
            if (!StartupComplete)
            {
                return;
            }
            // Every tick queues two requests; the status details reply also resizes the amplifier
            // list when the count changed.
            QueryStatus();
            QueryStatusDetails();
        }

        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // The mute is queued only while the port is still connected, before the base closes
            // the connection.
            if (MuteOnClose && InterfacePortConnected)
            {
                Mute = true;
            }
            base.CloseConnection(reason);
        }

        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string methodName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Commands of another protocol are traced and dropped without touching the state.
            MassNotificationCommand massNotificationCommand = command as MassNotificationCommand;
            if (massNotificationCommand == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Error, className + methodName + ": not a mass notification command: " + ((command == null) ? "null" : command.ToString()));
                return;
            }

            try
            {
                // Listeners get every reply, including replies to user commands. Those stop here
                // and leave the stored state unchanged.
                OnDeviceMessageReceived(massNotificationCommand.Response);
                if (massNotificationCommand.IsUserCommand)
                {
                    return;
                }
                // The static type is MassNotificationCommand, so this calls the overload taking
                // that type, not this method again.
                ProcessReceivedMessage(massNotificationCommand);
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or from the handlers are traced, not rethrown.
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventId.Error, className + methodName + ": Exception caught - " + ex.ToString());
            }
        }

        /// <summary>
        /// Takes one frame the unit sent without being asked (or a late reply) from the start of the
        /// data and applies it like a reply. Returns the frame length, or 0 when no complete frame
        /// starts at startIndex.
        /// </summary>
        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string methodName = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Bytes available between startIndex and stopIndex.
            int length = stopIndex - startIndex;
            if (dataBuffer == null || length < MassNotificationConstants.MESSAGE_LENGTH_MINIMUM)
            {
                return 0;
            }
            if (dataBuffer[startIndex] != MassNotificationConstants.START_OF_MESSAGE)
            {
                return 0;
            }
            // Bytes 2 and 3 hold the frame length, low byte first, counted from the start byte:
            // 0x0C, 0x00 → 12. A length larger than the available data returns 0.
            int messageLength = dataBuffer[startIndex + 2] | (dataBuffer[startIndex + 3] << 8);
            if (messageLength < MassNotificationConstants.MESSAGE_LENGTH_MINIMUM || messageLength > length)
            {
                return 0;
            }

            try
            {
                // The frame is parsed at its position in the buffer and handled with no command,
                // as an unasked reply.
                MassNotificationResponse response = new MassNotificationResponse(dataBuffer, startIndex, messageLength);
                OnDeviceMessageReceived(response);
                ProcessReceivedMessage(response);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Error, className + methodName + ": invalid frame dropped: " + ex.Message);
            }
            // A frame that fails to parse or apply still returns its length, so it counts as taken
            // rather than blocking the data after it.
            return messageLength;
        }

        /// <summary>
        /// Passes on a change reported by one of the device's parts (sender) as a change of this
        /// device.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, string propertyName)
        {
            // The sender is dropped, and the change is raised under the same property name on this
            // device.
            OnPropertyChanged(propertyName);
        }

        #endregion ControlInterfaceDevice

        #region Reply handling

        /// <summary>
        /// Applies the reply to a command of this protocol.
        /// </summary>
        protected virtual void ProcessReceivedMessage(MassNotificationCommand command)
        {
            string methodName = "::ProcessReceivedMessage(MassNotificationCommand)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // A command that got no parsed reply is traced and skipped.
            MassNotificationResponse response = command.Response as MassNotificationResponse;
            if (response == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Error, className + methodName + ": no response to " + command.Message);
                return;
            }
            // The command is passed on, although the handlers below decide only by the reply's
            // command code.
            ProcessReceivedMessage(response, command);
        }

        /// <summary>
        /// Called with the unit's configuration; the first one completes the startup and starts
        /// the status queries.
        /// </summary>
        internal virtual void ProcessGetConfigurationResponse(Protocol.Telvotec.Responses.GetConfiguration getConfiguration)
        {
            string methodName = "::ProcessGetConfigurationResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // Going through the setter raises Configuration. DeviceVersion takes the unit's
            // firmware version text.
            Configuration = getConfiguration.Configuration;
            DeviceVersion = Configuration.FwVersion;
            OnPropertyChanged("SerialNumber");
            OnPropertyChanged("DriversMuted");

            // Only while StartupComplete is false does a reply queue the initial round; later
            // replies, such as the read-back in UpdateConfiguration, only refresh the state.
            if (!StartupComplete)
            {
                StartupComplete = true;
                QueryStatus();
                QueryStatusDetails();
                QueryAllFileInfo();
                QueryFreespace();
            }
        }

        /// <summary>
        /// Applies a reply (command is null for a frame the unit sent unasked).
        /// </summary>
        protected virtual void ProcessReceivedMessage(MassNotificationResponse response, MassNotificationCommand command = null)
        {
            string methodName = "::processResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventId.Command, className + methodName);

            // A refusal changes no stored state, except that a refused firmware update clears
            // UpdatingFirmware.
            if (response.IsNak)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEventId.Error, className + methodName + ": " + EndpointDescription + ": " + response.ErrorCode);
                if (response.CommandCode == Protocol.Telvotec.Commands.UpdateFirmware.COMMAND)
                {
                    updatingFirmware = false;
                    OnPropertyChanged("UpdatingFirmware");
                }
                return;
            }

            switch (response.CommandCode)
            {
                // Gain, VolumePercentage, Mute and Repeat read Status, so each is raised below;
                // the Status setter raises AudioActive itself when it flips.
                case MassNotificationCommandConstants.COMMAND_GET_STATUS:
                case MassNotificationCommandConstants.COMMAND_SET_VOLUME:
                case MassNotificationCommandConstants.COMMAND_SET_MUTESTATE:
                case MassNotificationCommandConstants.COMMAND_PLAY_AUDIOFILE_BY_NAME:
                case MassNotificationCommandConstants.COMMAND_PLAY_AUDIOFILE_BY_KEY:
                case MassNotificationCommandConstants.COMMAND_STOP_PLAYBACK:
                case MassNotificationCommandConstants.COMMAND_SET_PAUSESTATE:
                case MassNotificationCommandConstants.COMMAND_PLAYTONE:
                case MassNotificationCommandConstants.COMMAND_SET_REPEATSTATE:
                case MassNotificationCommandConstants.COMMAND_SET_ENDPOINT_VOLUME:
                    // Every one of these replies is an extended acknowledgement carrying the status.
                    Status = new ExtendedAcknowledgeResponse(response, response.CommandCode).Status;
                    OnPropertyChanged("Mute");
                    OnPropertyChanged("Repeat");
                    OnPropertyChanged("Gain");
                    OnPropertyChanged("VolumePercentage");
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_STATUS_DETAILS:
                    // Details are stored first, so AmplifierCount is current when
                    // updateAmplifierDetailsList compares against it; the fault masks are raised
                    // after.
                    StatusDetails = new Protocol.Telvotec.Responses.GetStatusDetails(response).StatusDetails;
                    updateAmplifierDetailsList();
                    OnPropertyChanged("DriversActive");
                    OnPropertyChanged("DriversFaulted");
                    OnPropertyChanged("AmpsFaulted");
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_COMBINED_STATUS:
                    // Parsed with the current details passed in. The combined status field is set
                    // directly and raised, while Status and StatusDetails go through their setters
                    // and raise their own changes.
                    Protocol.Telvotec.Responses.GetCombinedStatus getCombinedStatus = new Protocol.Telvotec.Responses.GetCombinedStatus(response, statusDetails);
                    combinedStatus = getCombinedStatus.CombinedStatus;
                    Status = getCombinedStatus.Status;
                    StatusDetails = getCombinedStatus.StatusDetails;
                    OnPropertyChanged("CombinedStatus");
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_CONFIGURATION:
                    ProcessGetConfigurationResponse(new Protocol.Telvotec.Responses.GetConfiguration(response));
                    break;

                case MassNotificationCommandConstants.COMMAND_SET_CONFIGURATION:
                    // The reply's configuration replaces the stored one; SerialNumber and
                    // DriversMuted are not raised on this path.
                    Configuration = new Protocol.Telvotec.Responses.SetConfiguration(response).Configuration;
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_FREESPACE:
                    freeSpace = new Protocol.Telvotec.Responses.GetFreespace(response).FreeSpace;
                    OnPropertyChanged("FreeSpace");
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_ALL_FILEINFO:
                    // Copied into a new List so later single file info replies can patch it.
                    remoteAudioFiles = new List<AudioFileInfoType>(new Protocol.Telvotec.Responses.GetAllFileInfo(response, false).RemoteAudioFiles);
                    OnPropertyChanged("RemoteAudioFiles");
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_FILE_INFO:
                    AudioFileInfoType audioFileInfo = new Protocol.Telvotec.Responses.GetFileInfo(response).AudioFileInfo;
                    // Matched on Key: an existing entry is replaced in place, and an unknown key
                    // is appended.
                    int index = remoteAudioFiles.FindIndex(f => f.Key == audioFileInfo.Key);
                    if (index < 0)
                    {
                        remoteAudioFiles.Add(audioFileInfo);
                    }
                    else
                    {
                        remoteAudioFiles[index] = audioFileInfo;
                    }
                    OnPropertyChanged("RemoteAudioFiles");
                    break;

                // Replies to SaveFile from AddRemoteAudioFile and RemoveFile from
                // RemoveRemoteAudioFile end here.
                case MassNotificationCommandConstants.COMMAND_SAVE_FILE:
                case MassNotificationCommandConstants.COMMAND_REMOVE_FILE:
                    // The file list changed on the unit: read it again.
                    QueryAllFileInfo();
                    QueryFreespace();
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_AMPLIFIER_DETAILED_STATUS:
                    processGetAmplifierDetailedStatus(response);
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_CPU_DETAILED_STATUS:
                    cpuDetailedStatus = new Protocol.Telvotec.Responses.GetCpuDetailedStatus(response).CpuStatusDetails;
                    OnPropertyChanged("CpuDetailedStatus");
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_SATELLITE_TERMINAL_DETAILED_STATUS:
                    satelliteTerminalDetailedStatus = new Protocol.Telvotec.Responses.GetSatelliteTerminalDetailedStatus(response).SatelliteTerminalDetailedStatus;
                    OnPropertyChanged("SatelliteTerminalDetailedStatus");
                    break;

                case MassNotificationCommandConstants.COMMAND_GET_SATELLITE_TERMINAL_CONFIGURATION_DATA:
                    satelliteTerminalConfiguration = new Protocol.Telvotec.Responses.GetSatelliteTerminalConfiguration(response).Configuration;
                    OnPropertyChanged("SatelliteTerminalConfiguration");
                    break;

                // The positive acknowledgement ends the firmware update state.
                case MassNotificationCommandConstants.COMMAND_UPDATE_FIRMNARE:
                    updatingFirmware = false;
                    OnPropertyChanged("UpdatingFirmware");
                    break;

                default:
                    // Other codes are only traced, as two hex digits, e.g. 0x1A.
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventId.Command, className + methodName + ": reply 0x" + response.CommandCode.ToString("X02") + " acknowledged");
                    break;
            }
        }

        /// <summary>
        /// Stores the details of the amplifier the reply names. An amplifier power board (APB)
        /// answers with its own, shorter form.
        /// </summary>
        protected virtual void processGetAmplifierDetailedStatus(MassNotificationResponse response)
        {
            GenericAmplifierDetailsType amplifierDetails;
            // An APB reply is recognized only by its data length matching
            // GetApbDetailedStatusResponse.LENGTH; any other length is parsed as the full form.
            if (response.DataLength == GetApbDetailedStatusResponse.LENGTH)
            {
                amplifierDetails = new GetApbDetailedStatusResponse(response).ApbDetails;
            }
            else
            {
                amplifierDetails = new Protocol.Telvotec.Responses.GetAmplifierDetailedStatus(response).AmplifierDetails;
            }
            // Stored at the number the reply carries, so replies may arrive in any order.
            setAmplifierDetailsStatus(amplifierDetails.AmplifierNumber, amplifierDetails);
            OnPropertyChanged("AmplifierDetailsList");
        }

        /// <summary>
        /// An empty details entry of the kind this unit's amplifiers report.
        /// </summary>
        protected virtual GenericAmplifierDetailsType CreateAmplifierDetails()
        {
            // The base type of entry; derived units whose amplifiers report another kind override
            // this.
            return new AmplifierDetailsType();
        }

        /// <summary>
        /// True from a new amplifier list until the last amplifier of the first pass has answered.
        /// </summary>
        protected bool logAmplifierDetails;

        /// <summary>
        /// A copy of the amplifier's details whose status shows the fault the last combined status
        /// reports for that amplifier.
        /// </summary>
        protected GenericAmplifierDetailsType overrideAmplifierDetailsWithCombinedStatus(int amplifierNumber, GenericAmplifierDetailsType details)
        {
            // A clone, so the stored entry stays as the unit reported it.
            GenericAmplifierDetailsType result = details.Clone();
            // The status is raised, never lowered: an entry already at or above FAULTED is left
            // alone. Numbers 16 and up are not in the 16-bit mask.
            if ((combinedStatus != null) && (combinedStatus.AmpsFaulted != null) && (amplifierNumber < 16) &&
                combinedStatus.AmpsFaulted[amplifierNumber] && (result.Status < OperationalStatusType.FAULTED))
            {
                result.Status = OperationalStatusType.FAULTED;
            }
            return result;
        }

        /// <summary>
        /// Stores the details of one amplifier, growing the list to hold it.
        /// </summary>
        protected void setAmplifierDetailsStatus(int amplifierNumber, GenericAmplifierDetailsType details)
        {
            // Grows with empty entries up to the index: with 2 entries and amplifier 4, entries 2,
            // 3 and 4 are added and 4 is then overwritten.
            while (amplifierDetailsList.Count <= amplifierNumber)
            {
                amplifierDetailsList.Add(CreateAmplifierDetails());
            }
            amplifierDetailsList[amplifierNumber] = details;
        }

        /// <summary>
        /// Keeps one entry per reported amplifier and asks for the details of each.
        /// </summary>
        private void updateAmplifierDetailsList()
        {
            // Rebuilt only when the count differs, so routine polling with an unchanged count
            // sends no extra queries.
            if (amplifierDetailsList.Count == AmplifierCount)
            {
                return;
            }
            // A new list object; each slot starts empty and is filled by its query's reply. A
            // count going from 0 to 2 queues queries for amplifiers 0 and 1.
            amplifierDetailsList = new List<GenericAmplifierDetailsType>();
            logAmplifierDetails = true;
            for (int i = 0; i < AmplifierCount; i++)
            {
                amplifierDetailsList.Add(CreateAmplifierDetails());
                QueryAmplifierDetails(i);
            }
            OnPropertyChanged("AmplifierDetailsList");
        }

        private int getVersionPart(int index)
        {
            // Without a configuration or firmware text, every part is 0.
            if (configuration == null || string.IsNullOrEmpty(configuration.FwVersion))
            {
                return 0;
            }
            string[] parts = configuration.FwVersion.Split('.');
            int value = 0;
            if (index < parts.Length)
            {
                // TryParse leaves value at 0 when the trimmed part is not a number.
                int.TryParse(parts[index].Trim(), out value);
            }
            return value;
        }

        #endregion Reply handling
    }
}
