/*
 * Presents one networked mass-notification unit as a composite device whose streamer, amplifier
 * and I/O views are casts of a single notifier object; AddDevice creates that object when
 * CreateTelvotecDeviceType builds the Edge type. The constructors build the sub-devices for a unit
 * type first and reload the shared settings next. Only after that do they apply any address they
 * were given, so the reload cannot overwrite it. Most properties and the play, remote-file and I/O
 * calls forward to that notifier, with empty, zero or do-nothing results when it is absent.
 * Changes raised by the notifier enter through massNotifier_PropertyChanged and
 * HandleMassNotifierPropertyChanged, which mirror its state onto this device, stop audio when a
 * configured input requires it, re-raise the event and rebuild the Status and Activity text in
 * UpdateCompositeProperties. Router, camera, pan-tilt, spotlight, laser, serial and video members
 * report no device in this class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using AudioAmplifierLibrary.Devices;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;
using CameraControllerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;
using IoDeviceLibrary.Devices;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using DiscoveryResponse = MassNotificationLibrary.Protocol.Telvotec.DiscoveryResponse;
using StatusType = MassNotificationLibrary.Protocol.Telvotec.StatusType;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using PanTiltLibrary.Devices;
using RouterLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;
using SpotlightLibrary.Devices;
using VideoStreamerLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    [XmlRoot("TelvotecMnsDeviceGen2")]
    public class TelvotecMnsDeviceGen2 : TelvotecNetworkDevice, ITelvotecMnsDevice, IVolumeDevice, IRemoteAudioPlayer
    {
        #region Constant Members

        /// <summary>
        /// Serves as the prefix of every trace message in this class and is also stored as
        /// ReadXmlEndElementName in InitializeProperties, so renaming it changes both the log text
        /// and the XML end-element name used for this class.
        /// </summary>
        public const string className = "TelvotecMnsDeviceGen2";
        public const string DEFAULT_TELVOTEC_AUDIO_STREAMER_DEVICE_DESCRIPTION = "TELVOTEC Streamer";
        /// <summary>
        /// InitializeProperties applies this description first. InitializeTelvotecDeviceType can
        /// later replace it with the MNS description or with the text unknown device.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "Ixvilix Edge device";
        public const string DEFAULT_TELVOTEC_360_DEVICE_DESCRIPTION = "TELVOTEC 360";
        /// <summary>
        /// InitializeTelvotecDeviceType applies this for the Edge type, so an Edge unit carries
        /// this MNS text rather than DEFAULT_DEVICE_DESCRIPTION once its type has been initialized.
        /// </summary>
        public const string DEFAULT_TELVOTEC_MNS_DEVICE_DESCRIPTION = "TELVOTEC MNS";
        public const string DEFAULT_TELVOTEC_MNS_7U_DEVICE_DESCRIPTION = "TELVOTEC MNS-7U";
        /// <summary>
        /// Assigned to PowerOnConnectDelay in InitializeProperties, in AddDevice when the Edge
        /// notifier is created, and in InitializeTelvotecDeviceType for the MNS type. It is in
        /// whatever unit PowerOnConnectDelay uses.
        /// </summary>
        public const int DEFAULT_POWER_ON_CONNECT_DELAY_MNS = 80;
        /// <summary>
        /// InitializeTelvotecDeviceType assigns this for the 360X and MNS-7U types, replacing the
        /// MNS value that InitializeProperties set earlier.
        /// </summary>
        public const int DEFAULT_POWER_ON_CONNECT_DELAY_360X = 1;

        private const TerminateAudioStreamOptionsType DEFAULT_TerminateAudioStreamOption = TerminateAudioStreamOptionsType.Never;

        /// <summary>
        /// These are gain display values. The unit suffix carries its own leading space, and the
        /// range runs from -100 up to 0.
        /// </summary>
        public const string GAIN_UNITS = " dB";
        public const int GAIN_MAXIMUM = 0;
        public const int GAIN_MINIMUM = -100;

        #endregion Constant Members

        #region Properties

        /// <summary>
        /// The unit is configurable through the router when one exists, otherwise through the
        /// notifier, and with neither present it is not configurable. HasRouter is fixed false in
        /// this class, so the notifier's answer decides.
        /// </summary>
        [XmlIgnore]
        public override bool IsConfigurable
        {
            [DebuggerStepThrough]
            get
            {
                if (HasRouter)
                {
                    return true;
                } 
                if (HasMassNotifier)
                {
                    return MassNotifier.IsConfigurable;
                }
                return false;
            }
        }

        /// <summary>
        /// Passes straight through to the base property. HandleMassNotifierPropertyChanged writes
        /// it from the notifier's power state when the notifier is device 0, and
        /// UpdateCompositeProperties reads it to decide whether to show Power Off.
        /// </summary>
        [XmlIgnore]
        public override bool PowerState
        {
            [DebuggerStepThrough]
            get
            {
                return base.PowerState;
            }
            [DebuggerStepThrough]
            set
            {
                base.PowerState = value;
            }
        }

        /// <summary>
        /// Reports no power control even though PowerState can be written. Code that checks this
        /// flag before switching power therefore leaves power alone on this device.
        /// </summary>
        [XmlIgnore]
        public override bool HasPowerControl
        {
            [DebuggerStepThrough]
            get { return false; }
        }

        /// <summary>
        /// Reports volume control as supported whether or not a notifier exists.
        /// VolumeControlEnabled is the live test, which also requires a connection.
        /// </summary>
        [XmlIgnore]
        public override bool HasVolumeControl
        {
            [DebuggerStepThrough]
            get { return true; }
        }

        /// <summary>
        /// Reads pass through to the notifier and give 0.0 without one. The Play, PlayRemoteFile
        /// and PlayAudioStream overloads set volume through this setter, so a volume they request
        /// is lost if this device is not connected at that moment.
        /// </summary>
        [XmlIgnore]
        public override double VolumePercentage
        {
            [DebuggerStepThrough]
            get
            {
                if (HasMassNotifier)
                {
                    return MassNotifier.VolumePercentage;
                }
                return 0.0;
            }
            [DebuggerStepThrough]
            set
            {
                // Volume changes are ignored while disconnected. A value of 0 or less is still
                // passed on, but a warning is traced.
                if (NotConnected)
                {
                    return;
                }
                if (HasMassNotifier)
                {
                    // No range check is made here, so the value reaches the notifier exactly as
                    // given, including values above 100 or below 0.
                    MassNotifier.VolumePercentage = value;
                }

                if (value <= 0.0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + "::VolumePercentage.set: VolumePercentage <= 0");
                }
            }
        }

        /// <summary>
        /// A changed limit is also saved as the default in all three libraries' settings, and each
        /// store is written only if its value differs.
        /// </summary>
        [XmlIgnore]
        public int VolumePercentageLimit
        {
            [DebuggerStepThrough]
            get
            {
                // Without a notifier the limit reads 0, and writing a new limit then changes
                // nothing anywhere.
                if (HasMassNotifier)
                {
                    return MassNotifier.VolumePercentageLimit;
                }
                else return 0;
            }
            [DebuggerStepThrough]
            set
            {
                // changed stays false without a notifier, so the three settings stores below are
                // left untouched and nothing is saved.
                bool changed = false;
                if (HasMassNotifier)
                {
                    if (MassNotifier.VolumePercentageLimit != value)
                    {
                        changed = true;
                        MassNotifier.VolumePercentageLimit = value;
                    }
                }
                if (changed)
                {
                    // Example: the notifier limit is 80 and 70 is set. The notifier gets 70, then
                    // each store is compared on its own; a store already at 70 is not saved again,
                    // and the others are set and saved. Setting 70 again later finds the notifier
                    // at 70 and touches no store.
                    if (AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
                    {
                        AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
                        AudioAmplifierLibrary.DataManager.Instance.Save();
                    }
                    if (AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
                    {
                        AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
                        AudioStreamerLibrary.DataManager.Instance.Save();
                    }
                    if (MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != value)
                    {
                        MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = value;
                        MassNotificationLibrary.DataManager.Instance.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Reads false and ignores writes without a notifier. CloseConnection also writes true
        /// here, through the notifier, when the unit asks to be muted on close.
        /// </summary>
        [XmlIgnore]
        public override Boolean Mute
        {
            [DebuggerStepThrough]
            get
            {
                if (HasMassNotifier)
                {
                    return MassNotifier.Mute;
                }
                return false;
            }
            [DebuggerStepThrough]
            set
            {
                if (HasMassNotifier)
                {
                    MassNotifier.Mute = value;
                }
            }
        }

        /// <summary>
        /// Volume control is offered only while connected and with a notifier present.
        /// </summary>
        [XmlIgnore]
        public bool VolumeControlEnabled
        {
            [DebuggerStepThrough]
            get
            {
                if (ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }
                else if (HasMassNotifier)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Without a notifier this reads 1, not 0, so the fallback is never a zero distance.
        /// </summary>
        [XmlIgnore]
        public int SplTargetDistance
        {
            [DebuggerStepThrough]
            get
            {
                if (HasMassNotifier)
                {
                    return MassNotifier.SplTargetDistance;
                }
                else return 1;
            }
        }

        /// <summary>
        /// This gives the SPL at one metre as the speaker's maximum SPL times the table fraction
        /// for the current volume. Example: at 50% the fraction is 0.8883, so a maximum of 120
        /// gives about 106.6. The volume is rounded to a whole number (the notifier reads a set 50%
        /// as 49.5%) and looked up at the table step (a multiple of 5) at or below it, so 47% gives
        /// the 45% step; a volume outside the table is traced, and 0 is returned.
        /// </summary>
        [XmlIgnore]
        public override double SplAtOneMeter
        {
            [DebuggerStepThrough]
            get
            {
                // SpeakerType is set to Quad_360X in InitializeProperties. This read runs before
                // the try below, so anything it throws is not caught by this getter.
                double speakerMaximumSpl = SpeakerMaxSpl[SpeakerType];
                double volumePercentageOfMaximumSpl = 0.0;
                try
                {
                    // Math.Round rounds halves to even: 52.5 becomes 52 and maps to the 50 step,
                    // while 57.5 becomes 58 and maps to 55. Integer division truncates toward
                    // zero, so -3 gives step 0 and a fraction of 0, and -7 gives -5, which is not
                    // a key and lands in the catch.
                    volumePercentageOfMaximumSpl = VolumePercentageOfMaxSpl[(int)Math.Round(VolumePercentage) / 5 * 5];
                }
                catch (Exception)
                {
                    try
                    {
                        volumePercentageOfMaximumSpl = VolumePercentageOfMaxSpl[VolumePercentage];
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + "::SplAtOneMeter.get: " + ex.Message);
                    }
                }
                return speakerMaximumSpl * volumePercentageOfMaximumSpl;
            }
        }

        [XmlIgnore]
        public override ReadOnlyCollection<String> StreamSources
        {
            [DebuggerStepThrough]
            get
            {
                // Returns null rather than an empty collection when the notifier is missing or
                // does not implement the audio composite interface, so callers must check for
                // null.
                if (AudioStreamer == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + "::StreamSources.get: AudioStreamer == null");
                    return null;
                }
                return AudioStreamer.StreamSources;
            }
        }

        /// <summary>
        /// Chooses which input condition HandleMassNotifierPropertyChanged treats as a reason to
        /// stop audio. LoadOptionSettings sets it from the shared settings, and the setter raises
        /// PropertyChanged only when the value really changes.
        /// </summary>
        public TerminateAudioStreamOptionsType TerminateAudioStreamOption
        {
            [DebuggerStepThrough]
            get
            {
                return terminateAudioStreamOption;
            }
            [DebuggerStepThrough]
            set
            {
                if (terminateAudioStreamOption != value)
                {
                    terminateAudioStreamOption = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("TerminateAudioStreamOption"));
                }
            }
        }

        /// <summary>
        /// Reads as unknown and ignores writes. The address mode reaches the unit only as an
        /// argument to UpdateConfiguration; it is not stored on this device.
        /// </summary>
        public override AddressConfigurationType DhcpConfiguration
        {
            [DebuggerStepThrough]
            get
            {
                return AddressConfigurationType.unknown;
            }
            [DebuggerStepThrough]
            set
            {
            }
        }

        /// <summary>
        /// Starts as an empty string from InitializeProperties. The property handler fills it from
        /// the notifier once startup completes, and until then each read traces a warning.
        /// </summary>
        public override String SubnetMask
        {
            [DebuggerStepThrough]
            get
            {
                if (String.IsNullOrEmpty(subnetMask))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + "::SubnetMask.get: subnetMask == null");
                }
                return subnetMask;
            }
            [DebuggerStepThrough]
            set
            {
                if (subnetMask != value)
                {
                    subnetMask = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("SubnetMask"));
                }
            }
        }

        /// <summary>
        /// Follows the SubnetMask pattern: empty from InitializeProperties until the property
        /// handler copies the notifier's gateway after startup, with a warning traced on each empty
        /// read.
        /// </summary>
        public override String IpGatewayAddress
        {
            [DebuggerStepThrough]
            get
            {
                if (String.IsNullOrEmpty(ipGatewayAddress))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + "::IpGatewayAddress.get: ipGatewayAddress == null");
                }
                return ipGatewayAddress;
            }
            [DebuggerStepThrough]
            set
            {
                if (ipGatewayAddress != value)
                {
                    ipGatewayAddress = value;
                    OnPropertyChanged(this, new PropertyChangedEventArgs("IpGatewayAddresCount"));
                }
            }
        }
        #endregion Properties

        #region MassNotifier Controls and Status

        #region IVolumeControl

        #region IRemoteAudioPlayer

        /// <summary>
        /// With no notifier, Repeat and Listen read as true.
        /// </summary>
        [XmlIgnore]
        public bool Repeat
        {
            [DebuggerStepThrough]
            get
            {
                // Only an existing notifier that reports repeat off gives false. Setting Repeat
                // with no notifier is dropped, and the property still reads back as true.
                if (MassNotifier != null && !MassNotifier.Repeat)
                {
                    return false;
                }
                return true;
            }
            [DebuggerStepThrough]
            set
            {
                if (MassNotifier != null)
                {
                    MassNotifier.Repeat = value;
                }
            }
        }

        /// <summary>
        /// Listen goes to the streamer view rather than to MassNotifier, though both names refer to
        /// the same object whenever the view exists. Without the view, reads give true and writes
        /// are dropped.
        /// </summary>
        [XmlIgnore]
        public bool Listen
        {
            [DebuggerStepThrough]
            get
            {
                if (AudioStreamer != null && !AudioStreamer.Listen)
                {
                    return false;
                }
                return true;
            }
            [DebuggerStepThrough]
            set
            {
                if (AudioStreamer != null)
                {
                    AudioStreamer.Listen = value;
                }
            }
        }

        /// <summary>
        /// This returns a snapshot copy taken under the lock, so callers can enumerate it while it
        /// is being refreshed.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles
        {
            [DebuggerStepThrough]
            get
            {
                lock (remoteAudioFilesLock)
                {
                    return new List<AudioFileInfoType>(remoteAudioFiles).AsReadOnly();
                }
            }
        }
        /// <summary>
        /// False without a notifier. AddRemoteAudioFile uses this wrapper as one of its guards,
        /// while RemoveRemoteAudioFile and PlayRemoteFile read the notifier directly.
        /// </summary>
        [XmlIgnore]
        public bool RemotePlaybackActive
        {
            [DebuggerStepThrough]
            get
            {
                if (MassNotifier == null)
                {
                    return false;
                }
                else return MassNotifier.RemotePlaybackActive;
            }
        }

        /// <summary>
        /// Returns a newly constructed status when there is no notifier, so AddRemoteAudioFile can
        /// read IsActive from it without a null check.
        /// </summary>
        public FileTransferStatusType FileTransferStatus
        {
            [DebuggerStepThrough]
            get
            {
                if (MassNotifier == null)
                {
                    return new FileTransferStatusType();
                }
                return MassNotifier.FileTransferStatus;
            }
        }

        /// <summary>
        /// Any state other than Stopped counts as playing. Without a streamer view,
        /// AudioStreamProperties returns a new default object, so the answer then depends on that
        /// type's default State.
        /// </summary>
        [XmlIgnore]
        public bool StreamPlaybackActive
        {
            [DebuggerStepThrough]
            get
            {
                if (AudioStreamProperties.State != AudioStateType.Stopped)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The property handler writes this from stream and remote playback. A real change raises
        /// both AudioActive and MnsStatus, so listeners bound to the status refresh together, and
        /// UpdateCompositeProperties compares its own reading against this value.
        /// </summary>
        public bool AudioActive
        {
            [DebuggerStepThrough]
            get
            {
                return audioActive;
            }
            [DebuggerStepThrough]
            set
            {
                // The comparison keeps listeners from being notified on writes that change
                // nothing. The handler writes this after every ConnectionState, StartupComplete
                // and AudioStreamState event, so repeated equal values are common.
                if (audioActive != value)
                {
                    audioActive = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("AudioActive"));
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("MnsStatus"));
                }
            }
        }

        /// <summary>
        /// Any sub-device that is not connected counts as a fault before the notifier's own fault
        /// flag is checked.
        /// </summary>
        public virtual bool FaultActive
        {
            [DebuggerStepThrough]
            get
            {
                // An empty device list skips straight to the notifier's own fault flag. The first
                // sub-device found not connected ends the search with true, so later devices are
                // not examined.
                foreach (ICommunicationsDevice device in DeviceList)
                {
                    if (device.ConnectionState != ConnectionStateType.Connected)
                    {
                        return true;
                    }
                }
                if (HasMassNotifier)
                {
                    return MassNotifier.FaultActive;
                }
                return false;
            }
        }

        /// <summary>
        /// Without a notifier a new, empty statistics object is returned on each read, so two reads
        /// give two separate objects.
        /// </summary>
        public override IVpnTranscieverStatistics ControlDataStats
        {
            [DebuggerStepThrough]
            get
            {
                if (!HasMassNotifier)
                {
                    return new VpnTranscieverStatistics();
                }
                return MassNotifier.DataStats;
            }
        }

        public override IVpnTranscieverStatistics StreamDataStats
        {
            [DebuggerStepThrough]
            get
            {
                // Stream statistics exist only when the notifier also implements the streamer
                // interface; otherwise a new empty statistics object is returned, as in
                // ControlDataStats.
                ITelvotecMassNotificationStreamerDevice telvotecMnStreamer = MassNotifier as ITelvotecMassNotificationStreamerDevice;
                if (telvotecMnStreamer == null)
                {
                    return new VpnTranscieverStatistics();
                }
                return telvotecMnStreamer.StreamDataStats;
            }
        }

        /// <summary>
        /// Reads return a new default status without a notifier, and writes are dropped without
        /// notice in that case.
        /// </summary>
        [XmlIgnore]
        public AudioFilePlaybackStatusType AudioFilePlaybackStatus
        {
            [DebuggerStepThrough]
            get
            {
                if (MassNotifier == null)
                {
                    return new AudioFilePlaybackStatusType();
                }
                return MassNotifier.AudioFilePlaybackStatus;
            }
            [DebuggerStepThrough]
            set
            {
                if (MassNotifier == null)
                {
                    return;
                }
                MassNotifier.AudioFilePlaybackStatus = value;
            }
        }

        #endregion IRemoteAudioPlayer

        #endregion IVolumeControl

        #region IPingable

        #endregion IPingable

        #region Router

        /// <summary>
        /// Router is always null here, and HasRouter and RouterConnected are always false, so every
        /// branch in this class that tests HasRouter takes its other path.
        /// </summary>
        [XmlIgnore]
        public MikroTikRouterDevice Router
        {
            [DebuggerStepThrough]
            get
            {
                return null;
            }
        }

        [XmlIgnore]
        public Boolean HasRouter
        {
            [DebuggerStepThrough]
            get
            {
                return false;
            }
        }

        [XmlIgnore]
        public Boolean RouterConnected
        {
            [DebuggerStepThrough]
            get
            {
                return false;
            }
        }

        #endregion Router
        #region MassNotifier

        /// <summary>
        /// AudioStreamer, AudioAmplifier and IoDevice are all this same object viewed through other
        /// interfaces. Replacing it changes all of them.
        /// </summary>
        public ITelvotecMassNotificationNetworkDevice MassNotifier { [DebuggerStepThrough]get; [DebuggerStepThrough]protected set; }

        /// <summary>
        /// Kept separately from the MassNotifier reference. AddDevice and
        /// InitializeTelvotecDeviceType set it true, and RemoveDevice clears it only for the MNS
        /// entry. Some members test this flag and others test MassNotifier for null, so the two
        /// must be changed together.
        /// </summary>
        public bool HasMassNotifier { [DebuggerStepThrough]get; [DebuggerStepThrough]protected set; }

        /// <summary>
        /// True when the notifier exists and reports Connected; with a router present, the router
        /// would also have to be connected. Stop, PlayRemoteFile, the remote-file methods and the
        /// configuration calls are all gated on this.
        /// </summary>
        public bool MassNotifierConnected
        {
            [DebuggerStepThrough]
            get
            {
                if (MassNotifier == null)
                {
                    return false;
                }
                else if (MassNotifier.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }
                else if (HasRouter)
                {
                    if (Router == null || Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Reads and writes the notifier's RemotePort, the same value exposed as
        /// AudioStreamerControlPort and IoDeviceControlPort, so writing any of the three changes
        /// all of them. Without a notifier reads give 0 and writes are dropped.
        /// </summary>
        public int MassNotifierPort
        {
            get
            {
                if (MassNotifier == null)
                {
                    return 0;
                }
                return MassNotifier.RemotePort;
            }
            set
            {
                if (MassNotifier != null)
                {
                    MassNotifier.RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Shares the notifier's WebPagePort with AudioStreamerWebPagePort and IoDeviceWebAppPort,
        /// so the three always read the same value; they read 0 without a notifier.
        /// </summary>
        public int MassNotifierWebPagePort
        {
            get
            {
                if (MassNotifier == null)
                {
                    return 0;
                }
                return MassNotifier.WebPagePort;
            }
            set
            {
                if (MassNotifier != null)
                {
                    MassNotifier.WebPagePort = value;
                }
            }
        }

        #region Controls and Status

        /// <summary>
        /// Returns a new empty status without a notifier. MnsStatus is raised when AudioActive
        /// changes and when the notifier reports a Status change.
        /// </summary>
        public StatusType MnsStatus
        {
            [DebuggerStepThrough]
            get
            {
                if (HasMassNotifier)
                {
                    return MassNotifier.Status;
                }
                return new StatusType();
            }
        }

        #endregion Controls and Status
        #region Streamer

        /// <summary>
        /// The as-cast gives null when the notifier is missing or lacks the audio composite
        /// interface. HasAudioStreamer and AudioStreamerConnected test exactly this, so the play
        /// calls that check the connection never read through null.
        /// </summary>
        public IAudioCompositeDevice AudioStreamer
        {
            [DebuggerStepThrough]
            get
            {
                return MassNotifier as IAudioCompositeDevice;
            }
        }

        public bool HasAudioStreamer
        {
            [DebuggerStepThrough]
            get
            {
                if (AudioStreamer == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Unlike MassNotifierConnected there is no router test. Play, PlayMicrophone,
        /// PlayTextToSpeech and PlayAudioStream trace and return quietly when this is false.
        /// </summary>
        public bool AudioStreamerConnected
        {
            [DebuggerStepThrough]
            get
            {
                if (AudioStreamer == null)
                {
                    return false;
                }
                else if (AudioStreamer.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }
                return true;
            }
        }

        #region Controls and Status

        #region Controls

        /// <summary>
        /// The getter accepts any notifier that implements the streamer interface, but the setter
        /// casts to the concrete streamer-and-I/O class, so for other notifier types the write is
        /// dropped. Without a notifier, reads give 0 and writes do nothing.
        /// </summary>
        public int AudioStreamerStreamPort
        {
            get
            {
                if (MassNotifier == null)
                {
                    return 0;
                }
                ITelvotecMassNotificationStreamerDevice massNotificationStreamer = MassNotifier as ITelvotecMassNotificationStreamerDevice;
                if (massNotificationStreamer == null)
                {
                    return 0;
                }
                return massNotificationStreamer.StreamPort;
            }
            set
            {
                if (MassNotifier == null)
                {
                    return;
                }
                TelvotecMassNotificationStreamerIoDevice massNotificationStreamer = MassNotifier as TelvotecMassNotificationStreamerIoDevice;
                if (massNotificationStreamer == null)
                {
                    return;
                }
                massNotificationStreamer.StreamPort = value;
            }
        }

        /// <summary>
        /// Another name for the notifier's RemotePort, shared with MassNotifierPort and
        /// IoDeviceControlPort.
        /// </summary>
        public int AudioStreamerControlPort
        {
            get
            {
                if (MassNotifier == null)
                {
                    return 0;
                }
                return MassNotifier.RemotePort;
            }
            set
            {
                if (MassNotifier != null)
                {
                    MassNotifier.RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Another name for the notifier's WebPagePort, shared with MassNotifierWebPagePort and
        /// IoDeviceWebAppPort.
        /// </summary>
        public int AudioStreamerWebPagePort
        {
            get
            {
                if (MassNotifier == null)
                {
                    return 0;
                }
                return MassNotifier.WebPagePort;
            }
            set
            {
                if (MassNotifier != null)
                {
                    MassNotifier.WebPagePort = value;
                }
            }
        }

        #endregion Controls

        #region Status

        /// <summary>
        /// Reads State from AudioStreamProperties, which falls back to a new default object without
        /// a streamer view, so a missing streamer does not cause a null read here.
        /// </summary>
        public AudioStateType AudioStreamState
        {
            get { return AudioStreamProperties.State; }
        }

        public AudioStreamPropertiesType AudioStreamProperties
        {
            get
            {
                if (!HasAudioStreamer)
                {
                    return new AudioStreamPropertiesType();
                }
                return AudioStreamer.AudioStreamProperties;
            }
        }

        /// <summary>
        /// Gives 0.0 without a streamer view; otherwise the streamer's value is returned unchanged.
        /// </summary>
        public float AggregateMaxSample
        {
            get
            {
                if (!HasAudioStreamer)
                {
                    return 0.0f;
                }
                return AudioStreamer.AggregateMaxSample;
            }
        }

        #endregion Status

        #endregion Controls and Status
        #endregion Streamer
        #region Amplifier

        /// <summary>
        /// The notifier viewed as an amplifier, or null when the notifier is missing or lacks that
        /// interface. AudioAmplifierConnected checks HasAudioAmplifier first, so it never reads
        /// through null.
        /// </summary>
        public IAudioAmplifierNetworkDevice AudioAmplifier
        {
            [DebuggerStepThrough]
            get
            {
                return MassNotifier as IAudioAmplifierNetworkDevice;
            }
        }

        public bool HasAudioAmplifier
        {
            [DebuggerStepThrough]
            get
            {
                if (AudioAmplifier == null)
                {
                    return false;
                }
                return true;
            }
        }

        public bool AudioAmplifierConnected
        {
            [DebuggerStepThrough]
            get
            {
                if (!HasAudioAmplifier)
                {
                    return false;
                }
                return AudioAmplifier.ConnectionState == ConnectionStateType.Connected;
            }
        }

        #endregion Amplifier
        #region I/O Device Controls and Status

        /// <summary>
        /// The notifier viewed as an I/O device, or null when the notifier is missing or lacks the
        /// I/O interface. The channel lists and counts below fall back to empty lists and 0 in that
        /// case.
        /// </summary>
        [XmlIgnore]
        public IBarionetIoDevice IoDevice
        {
            [DebuggerStepThrough]
            get
            {
                return MassNotifier as IBarionetIoDevice;
            }
        }

        [XmlIgnore]
        public Boolean HasIoDevice
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The I/O link is checked through the notifier, because IoDevice is the same object.
        /// </summary>
        [XmlIgnore]
        public Boolean IoDeviceConnected
        {
            [DebuggerStepThrough]
            get
            {
                if (MassNotifier == null)
                {
                    return false;
                }
                else if (IoDevice.ConnectionState != ConnectionStateType.Connected)
                {
                    return false;
                }
                else if (HasRouter)
                {
                    if (Router == null || Router.ConnectionState != ConnectionStateType.Connected)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #region I/O Device Controls and Status

        #region Control

        /// <summary>
        /// Shares the notifier's RemotePort with MassNotifierPort and AudioStreamerControlPort, so
        /// all three move together.
        /// </summary>
        [XmlIgnore]
        public int IoDeviceControlPort
        {
            get
            {
                if (MassNotifier == null)
                {
                    return 0;
                }
                return MassNotifier.RemotePort;
            }
            set
            {
                if (MassNotifier != null)
                {
                    MassNotifier.RemotePort = value;
                }
            }
        }

        /// <summary>
        /// Shares the notifier's WebPagePort with the other two web-port properties.
        /// </summary>
        [XmlIgnore]
        public int IoDeviceWebAppPort
        {
            get
            {
                if (MassNotifier == null)
                {
                    return 0;
                }
                return MassNotifier.WebPagePort;
            }
            set
            {
                if (MassNotifier != null)
                {
                    MassNotifier.WebPagePort = value;
                }
            }
        }

        #endregion Control

        #region Status

        /// <summary>
        /// Without an I/O view a new empty read-only list is returned on each read, so callers can
        /// enumerate without a null check, and the matching count then reads 0. The other channel
        /// lists below follow the same rule.
        /// </summary>
        public ReadOnlyCollection<int> AnalogInputs
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return new List<int>().AsReadOnly();
                }
                return IoDevice.AnalogInputs;
            }
        }

        /// <summary>
        /// The count comes from the I/O device itself, not from the length of AnalogInputs, so a
        /// caller should not assume the two always agree.
        /// </summary>
        public int AnalogInputCount
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return 0;
                }
                return IoDevice.AnalogInputCount;
            }
        }

        /// <summary>
        /// UpdateCompositeProperties reads at most the first 8 entries of this list, bounded by
        /// DigitalInputCount.
        /// </summary>
        public ReadOnlyCollection<bool> DigitalInputs
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return new List<bool>().AsReadOnly();
                }
                return IoDevice.DigitalInputs;
            }
        }

        /// <summary>
        /// UpdateCompositeProperties uses this, capped at 8, as the loop bound for DigitalInputs.
        /// </summary>
        public int DigitalInputCount
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return 0;
                }
                return IoDevice.DigitalInputCount;
            }
        }

        /// <summary>
        /// Empty list without an I/O view. When the notifier reports a change under this name, the
        /// property handler re-raises it from this device and rebuilds the status text.
        /// </summary>
        public ReadOnlyCollection<int> AnalogOutputs
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return new List<int>().AsReadOnly();
                }
                return IoDevice.AnalogOutputs;
            }
        }

        public int AnalogOutputCount
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return 0;
                }
                return IoDevice.AnalogOutputCount;
            }
        }

        /// <summary>
        /// This list only reports state; single outputs are set through SetDigitalOutput.
        /// </summary>
        public ReadOnlyCollection<bool> DigitalOutputs
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return new List<bool>().AsReadOnly();
                }
                return IoDevice.DigitalOutputs;
            }
        }

        public int DigitalOutputCount
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return 0;
                }
                return IoDevice.DigitalOutputCount;
            }
        }

        public ReadOnlyCollection<int> IrOutputs
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return new List<int>().AsReadOnly();
                }
                return IoDevice.IrOutputs;
            }
        }

        public int IrOutputCount
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return 0;
                }
                return IoDevice.IrOutputCount;
            }
        }

        /// <summary>
        /// UpdateCompositeProperties indexes this list for each number below RelayCount, so it must
        /// hold at least RelayCount entries; an index error there is caught and traced rather than
        /// thrown.
        /// </summary>
        public ReadOnlyCollection<bool> Relays
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return new List<bool>().AsReadOnly();
                }
                return IoDevice.Relays;
            }
        }

        /// <summary>
        /// Loop bound for the relay text in UpdateCompositeProperties. It is 0 without an I/O view,
        /// so no relay text appears then.
        /// </summary>
        public int RelayCount
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return 0;
                }
                return IoDevice.RelayCount;
            }
        }

        /// <summary>
        /// Forwarded exactly as the I/O device reports it; no unit conversion is made here.
        /// </summary>
        public ReadOnlyCollection<int> TemperatureSensors
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return new List<int>().AsReadOnly();
                }
                return IoDevice.TemperatureSensors;
            }
        }

        public int TemperatureSensorCount
        {
            [DebuggerStepThrough]
            get
            {
                if (IoDevice == null)
                {
                    return 0;
                }
                return IoDevice.TemperatureSensorCount;
            }
        }

        #endregion Status

        #endregion I/O Device Controls and Status
        #endregion I/O Device
        #region Pan and Tilt Controller

        /// <summary>
        /// The pan-tilt, camera, spotlight, laser and video members are virtual, with getters fixed
        /// to null or false and setters that discard the value, so a subclass must override both
        /// accessors to supply such a device.
        /// </summary>
        [XmlIgnore]
        public virtual IPanTiltDevice PanTiltController { [DebuggerStepThrough]get { return null; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean HasPanTilt { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean PanTiltControllerConnected { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        #endregion Pan and Tilt Controller
        #region Camera Controller

        /// <summary>
        /// Camera members follow the same fixed pattern as pan-tilt.
        /// </summary>
        [XmlIgnore]
        public virtual ViscaCameraNetworkDevice CameraController { [DebuggerStepThrough]get { return null; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean HasCameraController { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean CameraControllerConnected { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        #endregion Camera Controller
        #region Maxa-Beam and Priletra Spotlights

        /// <summary>
        /// Spotlight and laser members likewise report no device in this class.
        /// </summary>
        [XmlIgnore]
        public virtual IMaxaBeamNetworkDevice Spotlight { [DebuggerStepThrough]get { return null; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean HasSpotlight { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean SpotlightConnected { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual ILaserNetworkDevice Laser { [DebuggerStepThrough]get { return null; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean HasLaser { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean LaserConnected { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        #endregion Maxa-Beam
        #region Serial Port Server

        /// <summary>
        /// Unlike the virtual groups, the serial-server members are not virtual, so a subclass
        /// cannot override them and they always read null and false.
        /// </summary>
        [XmlIgnore]
        public LantronixTelnetDevice SerialPortServer
        {
            [DebuggerStepThrough]
            get
            {
                return null;
            }
        }

        [XmlIgnore]
        public Boolean HasSerialPortServer
        {
            [DebuggerStepThrough]
            get
            {
                return false;
            }
        }

        [XmlIgnore]
        public Boolean SerialPortServerConnected
        {
            [DebuggerStepThrough]
            get
            {
                return false;
            }
        }

        #endregion Serial Port Server
        #region VideoStreamer

        /// <summary>
        /// Video members follow the same override-to-supply pattern as pan-tilt and camera.
        /// </summary>
        [XmlIgnore]
        public virtual VideoStreamerDevice VideoStreamer { [DebuggerStepThrough]get { return null; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean HasVideoStreamer { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        [XmlIgnore]
        public virtual Boolean VideoStreamerConnected { [DebuggerStepThrough]get { return false; } [DebuggerStepThrough]protected set { } }

        #endregion VideoStreamer

        #endregion MassNotifier Controls and Status

        #endregion Controls and Status

        #region Construction and Destruction

        /// <summary>
        /// Builds an Edge unit with no address: CreateTelvotecDeviceType creates the notifier
        /// through AddDevice, and LoadOptionSettings then reloads the shared settings.
        /// </summary>
        public TelvotecMnsDeviceGen2()
        {
            String methodName = "::TelvotecMnsDeviceGen2()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);

            // By the time this returns, AddDevice has added the notifier to deviceList, so
            // LoadOptionSettings goes on past its list check and reloads that child while keeping
            // its address and ports.
            CreateTelvotecDeviceType(TelvotecDeviceTypes.Ixvilix_Edge);
            LoadOptionSettings();
        }

        /// <summary>
        /// Copying is allowed only from another TelvotecMnsDeviceGen2, and anything else throws.
        /// The type check comes after the devices are created, so a failing call has already built
        /// them.
        /// </summary>
        public TelvotecMnsDeviceGen2(ITelvotecDevice telvotec)
            : base(telvotec)
        {
            String methodName = "::TelvotecMnsDeviceGen2(TelvotecDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);

            // The source's unit type decides which sub-devices are built, before any of its values
            // are copied.
            CreateTelvotecDeviceType(telvotec.TelvotecType);
            LoadOptionSettings();
            if (!(telvotec is TelvotecMnsDeviceGen2))
            {
                throw new NotSupportedException();
            }
            TelvotecMnsDeviceGen2 telvotecMns = telvotec as TelvotecMnsDeviceGen2;
            // The notifier's address, port, MAC, name, description and web port are copied one to
            // one from the source's notifier. This happens after LoadOptionSettings, so the reload
            // cannot reset them.
            if (HasMassNotifier)
            {
                MassNotifier.RemoteIpAddress = telvotecMns.MassNotifier.RemoteIpAddress;
                MassNotifier.RemotePort = telvotecMns.MassNotifier.RemotePort;
                MassNotifier.MacAddress = telvotecMns.MassNotifier.MacAddress;
                MassNotifier.DeviceName = telvotecMns.MassNotifier.DeviceName;
                MassNotifier.DeviceDescription = telvotecMns.MassNotifier.DeviceDescription;
                MassNotifier.WebPagePort = telvotecMns.MassNotifier.WebPagePort;
            }
            // This device's own identity is copied last; its web port and other outer settings are
            // not copied in this constructor.
            RemoteIpAddress = telvotec.RemoteIpAddress;
            MacAddress = telvotec.MacAddress;
            DeviceName = telvotec.DeviceName;
            RemotePort = telvotec.RemotePort;
        }

        /// <summary>
        /// Chains to the constructor that takes the concrete notifier discovery response, which
        /// does all the building; this body only adds a trace.
        /// </summary>
        public TelvotecMnsDeviceGen2(IDiscoveryResponse discoveryResponse)
            : this(discoveryResponse as DiscoveryResponse)
        {
            String methodName = "::TelvotecMnsDeviceGen2(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
        }

        /// <summary>
        /// Settings are loaded after the devices exist, so LoadOptionSettings can refresh them.
        /// Addresses are assigned afterwards so the reload cannot overwrite them.
        /// </summary>
        public TelvotecMnsDeviceGen2(DiscoveryResponse discoveryResponse)
        {
            String methodName = "::TelvotecMnsDeviceGen2(DiscoveryResponse)";
            // Logged at Warning level rather than Verbose for every device built through this
            // path.
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName + ": creating TELVOTEC from unknown discovery response.");

            // GetTelvotecDeviceType classifies the response, and that type decides which
            // sub-devices exist before the addresses below are applied.
            CreateTelvotecDeviceType(GetTelvotecDeviceType(discoveryResponse));
            LoadOptionSettings();
            RemoteIpAddress = discoveryResponse.IpAddress;
            MacAddress = discoveryResponse.MacAddress;
            DeviceName = discoveryResponse.DeviceName;
            // The response's control port becomes this device's RemotePort. Only this device's own
            // fields are assigned here; the notifier's address is not set directly.
            RemotePort = discoveryResponse.ControlPort;
        }

        /// <summary>
        /// Discovery responses whose type code is between 0x80 and 0xAF inclusive are Edge units.
        /// Any MikroTik response means an MNS unit. Everything else is left to the base class.
        /// </summary>
        public static TelvotecDeviceTypes GetTelvotecDeviceType(IDiscoveryResponse discoveryResponse)
        {
            String methodName = "::GetTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (discoveryResponse is DiscoveryResponse)
            {
                DiscoveryResponse device = discoveryResponse as DiscoveryResponse;
                // The cast to int compares the raw type code. For example, 0x85 (133) lies within
                // 128 to 175 and gives Edge, while 0xB0 (176) is just outside and falls through to
                // the checks below.
                if ((int)device.DeviceType >= 0x80 && (int)device.DeviceType <= 0xAF)
                {
                    return TelvotecDeviceTypes.Ixvilix_Edge;
                }
            }
            // A router response is classified as MNS without looking at any of its fields.
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                return TelvotecDeviceTypes.TELVOTEC_MNS;
            }
            // Notifier responses outside the range, and responses of any other kind, are
            // classified by the base class method.
            return TelvotecNetworkDevice.GetTelvotecDeviceType(discoveryResponse);
        }

        #endregion Construction and Destruction
        #region Message Handlers

        #endregion Message Handlers

        #region Public Members
        #region PublicMethods

        /// <summary>
        /// For Edge, any existing notifier is disposed and replaced by a new streamer-and-I/O
        /// device. That device is wired to this one's events and added to the device list. The
        /// connect delay is set, and the reset interval is raised to at least the notifier's own
        /// interval.
        /// </summary>
        public override void AddDevice(DeviceTypes deviceType)
        {
            String methodName = "::AddDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // The base class runs first for every device type. This override adds work only for
            // the Edge entry; other types get nothing more here.
            base.AddDevice(deviceType);
            switch (deviceType)
            {
                case DeviceTypes.Ixvilix_EDGE:
                    if (MassNotifier != null)
                    {
                        // Handlers are detached before disposal so that the old object cannot call
                        // back into this device afterwards, and so that the same handlers are not
                        // attached twice once the new object is wired below.
                        MassNotifier.PropertyChanged -= EventHandlerMassNotifierPropertyChanged;
                        MassNotifier.DeviceCommunicationTimeout -= EventHandlerDeviceCommunicationTimeout;
                        MassNotifier.MessageReceived -= EventHandlerMessageReceived;
                        MassNotifier.MessageSent -= EventHandlerMessageSent;
                        // Removed from the list before disposal so that nothing walking deviceList
                        // reaches a disposed device.
                        deviceList.Remove(MassNotifier);
                        MassNotifier.Dispose();
                        MassNotifier = null;
                    }
                    // A new notifier replaces any previous one each time this case runs, so
                    // calling AddDevice twice for Edge still leaves one notifier in the list.
                    MassNotifier = new TelvotecMassNotificationStreamerIoDevice();
                    // Parent and address are set before the notifier joins the list, so the first
                    // events it raises already refer to this device.
                    MassNotifier.Parent = this;
                    MassNotifier.RemoteIpAddress = RemoteIpAddress;
                    MassNotifier.PropertyChanged += EventHandlerMassNotifierPropertyChanged;
                    MassNotifier.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                    MassNotifier.MessageReceived += EventHandlerMessageReceived;
                    MassNotifier.MessageSent += EventHandlerMessageSent;
                    deviceList.Add(MassNotifier);
                    // DeviceList is raised before HasMassNotifier is set, so a listener that
                    // reacts at once still sees the flag's previous value.
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    HasMassNotifier = true;
                    PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_MNS;
                    // Example: an interval of 30 here and 60 on the notifier gives 60, while 90
                    // here and 60 on the notifier stays 90.
                    DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, MassNotifier.DeviceResetTimerInterval);
                    break;
            }
        }

        /// <summary>
        /// Only the streamer and MNS entries do anything. Because the streamer is the notifier cast
        /// to another type, removing the streamer disposes the notifier object too, while
        /// MassNotifier still refers to it.
        /// </summary>
        public override void RemoveDevice(DeviceTypes deviceType)
        {
            String methodName = "::RemoveDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // Without a list nothing can be removed, and the warning trace carries only the method
            // name.
            if (deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName);
                return;
            }
            switch (deviceType)
            {
                // Types that this class has no object for fall into empty cases and are not
                // traced, unlike types outside the list, which reach the traced default.
                case DeviceTypes.Axis_Video_Streamer:
                    break;
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    if (AudioStreamer != null)
                    {
                        deviceList.Remove(AudioStreamer);
                        AudioStreamer.Dispose();
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    break;
                case DeviceTypes.Maxa_Beam_Spotlight:
                    break;
                case DeviceTypes.MikroTik_Router:
                    break;
                case DeviceTypes.Moxa_Pan_and_Tilt:
                    break;
                case DeviceTypes.SAM_Audio_Amplifier:
                    break;
                case DeviceTypes.Sony_Visca_Camera_Controller:
                    break;
                case DeviceTypes.Lantronix_Serial_Port_Server:
                    break;
                case DeviceTypes.Priletra_Systems_Laser:
                    break;
                case DeviceTypes.TELVOTEC_Laser:
                    break;
                case DeviceTypes.TELVOTEC_MNS:
                    if (MassNotifier != null)
                    {
                        deviceList.Remove(MassNotifier);
                        MassNotifier.Dispose();
                        MassNotifier = null;
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    // The flag is cleared even when there was no notifier to remove.
                    HasMassNotifier = false;
                    break;
                default:
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName);
                        break;
                    }
            }
        }

        /// <summary>
        /// The chosen sub-device is moved to the given position. Position 0 becomes the
        /// configuration link and the source of connection state for the property handler. The
        /// index must be valid for List.Insert once the device has been removed.
        /// </summary>
        public override void SetDeviceIndex(DeviceTypes deviceType, int index)
        {
            String methodName = "::SetDeviceIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName);
                return;
            }
            ICommunicationsDevice device = null;
            switch (deviceType)
            {
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    // The streamer and MNS entries resolve to the same object whenever the
                    // notifier implements the audio interface, so either entry moves it.
                    device = AudioStreamer;
                    break;
                case DeviceTypes.MikroTik_Router:
                    // Router is always null in this class, so this entry reaches the null check
                    // below and returns with a trace.
                    device = Router;
                    break;
                case DeviceTypes.TELVOTEC_MNS:
                    device = MassNotifier;
                    break;
                default:
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName);
                        return;
                    }
            }
            if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName);
                return;
            }
            // Example: with [notifier, X] and index 1 for the notifier, removal gives [X] and
            // Insert gives [X, notifier]. An index equal to the count after removal appends, while
            // a larger or negative index throws ArgumentOutOfRangeException.
            deviceList.Remove(device);
            deviceList.Insert(index, device);
            HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
        }

        /// <summary>
        /// This rereads the shared settings. The ping rate setting is in seconds and is stored in
        /// milliseconds (5 becomes 5000). Pinging restarts only if it was running and tracking is
        /// still enabled. An unparseable terminate option falls back to Never.
        /// </summary>
        public override void LoadOptionSettings()
        {
            String methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // Settings for this device itself are applied first; the type checks below then decide
            // how each child is refreshed.
            LogDataStats = CommonLibrary.DataManager.Instance.SettingLogDataStats;
            // The ping state is sampled before StopPing, because after StopPing IsPinging would no
            // longer show whether pinging had been running.
            bool pinging = IsPinging;
            StopPing();
            PingProperties.Rate = CommonLibrary.DataManager.Instance.SettingAvailabilityPingRate * 1000;
            if (pinging && CommonLibrary.DataManager.Instance.SettingAvailabilityTrackingEnabled)
            {
                StartPing();
            }
            string terminateOptionString = DataManager.Instance.SettingTerminateAudioStreamOption;
            TerminateAudioStreamOptionsType terminateEnumeration = TerminateAudioStreamOptionsType.Never;
            // Enum.TryParse is case-sensitive here and also accepts numeric strings, even ones
            // with no matching member. A null, empty or unmatched name returns false and leads to
            // Never.
            bool parseResult = Enum.TryParse<TerminateAudioStreamOptionsType>(terminateOptionString, out terminateEnumeration);
            if (!parseResult)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName + ": invalid TerminateAudioStreamOption loaded: " + terminateOptionString);
                TerminateAudioStreamOption = TerminateAudioStreamOptionsType.Never;
            }
            else
            {
                TerminateAudioStreamOption = terminateEnumeration;
            }
            // These reconnect values are read before the child loops below, which pass the delay
            // down to each control child.
            ReconnectLostConnection = CommonLibrary.DataManager.Instance.SettingReconnectLostConnection;
            ReconnectLostConnectionDelay = CommonLibrary.DataManager.Instance.SettingReconnectLostConnectionDelay;
            // The constructors call this before any device list exists, so the per-device refresh
            // is skipped in that case.
            if (deviceList == null)
            {
                return;
            }
            if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                // LoadOptionSettings on a child resets its address and port, so they are saved
                // first and restored afterwards. Children never reconnect by themselves; they take
                // this device's reconnect delay.
                foreach (INetworkDevice device in deviceList)
                {
                    int webServerPort = device.WebPagePort;
                    string remoteIpAddress = device.RemoteIpAddress;
                    int remotePort = device.RemotePort;
                    device.LoadOptionSettings();
                    device.RemoteIpAddress = remoteIpAddress;
                    device.RemotePort = remotePort;
                    // The saved web port is written back only when it was 0.
                    if (webServerPort == 0)
                    {
                        device.WebPagePort = webServerPort;
                    }
                    if (device is IControlDevice)
                    {
                        IControlDevice controlDevice = device as IControlDevice;
                        controlDevice.ReconnectLostConnection = false;
                        controlDevice.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                    }
                }
                return;
            }
            // A plain streamer unit keeps its children's settings unchanged.
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer)
            {
                return;
            }
            // All other types, Edge included, reach this loop, where each child's settings are
            // reloaded while its address, control port and stream port are kept.
            foreach (INetworkDevice device in deviceList)
            {
                int webServerPort = device.WebPagePort;
                string remoteIpAddress = device.RemoteIpAddress;
                int remotePort = device.RemotePort;
                int rtpPort = 0;
                // The RTP stream port of a streaming child is also kept across the reload.
                if (device is BarixStreamingDevice)
                {
                    rtpPort = (device as BarixStreamingDevice).RtpStreamPort;
                }
                device.LoadOptionSettings();
                device.RemoteIpAddress = remoteIpAddress;
                device.RemotePort = remotePort;
                if (device is BarixStreamingDevice)
                {
                    (device as BarixStreamingDevice).RtpStreamPort = rtpPort;
                }
                if (webServerPort == 0)
                {
                    device.WebPagePort = webServerPort;
                }
                if (device is IControlDevice)
                {
                    IControlDevice controlDevice = device as IControlDevice;
                    controlDevice.ReconnectLostConnection = false;
                    controlDevice.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;
                }
            }
        }

        /// <summary>
        /// Network settings are sent through the notifier when it is a streamer-and-I/O unit,
        /// otherwise through the router. The request is recorded in UpdateConfigurationData, and
        /// any IP change is flagged. On failure both are cleared and the exception is rethrown.
        /// </summary>
        public override void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            String methodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // The test is on the notifier's type, not on HasMassNotifier. A notifier of another
            // kind falls through to the router branch, and with no router the call throws
            // NotSupportedException, unlike the overload below, which then does nothing.
            if (MassNotifier is ITelvotecMassNotificationStreamerIoDevice)
            {
                if (!MassNotifierConnected)
                {
                    throw new System.InvalidOperationException("MassNotifier not connected");
                }
                try
                {
                    // The request is recorded with its target device before it is sent. If the
                    // send throws, the catch below discards the record again.
                    UpdateConfigurationData = new UpdateConfigurationDataType(
                        MassNotifier, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    // Example: a notifier at address A asked for address B sets the flag, while
                    // asking for A again leaves the flag as it was rather than clearing it.
                    if (remoteIpAddress != MassNotifier.RemoteIpAddress)
                    {
                        ipAddressUpdated = true;
                    }
                    MassNotifier.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else if (HasRouter)
            {
                // The router branch repeats the notifier sequence, with the router as the target
                // and its connection as the guard.
                if (!RouterConnected)
                {
                    throw new System.InvalidOperationException("Router not connected");
                }
                try
                {
                    UpdateConfigurationData = new UpdateConfigurationDataType(
                        Router, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    if (remoteIpAddress != Router.RemoteIpAddress)
                    {
                        ipAddressUpdated = true;
                    }
                    Router.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else throw new NotSupportedException("No valid device to configure");
        }

        /// <summary>
        /// This overload ignores the web port and URL arguments. If neither a streamer-and-I/O
        /// notifier nor a router is present, it does nothing rather than throwing.
        /// </summary>
        public override void UpdateConfiguration(
            string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration,
            int webServerPort, string url1, string url2, string url3)
        {
            String methodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // Uses the same two branches and guards as the five-argument overload.
            if (MassNotifier is ITelvotecMassNotificationStreamerIoDevice)
            {
                if (!MassNotifierConnected)
                {
                    throw new System.InvalidOperationException("MassNotifier not connected");
                }
                try
                {
                    UpdateConfigurationData = new UpdateConfigurationDataType(
                        MassNotifier, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    if (remoteIpAddress != MassNotifier.RemoteIpAddress)
                    {
                        ipAddressUpdated = true;
                    }
                    MassNotifier.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else if (HasRouter)
            {
                if (!RouterConnected)
                {
                    throw new System.InvalidOperationException("Router not connected");
                }
                try
                {
                    UpdateConfigurationData = new UpdateConfigurationDataType(
                        Router, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    if (remoteIpAddress != Router.RemoteIpAddress)
                    {
                        ipAddressUpdated = true;
                    }
                    Router.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Takes its values from the event arguments, with a flag for each field. Unlike the other
        /// overloads it tries the router first, and the notifier branch hands the whole argument
        /// object to the notifier instead of separate values.
        /// </summary>
        public void UpdateConfiguration(UpdateNetworkConfigurationEventArgs e, bool updateDeviceName = false, string deviceName = "")
        {
            String methodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (HasRouter)
            {
                if (!RouterConnected)
                {
                    throw new System.InvalidOperationException("Router not connected");
                }
                try
                {
                    AddressConfigurationType acType = AddressConfigurationType.Static;
                    if (e.UpdateIpAddress)
                    {
                        if (e.IpAddress == "0.0.0.0")
                        {
                            acType = AddressConfigurationType.DHCP;
                        }
                    }
                    // Recorded before the unflagged fields are filled in below, so the record
                    // holds the event's raw values and the deviceName argument as given.
                    UpdateConfigurationData = new UpdateConfigurationDataType(
                        Router, e.IpAddress, e.SubnetMask, deviceName, e.Gateway,
                        acType);
                    if (e.UpdateIpAddress)
                    {
                        if (e.IpAddress != Router.RemoteIpAddress)
                        {
                            ipAddressUpdated = true;
                        }
                    }
                    // Fields not flagged for update are replaced with the router's current values,
                    // so the router receives a complete set. These writes go into e, so the caller
                    // sees the filled-in values afterwards.
                    if (!e.UpdateSubnetMask)
                    {
                        e.SubnetMask = Router.SubnetMask;
                    }
                    if (!updateDeviceName)
                    {
                        deviceName = Router.DeviceName;
                    }
                    if (!e.UpdateGateway)
                    {
                        e.Gateway = Router.StaticIpGateway;
                    }
                    Router.UpdateConfiguration(e.IpAddress, e.SubnetMask, deviceName, e.Gateway, acType);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else if (HasMassNotifier)
            {
                if (!MassNotifierConnected)
                {
                    throw new System.InvalidOperationException("Mass notifier not connected");
                }
                // This path needs the concrete network-device class because it uses that class's
                // overload taking the event arguments; a notifier of any other class gives
                // NotSupportedException.
                TelvotecMassNotificationNetworkDevice massNotifier = MassNotifier as TelvotecMassNotificationNetworkDevice;
                if (massNotifier == null)
                {
                    throw new System.NotSupportedException("No valid device to configure");
                }
                try
                {
                    // Only the IP-change flag is worked out on this path; no configuration record
                    // is created before the call.
                    if (e.UpdateIpAddress)
                    {
                        if (e.IpAddress != massNotifier.RemoteIpAddress)
                        {
                            ipAddressUpdated = true;
                        }
                    }
                    massNotifier.UpdateConfiguration(e);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else throw new NotSupportedException("No valid device to configure");
        }

        public void QueryVolume()
        {
            throw new System.NotImplementedException();
        }

        public void SetDefaultVolume()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// An empty name throws, but a disconnected streamer is only traced and the call returns.
        /// When a playback delay is configured, power is forced on first so the amplifier is ready.
        /// </summary>
        public void Play(string fileName)
        {
            String methodName = "::Play";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(className + methodName);
            }
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": Audio Streamer Not Connected");
                return;
            }
            if (AudioStreamer.PlaybackDelay > 0)
            {
                AudioStreamer.PowerState = true;
            }
            AudioStreamer.Play(fileName);
        }

        /// <summary>
        /// Always applies both the volume and the repeat flag, then goes through the five-argument
        /// overload.
        /// </summary>
        public void Play(string fileName, int volumePercentage, bool repeat)
        {
            String methodName = "::Play";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            Play(fileName, true, volumePercentage, true, repeat);
        }

        /// <summary>
        /// Volume and repeat are applied before playback, even if the streamer then turns out to be
        /// disconnected.
        /// </summary>
        public void Play(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            String methodName = "::PlayAudioStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // VolumePercentage ignores writes while this device is disconnected, so the volume
            // takes effect only when connected, while repeat is written to the notifier either
            // way.
            if (setVolume)
            {
                VolumePercentage = volumePercentage;
            }
            if (setRepeat)
            {
                Repeat = repeat;
            }
            Play(fileName);
        }

        /// <summary>
        /// Repeat is always applied from the preset, while volume is applied only when the preset
        /// asks for it.
        /// </summary>
        public void Play(AudioPresetType preset)
        {
            String methodName = "::Play";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            Play(preset.FilePath, preset.SetVolume, preset.Volume, true, preset.Repeat);
        }

        /// <summary>
        /// Uses the same order as Play: connection check, then power on when a playback delay is
        /// configured, then the request.
        /// </summary>
        public void PlayMicrophone()
        {
            String methodName = "::PlayMicrophoneStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": Audio Streamer Not Connected");
                return;
            }
            if (AudioStreamer.PlaybackDelay > 0)
            {
                AudioStreamer.PowerState = true;
            }
            AudioStreamer.PlayMicrophone();
        }

        /// <summary>
        /// Only the volume is optional here; the repeat setting is left as it was.
        /// </summary>
        public void PlayMicrophone(bool setVolume = false, int volumePercentage = 0)
        {
            String methodName = "::PlayMicrophoneStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (setVolume)
            {
                VolumePercentage = volumePercentage;
            }
            PlayMicrophone();
        }

        /// <summary>
        /// Plays at the current volume, since setVolume is passed as false.
        /// </summary>
        public void PlayAlertTone()
        {
            String methodName = "::PlayAlertTone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            PlayAlertTone(false, 0);
        }

        /// <summary>
        /// A configured alert-tone file is used when it exists; otherwise the built-in tone is
        /// used. Both are sent as G.726 at 32 kbit/s, with repeat on. A single Read call is assumed
        /// to fill the buffer.
        /// </summary>
        public void PlayAlertTone(bool setVolume = false, int volume = 0)
        {
            String methodName = "::PlayAlertTone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            Byte[] sampleData = null;
            if (!String.IsNullOrEmpty(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath) && File.Exists(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath))
            {
                using (FileStream fileStream = File.OpenRead(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath))
                {
                    sampleData = new byte[fileStream.Length];
                    fileStream.Read(sampleData, 0, sampleData.Length);
                    // The two true arguments turn repeat on before playback. The names CustomAlert
                    // and Alert tell the two tone sources apart.
                    PlayAudioStream(sampleData, NAudio.Telvotec.AudioIo.RtpPayloadType.G726_32, setVolume, volume, true, true, "CustomAlert");
                }
            }
            else
            {
                // Without a usable file path the tone comes from the settings object as an
                // unmanaged memory stream; this method does not dispose it.
                UnmanagedMemoryStream memoryStream = AudioStreamerLibrary.DataManager.Instance.AlertTone;
                sampleData = new byte[memoryStream.Length];
                memoryStream.Read(sampleData, 0, sampleData.Length);
                PlayAudioStream(sampleData, NAudio.Telvotec.AudioIo.RtpPayloadType.G726_32, setVolume, volume, true, true, "Alert");
            }
        }

        /// <summary>
        /// Uses the same checks and power step as Play(string), and empty text throws
        /// ArgumentNullException.
        /// </summary>
        public void PlayTextToSpeech(string text)
        {
            String methodName = "::PlayTextToSpeech";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (String.IsNullOrEmpty(text))
            {
                throw new ArgumentNullException(className + methodName);
            }
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": Audio Streamer Not Connected");
                return;
            }
            if (AudioStreamer.PlaybackDelay > 0)
            {
                AudioStreamer.PowerState = true;
            }
            AudioStreamer.PlayTextToSpeech(text);
        }

        /// <summary>
        /// Volume and repeat are written before the connection check, as in the Play overloads.
        /// </summary>
        public void PlayTextToSpeech(string text, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            String methodName = "::PlayTextToSpeechStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (setVolume)
            {
                VolumePercentage = volumePercentage;
            }
            if (setRepeat)
            {
                Repeat = repeat;
            }
            PlayTextToSpeech(text);
        }

        /// <summary>
        /// Sends the data with no change to volume or repeat; the payload type defaults to unknown.
        /// </summary>
        public void PlayAudioStream(Byte[] audioData, RtpPayloadType rtpPayloadType = RtpPayloadType.unknown, string name = "audioStream")
        {
            String methodName = "::PlayAudioStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            PlayAudioStream(audioData, rtpPayloadType, false, 0, false, false, name);
        }

        /// <summary>
        /// Null data throws, and a disconnected streamer returns silently. Volume and repeat are
        /// set only after the connection check, unlike in the Play overloads.
        /// </summary>
        public void PlayAudioStream(Byte[] audioData, RtpPayloadType rtpPayloadType, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false, string name = "audioStream")
        {
            String methodName = "::PlayAudioStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // default(Byte[]) is null, so only a null array throws; an empty array is passed on to
            // the streamer.
            if (audioData == default(Byte[]))
            {
                throw new ArgumentNullException(className + methodName);
            }
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": Audio Streamer Not Connected");
                return;
            }
            if (setVolume)
            {
                VolumePercentage = volumePercentage;
            }
            if (setRepeat)
            {
                Repeat = repeat;
            }
            // Power is forced on after volume and repeat are set and before the data is sent.
            if (AudioStreamer.PlaybackDelay > 0)
            {
                AudioStreamer.PowerState = true;
            }
            AudioStreamer.PlayAudioStream(audioData, rtpPayloadType, name);
        }

        public void Pause()
        {
            String methodName = "::Pause";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            throw new System.NotImplementedException(className + methodName);
        }

        public void Resume()
        {
            String methodName = "::Resume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            throw new System.NotImplementedException(className + methodName);
        }

        /// <summary>
        /// These pass-through calls do not check for a null streamer or a missing connection.
        /// </summary>
        public void PlayIpawsAudio(Byte[] voiceMessage, String voiceMessageMimeType,
            Int32 repeatCount, Byte[] precursorSound, String precursorSoundMimeType, Boolean repeatPrecursorSound = false)
        {
            String methodName = "::PlayIpawsAudio";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            AudioStreamer.PlayIpawsAudio(voiceMessage, voiceMessageMimeType, repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound);
        }

        public void PlaySineWave(float frequency, int duration)
        {
            String methodName = "::PlaySineWave";
            // Traced at Information level under the streamer trace id, unlike the other play
            // calls, which trace at Verbose under the common id.
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceId.AudioStreamerLibrary, className + methodName);
            AudioStreamer.PlaySineWave(frequency, duration);
        }

        public void PlayNetworkStream(String url)
        {
            String methodName = "::PlayNetworkStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            AudioStreamer.PlayNetworkStream(url);
        }

        public void PlayNetworkDownload(String url, RtpPayloadType rtpPayloadType = RtpPayloadType.unknown)
        {
            String methodName = "::PlayNetworkDownload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            AudioStreamer.PlayNetworkDownload(url, rtpPayloadType);
        }

        public void PlayEmbeddedResource()
        {
            String methodName = "::PlayEmbeddedResource";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            AudioStreamer.PlayEmbeddedResource();
        }

        /// <summary>
        /// With both flags false this behaves exactly like the parameterless overload.
        /// </summary>
        public void PlayEmbeddedResource(bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            String methodName = "::PlayEmbeddedResource";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (setVolume)
            {
                VolumePercentage = volumePercentage;
            }
            if (setRepeat)
            {
                Repeat = repeat;
            }
            PlayEmbeddedResource();
        }

        public void Stop()
        {
            // use this method to terminate audio streams
            String methodName = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // Stopping goes through the notifier and only while MassNotifierConnected; otherwise
            // the call does nothing and reports nothing.
            if (MassNotifierConnected)
            {
                MassNotifier.Stop();
            }
        }

        /// <summary>
        /// The search ignores case and checks each file's name first and then its key; the first
        /// match is played. Remote playback that is already running, a missing connection or an
        /// empty name throws. A name that matches nothing throws FileNotFoundException.
        /// </summary>
        public void PlayRemoteFile(string fileName)
        {
            String methodName = "::PlayRemoteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            try
            {
                // An empty name is treated like null and throws ArgumentNullException before the
                // connection is checked.
                if (String.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException(className + methodName + ": fileName == null");
                }
                if (!MassNotifierConnected)
                {
                    throw new InvalidOperationException(className + methodName + ": Mass Notifier Not Connected");
                }
                if (MassNotifier.RemotePlaybackActive)
                {
                    throw new InvalidOperationException(className + methodName + ": RemotePlaybackActive == true");
                }
                // Example: 'Alarm.WAV' becomes 'alarm.wav' and matches a file named 'ALARM.wav' or
                // a key 'alarm.WAV'. ToLower uses the current culture, so results can differ
                // between cultures for some letters.
                string searchString = fileName.ToLower();
                // Walks the notifier's live list rather than the cached copy behind
                // RemoteAudioFiles, so a file added since the last refresh is still found.
                foreach (var audioFile in MassNotifier.RemoteAudioFiles)
                {
                    if (!String.IsNullOrEmpty(audioFile.Name) && audioFile.Name.ToLower() == searchString)
                    {
                        // The matched file's own name or key is sent, keeping its original case
                        // rather than the caller's text.
                        MassNotifier.PlayRemoteAudioFileByName(audioFile.Name);
                        // The start trace records the time of day in milliseconds together with
                        // the requested name.
                        Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TraceId.StartupOrder, EndpointDescription + ": TelvotecMnsDeviceGen2" + methodName + ": " + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString() + ": " + fileName);
                        return;
                    }
                    if (!String.IsNullOrEmpty(audioFile.Key) && audioFile.Key.ToLower() == searchString)
                    {
                        MassNotifier.PlayRemoteAudioFileByKey(audioFile.Key);
                        Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TraceId.StartupOrder, EndpointDescription + ": TelvotecMnsDeviceGen2" + methodName + ": " + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString() + ": " + fileName);
                        return;
                    }
                }
                // Reached only after the whole list was searched without a match, which includes
                // an empty list.
                throw new System.IO.FileNotFoundException(className + methodName + ": remote file name not found: " + fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Volume is set before PlayRemoteFile runs its checks, so it changes even when the play
        /// then throws.
        /// </summary>
        public void PlayRemoteFile(string fileName, int volumePercentage)
        {
            String methodName = "::PlayRemoteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            VolumePercentage = volumePercentage;
            PlayRemoteFile(fileName);
        }

        /// <summary>
        /// Volume and repeat are set before the checks in PlayRemoteFile, so they change even if
        /// the play is refused.
        /// </summary>
        public void PlayRemoteFile(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            String methodName = "::PlayRemoteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (setVolume)
            {
                VolumePercentage = volumePercentage;
            }
            if (setRepeat)
            {
                Repeat = repeat;
            }
            PlayRemoteFile(fileName);
        }

        /// <summary>
        /// Uploads are refused while remote playback is running or another transfer is active. Only
        /// one transfer can run at a time.
        /// </summary>
        public void AddRemoteAudioFile(string localFilePath, string description = "")
        {
            String methodName = "::AddRemoteAudioFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (String.IsNullOrEmpty(localFilePath))
            {
                throw new ArgumentNullException(className + methodName);
            }
            // A disconnected notifier is both traced as an error and thrown, unlike the play
            // calls, which only trace.
            if (!MassNotifierConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": Mass Notifier Not Connected");
                throw new System.InvalidOperationException(className + methodName + ": MassNotifierConnected == false");
            }
            if (RemotePlaybackActive)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, EndpointDescription + ": TelvotecMnsDeviceGen2" + methodName + ": transfer failed because audio is active");
                throw new System.InvalidOperationException(className + methodName + ": RemotePlaybackActive == true");
            }
            if (FileTransferStatus.IsActive)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, EndpointDescription + ": TelvotecMnsDeviceGen2" + methodName + ": transfer failed because transfer already in progress");
                throw new System.InvalidOperationException(className + methodName + ": FtpInProgress == true");
            }
            (MassNotifier as IRemoteAudioPlayer).AddRemoteAudioFile(localFilePath, description);
        }

        /// <summary>
        /// Uses the same guards as AddRemoteAudioFile, but reads them directly from the notifier
        /// rather than through this device's wrappers.
        /// </summary>
        public void RemoveRemoteAudioFile(string remoteFileName)
        {
            String methodName = "::RemoveRemoteAudioFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (String.IsNullOrEmpty(remoteFileName))
            {
                throw new ArgumentNullException(className + methodName);
            }
            if (!MassNotifierConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": Mass Notifier Not Connected");
                throw new System.InvalidOperationException(className + methodName + ": MassNotifierConnected == false");
            }
            if (MassNotifier.RemotePlaybackActive)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, EndpointDescription + ": TelvotecMnsDeviceGen2" + methodName + ": transfer failed because audio is active");
                throw new System.InvalidOperationException(className + methodName + ": RemotePlaybackActive == true");
            }
            if (MassNotifier.FileTransferStatus.IsActive)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, EndpointDescription + ": TelvotecMnsDeviceGen2" + methodName + ": transfer failed because transfer already in progress");
                throw new System.InvalidOperationException(className + methodName + ": FtpInProgress == true");
            }
            MassNotifier.RemoveRemoteAudioFile(remoteFileName);
        }
        /// <summary>
        /// Virtual, and checks only the name and the connection, so a description can be changed
        /// during playback or during a transfer.
        /// </summary>
        public virtual void SetAudioFileDescription(string remoteFileName, string description)
        {
            String methodName = "::SetAudioFileDescription";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (String.IsNullOrEmpty(remoteFileName))
            {
                throw new ArgumentNullException(className + methodName);
            }
            if (!MassNotifierConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": Mass Notifier Not Connected");
                throw new System.InvalidOperationException(className + methodName + ": MassNotifierConnected == false");
            }
            MassNotifier.SetAudioFileDescription(remoteFileName, description);
        }

        public void SetDigitalOutput(int outputNumber, bool value)
        {
            String methodName = "::SetDigitalOutput";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // With the I/O device disconnected, the call is traced and ignored rather than thrown.
            if (!IoDeviceConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": I/O Device Not Connected");
                return;
            }
            // No range check is made here; the output number reaches the I/O device as given.
            IoDevice.SetDigitalOutput(outputNumber, value);
        }

        /// <summary>
        /// Returns quietly, like SetDigitalOutput, when the I/O view is not connected.
        /// </summary>
        public void SetRelay(int relayNumber, bool value)
        {
            String methodName = "::SetRelay";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (!IoDeviceConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": I/O Device Not Connected");
                return;
            }
            IoDevice.SetRelay(relayNumber, value);
        }

        #endregion PublicMethods
        #endregion Public Members

        #region Protected Members
        #region Protected Fields

        /// <summary>
        /// Shared by all instances and keyed by double, so lookups must use exact step values such
        /// as 45.0. SplAtOneMeter's int step converts to double implicitly for the lookup.
        /// </summary>
        protected static Dictionary<double, double> VolumePercentageOfMaxSpl;

        #endregion Protected Fields

        #region Protected Methods

        /// <summary>
        /// This runs from the base class, so the defaults, collections and lock below exist before
        /// any constructor body runs. The volume-to-SPL table is static, and each new instance
        /// rebuilds it.
        /// </summary>
        protected override void InitializeProperties()
        {
            String methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // Base defaults are set first, so the values below override them.
            base.InitializeProperties();

            PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_MNS;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            ReadXmlEndElementName = className;
            // SplAtOneMeter uses this speaker type as the key for the maximum SPL.
            SpeakerType = SpeakerTypes.Quad_360X;
            TerminateAudioStreamOption = TerminateAudioStreamOptionsType.Never;

            // The keys are volume percentages in steps of 5 from 0 to 100. The values are the
            // fraction of the speaker's maximum SPL. The curve is steep at low volume (0.33 at
            // 10%) and flat near the top (0.89 at 50%, 1.0 at 100%). SplAtOneMeter reads the
            // step at or below the volume.
            VolumePercentageOfMaxSpl = new Dictionary<double, double>();
            // Add throws on a repeated key, so each step appears once. Since the dictionary is
            // shared, every instance reads the table built by the latest InitializeProperties.
            VolumePercentageOfMaxSpl.Add(0.0, 0.0);
            VolumePercentageOfMaxSpl.Add(5.0, 0.13856015779092704);
            VolumePercentageOfMaxSpl.Add(10.0, 0.33136094674556216);
            VolumePercentageOfMaxSpl.Add(15.0, 0.47928994082840237);
            VolumePercentageOfMaxSpl.Add(20.0, 0.6109467455621301);
            VolumePercentageOfMaxSpl.Add(25.0, 0.7470414201183432);
            VolumePercentageOfMaxSpl.Add(30.0, 0.8106508875739645);
            VolumePercentageOfMaxSpl.Add(35.0, 0.8306213017751479);
            VolumePercentageOfMaxSpl.Add(40.0, 0.8498520710059172);
            VolumePercentageOfMaxSpl.Add(45.0, 0.875);
            VolumePercentageOfMaxSpl.Add(50.0, 0.8883136094674556);
            VolumePercentageOfMaxSpl.Add(55.0, 0.9016272189349113);
            VolumePercentageOfMaxSpl.Add(60.0, 0.9142011834319527);
            VolumePercentageOfMaxSpl.Add(65.0, 0.9267751479289941);
            VolumePercentageOfMaxSpl.Add(70.0, 0.9393491124260355);
            VolumePercentageOfMaxSpl.Add(75.0, 0.9504437869822485);
            VolumePercentageOfMaxSpl.Add(80.0, 0.9630177514792899);
            VolumePercentageOfMaxSpl.Add(85.0, 0.9844674556213018);
            VolumePercentageOfMaxSpl.Add(90.0, 0.9903846153846154);
            VolumePercentageOfMaxSpl.Add(95.0, 0.9955621301775148);
            VolumePercentageOfMaxSpl.Add(100.0, 1.0);

            // The flag starts false, and the two string fields start empty rather than null, so
            // their getters trace until the notifier fills them.
            ipAddressUpdated = false;
            remoteAudioFiles = new List<AudioFileInfoType>();
            subnetMask = String.Empty;
            ipGatewayAddress = String.Empty;

            // The lock must exist before RemoteAudioFiles or updateRemoteAudioFilesFromMns can
            // run, which is why it is created during property initialization.
            remoteAudioFilesLock = new object();

            // This wrapper is built once, so AddDevice can subscribe and remove the same delegate
            // instance.
            EventHandlerMassNotifierPropertyChanged = new PropertyChangedEventHandler(massNotifier_PropertyChanged);
        }

        /// <summary>
        /// Adds only a trace to the base connection logic; DeviceConnect below does the same.
        /// </summary>
        protected override void OpenConnection()
        {
            String methodName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            base.OpenConnection();
        }

        protected override void DeviceConnect(ICommunicationsDevice device)
        {
            String methodName = "::DeviceConnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            base.DeviceConnect(device);
        }

        protected override void CloseConnection(string reason)
        {
            String methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // If the unit asks to be muted on close, it is muted while it is still connected,
            // before the base class closes the link.
            if (MassNotifierConnected && MassNotifier.MuteOnClose)
            {
                MassNotifier.Mute = true;
            }
            base.CloseConnection(reason);
        }

        /// <summary>
        /// This builds the sub-devices for a unit type and takes this device's web port and
        /// endpoint from the one that fronts it. For Edge that is the notifier. For MNS and RX it
        /// is the router. For 360X and Streamer it is the streamer, whose web port is forced to 0
        /// first. TelvotecType is set last, after the devices exist.
        /// </summary>
        protected override void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
        {
            String methodName = "::CreateTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            switch (telvotecDeviceType)
            {
                case TelvotecDeviceTypes.Ixvilix_Edge:
                    {
                        AddDevice(DeviceTypes.Ixvilix_EDGE);
                        WebPagePort = MassNotifier.WebPagePort;
                        RemoteEndPoint = MassNotifier.RemoteEndPoint;
                        // The streamer is the notifier cast to IAudioCompositeDevice, so this step
                        // assumes that the object created by AddDevice implements it.
                        AudioStreamer.PlaybackDelay = MassNotificationLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
                        break;
                    }
                case TelvotecDeviceTypes.TELVOTEC_RX:
                    {
                        // DeviceTypes values 0 to 6 inclusive are added in numeric order.
                        for (int i = 0; i <= 6; i++)
                        {
                            // Each value goes through AddDevice, where the base class handles it
                            // and this class adds work only for the Edge entry.
                            AddDevice((DeviceTypes)i);
                        }
                        WebPagePort = Router.WebPagePort;
                        RemoteEndPoint = Router.RemoteEndPoint;
                        break;
                    }
                case TelvotecDeviceTypes.TELVOTEC_MNS:
                    {
                        // These three entries pass through the base AddDevice; the override in
                        // this class adds nothing for them.
                        AddDevice(DeviceTypes.MikroTik_Router);
                        AddDevice(DeviceTypes.TELVOTEC_MNS);
                        AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        WebPagePort = Router.WebPagePort;
                        RemoteEndPoint = Router.RemoteEndPoint;
                        // MNS and Edge read the amplifier power-on delay from the
                        // mass-notification settings, while MNS-7U and 360X read it from the
                        // streamer settings.
                        AudioStreamer.PlaybackDelay = MassNotificationLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
                        break;
                    }
                case TelvotecDeviceTypes.TELVOTEC_MNS_7U:
                    {
                        AddDevice(DeviceTypes.MikroTik_Router);
                        AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        WebPagePort = Router.WebPagePort;
                        RemoteEndPoint = Router.RemoteEndPoint;
                        AudioStreamer.PlaybackDelay = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
                        break;
                    }
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    {
                        AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        // Port 0 is written first and then copied up, so this device also reports
                        // a web port of 0.
                        AudioStreamer.WebPagePort = 0;
                        WebPagePort = AudioStreamer.WebPagePort;
                        RemoteEndPoint = AudioStreamer.RemoteEndPoint;
                        AudioStreamer.PlaybackDelay = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
                        break;
                    }
                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    {
                        AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                        AudioStreamer.WebPagePort = 0;
                        WebPagePort = AudioStreamer.WebPagePort;
                        RemoteEndPoint = AudioStreamer.RemoteEndPoint;
                        // A plain streamer has no amplifier power-up wait, so playback starts
                        // without first forcing power on.
                        AudioStreamer.PlaybackDelay = 0;
                        break;
                    }
                // Custom builds no sub-devices here; LoadOptionSettings has a separate path for
                // this type.
                case TelvotecDeviceTypes.Custom:
                    break;
                default:
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName);
                        // An unknown type is still stored in TelvotecType below, with the
                        // description set to unknown device.
                        DeviceDescription = "unknown device";
                        break;
                    }
            }
            TelvotecType = telvotecDeviceType;
        }

        /// <summary>
        /// Only Edge gets a specific description, and it is the MNS one. Every other type is traced
        /// as unknown here. The delay rules below then apply to MNS, 360X and 7U, and the reset
        /// interval is never lowered.
        /// </summary>
        protected override void InitializeTelvotecDeviceType()
        {
            String methodName = "::InitializeTelvotecDeviceType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            switch (TelvotecType)
            {
                case TelvotecDeviceTypes.Ixvilix_Edge:
                    {
                        DeviceDescription = DEFAULT_TELVOTEC_MNS_DEVICE_DESCRIPTION;
                        // Only the flag is set here; the notifier object itself is created by
                        // AddDevice.
                        HasMassNotifier = true;
                        break;
                    }
                default:
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName);
                        DeviceDescription = "unknown device";
                        break;
                    }
            }
            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS)
            {
                PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_MNS;
                // Skipped without a notifier, leaving the interval as it was.
                if (MassNotifier != null)
                {
                    DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, MassNotifier.DeviceResetTimerInterval);
                }
            }
            else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X || TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
            {
                PowerOnConnectDelay = DEFAULT_POWER_ON_CONNECT_DELAY_360X;
                // Skipped without a streamer view, leaving the interval as it was.
                if (AudioStreamer != null)
                {
                    DeviceResetTimerInterval = Math.Max(DeviceResetTimerInterval, AudioStreamer.DeviceResetTimerInterval);
                }
            }
        }

        protected override void UpdateConfigureConnections()
        {
            String methodName = "::UpdateConfigureConnections";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // Device 0 of the list decides which device is the configuration link: the router, or
            // else the mass notifier. Failing to connect that device ends configure mode with an
            // exception.
            ICommunicationsDevice lastRecordedConfigureConnection = GetDevice(0);
            bool power;
            INetworkControlDevice powerControllerDevice;
            // The link is matched by identity against device 0. If device 0 is neither the router
            // nor the notifier, no connection is attempted and only the loops below run.
            if (HasRouter && Router.Equals(lastRecordedConfigureConnection))
            {
                power = true;
                powerControllerDevice = GetPowerControllerDevice();
                // The streamer is connected only if the router is the power controller and reports
                // power on, or if there is no such controller. A failed streamer connect is closed
                // and ignored, not thrown.
                if (powerControllerDevice != null && Router.Equals(powerControllerDevice as INetworkDevice))
                {
                    // Power stays true unless the router is the power controller, in which case
                    // its PowerState decides whether the streamer is tried.
                    power = powerControllerDevice.PowerState;
                }
                // A router that is already connected is used as it is; only a disconnected one is
                // connected here.
                if (Router.NotConnected)
                {
                    try
                    {
                        Router.Connect();
                    }
                    catch (Exception ex)
                    {
                        Router.Close("Failed to connect: " + ex.ToString());
                        ConfigureState = false;
                        // ConfigureState is switched off before the throw, so a failed connect to
                        // the configuration link always ends configure mode.
                        throw new Exception("Failed to connect to the router at : " + Router.RemoteEndPoint.ToString());
                    }
                }
                if (power)
                {
                    if (HasAudioStreamer && AudioStreamer.NotConnected)
                    {
                        try
                        {
                            // A streamer connect failure is closed and otherwise ignored, so the
                            // method carries on to the loops below.
                            AudioStreamer.Connect();
                        }
                        catch (Exception ex)
                        {
                            AudioStreamer.Close("Failed to connect: " + ex.ToString());
                        }
                    }
                }
            }
            else if (HasMassNotifier && MassNotifier.Equals(lastRecordedConfigureConnection))
            {
                // An already connected notifier is used as it is, without the pause.
                if (MassNotifier.NotConnected)
                {
                    try
                    {
                        MassNotifier.Connect();
                        // This gives the notifier 200 ms after connecting before the other devices
                        // are checked or closed.
                        System.Threading.Thread.Sleep(200);
                    }
                    catch (Exception ex)
                    {
                        MassNotifier.Close("Failed to connect: " + ex.ToString());
                        ConfigureState = false;
                        throw new Exception("Failed to connect to the audio streamer at : " + MassNotifier.RemoteIpAddress + ":" + MassNotifier.RemotePort.ToString());
                    }
                }
            }

            // Devices that cannot be configured are disconnected during configuration. At least
            // one configurable device must remain connected, or configure mode is switched off and
            // an exception is thrown.
            for (int i = 0; i < deviceList.Count; i++)
            {
                // Only devices that are not configurable and are still connected are closed;
                // configurable ones keep their connections.
                if (!(deviceList[i] is IConfigurableNetworkDevice) && !deviceList[i].NotConnected)
                {
                    deviceList[i].Close("Configuring the TELVOTEC and " + deviceList[i].DeviceDescription + " does not need to be connected.");
                }
            }
            foreach (ICommunicationsDevice device in deviceList)
            {
                if (device is IConfigurableNetworkDevice && !device.NotConnected)
                {
                    return;
                }
            }
            // Reached when no configurable device is connected, including when the list is empty.
            ConfigureState = false;
            throw new Exception(className + methodName + ": failed to connect to any configurable devices");

        }

        /// <summary>
        /// The power controller depends on the unit type: the router for MNS, the streamer for
        /// MNS-7U and 360X, and the base rule for every other type.
        /// </summary>
        protected override INetworkControlDevice GetPowerControllerDevice()
        {
            String methodName = "::GetPowerControllerDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            switch (TelvotecType)
            {
                case TelvotecDeviceTypes.TELVOTEC_MNS:
                    {
                        return Router;
                    }
                case TelvotecDeviceTypes.TELVOTEC_MNS_7U:
                    {
                        return AudioStreamer;
                    }
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    {
                        return AudioStreamer;
                    }
                default:
                    {
                        return base.GetPowerControllerDevice();
                    }
            }
        }

        #region Status

        protected override void UpdateCompositeProperties()
        {
            String methodName = "::UpdateCompositeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // This builds the two readable lines shown to the operator. Status collects connection
            // problems and faults, and reads "OK" when there are none. Activity collects relays,
            // inputs, playback and unit flags, and reads "none" when there are none. Items are
            // joined with ". ", and any comma inside an item becomes a period, so a fault text "A,
            // B" and fan alert "Fan1RotorLocked" become "A. B. Fan1RotorLocked". Any exception is
            // traced rather than thrown. The finally block always pushes the result and logs the
            // connection interval, even after an early return or an exception.
            try
            {
                // Every separator below comes from this one character. Lists built with ", " are
                // rewritten to use it, so changing it changes the whole output format.
                char separatorOld = '.';
                string itemSeparator = separatorOld + " ";
                // These three early exits leave the sub-device sections unevaluated. Whatever the
                // faults are, a disconnected, connecting or powered-off unit shows only one state
                // word.
                if (NotConnected)
                {
                    // SatelliteStatus is set only in these three early exits; the full path below
                    // leaves it as it was.
                    Status = "Disconnected";
                    Activity = "none";
                    SatelliteStatus = "Disconnected";
                    return;
                }
                else if (ConnectionState == ConnectionStateType.Connecting)
                {
                    Status = "Connecting";
                    Activity = "none";
                    SatelliteStatus = "Disconnected";
                    return;
                }
                else if (!PowerState && !(TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U))
                {
                    // The MNS-7U type skips this power test, so its text is built even while it is
                    // powered off.
                    Status = "Power Off";
                    Activity = "none";
                    SatelliteStatus = "Disconnected";
                    return;
                }
                // This local value shadows the field. It records what this pass saw and is
                // compared with the AudioActive property after the MassNotifier section. A
                // mismatch is only traced; neither value is corrected here.
                bool audioActive = false;

                List<string> statusRollupList = new List<string>();//Display: Status
                List<string> activityRollupList = new List<string>();//Display: Activity

                #region Router

                if (HasRouter)
                {
                    // Connected, and any other state, falls to the else branch, where only CPU
                    // load is examined.
                    if (Router.ConnectionState == ConnectionStateType.Not_Connected || Router.ConnectionState == ConnectionStateType.Disconnected)
                    {
                        statusRollupList.Add("Router Disconnected");
                    }
                    else if (Router.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusRollupList.Add("Router Connecting");
                    }
                    else
                    {
                        // Router CPU load shows as activity only above 50, and only while the
                        // router is neither disconnected nor connecting.
                        if (Router.SystemResourcePrintFields != null && Router.SystemResourcePrintFields.CpuLoad > 50)
                        {
                            // Example: a CPU load of 73 adds 'Router: CPU Load: 73' to Activity,
                            // while 50 adds nothing.
                            activityRollupList.Add("Router: CPU Load: " + Router.SystemResourcePrintFields.CpuLoad.ToString());
                        }
                    }
                }

                #endregion Router
                #region MassNotifier

                if (HasMassNotifier)
                {
                    // States other than the three named here count as connected for this section.
                    if (MassNotifier.ConnectionState == ConnectionStateType.Not_Connected || MassNotifier.ConnectionState == ConnectionStateType.Disconnected)
                    {
                        statusRollupList.Add("Mass Notifier Disconnected");
                    }
                    else if (MassNotifier.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusRollupList.Add("Mass Notifier Connecting");
                    }
                    else
                    {
                        // Faults go to Status, but StatusFlags go to Activity below. The same flag
                        // byte therefore decides whether this block runs and whether the Activity
                        // block runs.
                        if ((int)MassNotifier.Status.DeviceFaults.FaultFlags > 0 || (byte)MassNotifier.Status.StatusFlags.StatusFlags > 0)
                        {
                            string issues = String.Empty;
                            try
                            {
                                // The fault text is added first, then the fan alerts. Every item
                                // ends with the separator, so the trailing one can be removed
                                // below.
                                if ((int)MassNotifier.Status.DeviceFaults.FaultFlags > 0)
                                {
                                    issues += MassNotifier.Status.DeviceFaults.ToString() + itemSeparator;
                                }
                                if (MassNotifier.StatusDetails.DioAlerts.Fan1RotorLocked)
                                {
                                    issues += "Fan1RotorLocked" + itemSeparator;
                                }
                                if (MassNotifier.StatusDetails.DioAlerts.Fan2RotorLocked)
                                {
                                    issues += "Fan2RotorLocked" + itemSeparator;
                                }
                                // This turns the commas in the fault text into the separator
                                // character, so each fault appears as its own item.
                                if (separatorOld != ',' && issues.Contains(','))
                                {
                                    issues = issues.Replace(',', separatorOld);
                                }
                                // This removes only the last ". " separator. The string returned
                                // to Status has no trailing separator, and empty items are
                                // skipped.
                                if (issues.Contains(itemSeparator))
                                {
                                    issues = issues.Remove(issues.LastIndexOf(itemSeparator));
                                }
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceId.CommonLibrary, className + methodName + ": " + ex.Message);
                            }
                            if (!String.IsNullOrEmpty(issues))
                            {
                                statusRollupList.Add(issues);
                            }
                        }
                        // If no remote playback is active, the raw flag text is thrown away and
                        // rebuilt from the individual flags, with underscores shown as spaces.
                        // During remote playback the raw flag text is kept, and audio counts as
                        // active only while the unit is not muted.
                        if ((byte)MassNotifier.Status.StatusFlags.StatusFlags > 0)
                        {
                            string status = MassNotifier.Status.StatusFlags.ToString() + itemSeparator;
                            try
                            {
                                // audioActive is taken from remote playback first and then refined
                                // by the mute flag when playback is running.
                                audioActive = MassNotifier.RemotePlaybackActive;
                                if (!audioActive)
                                {
                                    status = String.Empty;
                                    if (MassNotifier.Status.StatusFlags.DiagnosticsActive)
                                    {
                                        // Example: with diagnostics and fans on and no remote
                                        // playback, this builds 'Diagnostics Active, Fans On, ',
                                        // which the steps below turn into 'Diagnostics Active.
                                        // Fans On'.
                                        status += StatusFlagsValueType.Diagnostics_Active.ToString().Replace('_', ' ') + ", ";
                                    }
                                    if (MassNotifier.Status.StatusFlags.DioAlertActive)
                                    {
                                        status += StatusFlagsValueType.DIO_Alerts.ToString().Replace('_', ' ') + ", ";
                                    }
                                    if (MassNotifier.Status.StatusFlags.AmplifiersOn)
                                    {
                                        status += StatusFlagsValueType.Amplifiers_On.ToString().Replace('_', ' ') + ", ";
                                    }
                                    if (MassNotifier.Status.StatusFlags.FansOn)
                                    {
                                        status += StatusFlagsValueType.Fans_On.ToString().Replace('_', ' ') + ", ";
                                    }
                                    if (MassNotifier.Status.StatusFlags.BatteriesCharging)
                                    {
                                        status += StatusFlagsValueType.Batteries_Charging.ToString().Replace('_', ' ') + ", ";
                                    }
                                }
                                else
                                {
                                    // Example: remote playback with mute enabled gives audioActive
                                    // false; without mute it stays true.
                                    audioActive = !MassNotifier.Status.StatusFlags.MuteEnable;
                                }
                                // The generic "DIO Alerts" item is replaced by the detailed alert
                                // text. The list is split on commas, that item is dropped, blanks
                                // are skipped, one leading space is trimmed from each piece, and
                                // the pieces are rejoined with ". ". The detailed alerts are then
                                // appended at the end.
                                if (MassNotifier.Status.StatusFlags.DioAlertActive)
                                {
                                    string dioAlertString = StatusFlagsValueType.DIO_Alerts.ToString().Replace('_', ' ');
                                    int dioAlertIndex = status.IndexOf(dioAlertString);
                                    if (dioAlertIndex >= 0)
                                    {
                                        // Example, with DIO alerts and amplifiers on and
                                        // diagnostics off: 'DIO Alerts, Amplifiers On, ' splits
                                        // into 'DIO Alerts', ' Amplifiers On' and ' '. The first
                                        // is dropped, the second becomes 'Amplifiers On. ', the
                                        // blank is skipped, and the detailed alert text is
                                        // appended after it.
                                        string[] dissected = status.Split(new char[] { ',' });
                                        status = String.Empty;
                                        foreach (string substring in dissected)
                                        {
                                            if (substring == dioAlertString)
                                            {
                                                continue;
                                            }
                                            string trimmed = substring;
                                            if (String.IsNullOrWhiteSpace(trimmed))
                                            {
                                                continue;
                                            }
                                            // Pieces from a ", " list begin with a space. Only one
                                            // character is trimmed, so more spaces would remain.
                                            if (trimmed[0] == ' ')
                                            {
                                                trimmed = trimmed.Substring(1, trimmed.Length - 1);
                                            }
                                            status += trimmed;
                                            if (!status.EndsWith(itemSeparator))
                                            {
                                                status += itemSeparator;
                                            }
                                        }
                                        status += MassNotifier.StatusDetails.DioAlerts.ToString() + itemSeparator;
                                    }
                                }
                                // This converts commas left in the raw flag text during playback,
                                // or in the detailed alerts, into the separator character.
                                if (status.Contains(',') && !(separatorOld == ','))
                                {
                                    status = status.Replace(',', separatorOld);
                                }
                                if (status.Contains(itemSeparator))
                                {
                                    status = status.Remove(status.LastIndexOf(itemSeparator));
                                }
                            }
                            catch (Exception ex)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceId.CommonLibrary, className + methodName + ": " + ex.Message);
                            }
                            if (!String.IsNullOrEmpty(status))
                            {
                                activityRollupList.Add(status);
                            }
                        }
                    }
                }
                // This comparison is diagnostic only. The AudioActive property is updated by the
                // property-change handler, not here.
                if (AudioActive != audioActive)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceId.CommonLibrary, className + methodName + ": AudioActive != _audioActive");
                }

                #endregion MassNotifier
                #region AudioStreamer

                // When the mass notifier itself is the streamer, streamer connection problems
                // would repeat its own. This section runs only for a separate streamer.
                if (HasAudioStreamer && !(MassNotifier is ITelvotecMassNotificationStreamerDevice))
                {
                    // States other than the three named here count as connected. A running stream
                    // state then appears as activity, with underscores shown as spaces.
                    if (AudioStreamer.ConnectionState == ConnectionStateType.Not_Connected || AudioStreamer.ConnectionState == ConnectionStateType.Disconnected)
                    {
                        statusRollupList.Add("Audio Streamer Disconnected");
                    }
                    else if (AudioStreamer.ConnectionState == ConnectionStateType.Connecting)
                    {
                        statusRollupList.Add("Audio Streamer Connecting");
                    }
                    else
                    {
                        if (AudioStreamProperties.State != AudioStateType.Stopped)
                        {
                            activityRollupList.Add(AudioStreamProperties.State.ToString().Replace('_', ' '));
                        }
                    }
                }
                #endregion AudioStreamer
                #region IoDevice

                if (HasIoDevice)
                {
                    IBarionetIoDevice barionet;
                    if (IoDevice.ConnectionState == ConnectionStateType.Not_Connected || IoDevice.ConnectionState == ConnectionStateType.Disconnected)
                    {
                        // For a combined streamer and I/O unit, the I/O connection state is the
                        // unit's own. It is not reported again as a separate device.
                        if (!(MassNotifier is ITelvotecMassNotificationStreamerIoDevice))
                        {
                            statusRollupList.Add("I/O device Disconnected");
                        }
                    }
                    else if (IoDevice.ConnectionState == ConnectionStateType.Connecting)
                    {
                        if (!(MassNotifier is ITelvotecMassNotificationStreamerIoDevice))
                        {
                            statusRollupList.Add("I/O device Connecting");
                        }
                    }
                    else
                    {
                        barionet = IoDevice;
                        string ioStatus = String.Empty;
                        try
                        {
                            // Relay and input numbers are shown 1-based. Relay index 0 is
                            // displayed as "Relay 1 active".
                            for (int i = 0; i < barionet.RelayCount; i++)
                            {
                                // Relays is read by index up to RelayCount; a shorter list raises
                                // an index error, which the catch below traces.
                                if (barionet.Relays[i])
                                {
                                    ioStatus += "Relay " + (i + 1).ToString() + " active" + itemSeparator;
                                }
                            }
                            // At most the first 8 digital inputs are reported, however many the
                            // device has.
                            int inputCount = Math.Min(barionet.DigitalInputCount, 8);
                            // Example: a device with 12 inputs reports only inputs 1 to 8, and one
                            // with 3 inputs reports 1 to 3.
                            for (int i = 0; i < inputCount; i++)
                            {
                                if (barionet.DigitalInputs[i])
                                {
                                    ioStatus += "Input " + (i + 1).ToString() + " active" + itemSeparator;
                                }
                            }
                            // The trailing separator is removed before commas are replaced. No
                            // item built here contains a comma, so the replacement changes nothing
                            // at present.
                            if (ioStatus.Contains(itemSeparator))
                            {
                                ioStatus = ioStatus.Remove(ioStatus.LastIndexOf(itemSeparator));
                            }
                            if (separatorOld != ',')
                            {
                                ioStatus = ioStatus.Replace(',', separatorOld);
                            }
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TraceId.CommonLibrary, className + methodName + ": " + ex.Message);
                        }
                        if (!String.IsNullOrEmpty(ioStatus))
                        {
                            activityRollupList.Add(ioStatus);
                        }
                    }
                }
                #endregion I/O Device
                #region Finish Up

                string mainStatus = String.Empty;//Display: Status
                foreach (string statusItem in statusRollupList)
                {
                    // Example: the items 'Mass Notifier Connecting' and 'A. B' give 'Mass Notifier
                    // Connecting. A. B' once the last separator is removed.
                    mainStatus += statusItem + itemSeparator;
                }
                if (String.IsNullOrEmpty(mainStatus))
                {
                    Status = "OK";
                }
                else
                {
                    // A non-empty list always contains the separator, so the last one is removed.
                    // The trace below could fire only if an item itself were empty.
                    if (mainStatus.Contains(itemSeparator))
                    {
                        mainStatus = mainStatus.Remove(mainStatus.LastIndexOf(itemSeparator));
                    }
                    if (String.IsNullOrEmpty(mainStatus))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
                    }
                    Status = mainStatus;
                }

                string mainActivity = String.Empty;//Display: Activity
                foreach (string activityItem in activityRollupList)
                {
                    mainActivity += activityItem + itemSeparator;
                }
                if (String.IsNullOrEmpty(mainActivity))
                {
                    // With no activity items the text is none, and the volume is not appended even
                    // when audio is active.
                    Activity = "none";
                }
                else
                {
                    if (mainActivity.Contains(itemSeparator))
                    {
                        mainActivity = mainActivity.Remove(mainActivity.LastIndexOf(itemSeparator));
                    }
                    if (String.IsNullOrEmpty(mainActivity))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
                    }
                    else if (audioActive)
                    {
                        // Example: activity 'Relay 1 active' with audio active at 75 percent
                        // becomes 'Relay 1 active. 75%'.
                        mainActivity += itemSeparator + VolumePercentage.ToString() + "%";
                    }
                    Activity = mainActivity;
                }
                #endregion Finish Up
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceId.CommonLibrary, className + methodName + ": " + ex.Message);
            }
            finally
            {
                UpdateStatusActivity();
                LogConnectionInterval();
            }
        }
        #endregion Status

        #region ITelvotecDevice Protected Methods

        /// <summary>
        /// Both objects must pass the base comparison and both must be this class. Two nulls count
        /// as equal only if the base also agrees.
        /// </summary>
        protected override bool Equals(ITelvotecBase a, ITelvotecBase b)
        {
            String methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (!base.Equals(a, b))
            {
                return false;
            }
            else if (a == null && b == null)
            {
                // Reached only when the base comparison has already accepted the two objects.
                return true;
            }
            else if (!(a is TelvotecMnsDeviceGen2) || !(b is TelvotecMnsDeviceGen2))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A generic discovery response matches only an Edge unit with the same IP address, control
        /// port, MAC address and name. A router response matches the router's description and name,
        /// and a streamer response matches the stream port. An Axis response never matches.
        /// </summary>
        protected override bool Equals(ITelvotecBase a, IDiscoveryResponse b)
        {
            String methodName = "::Equals(ITelvotecDevice, CommonLibrary.Protocol.IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // Two nulls match. Otherwise a null response, or an a that is not a device, never
            // matches.
            if (a == null && b == null)
            {
                return true;
            }
            else if (!(a is ITelvotecDevice) || b == null)
            {
                return false;
            }
            else if (b is DiscoveryResponse)
            {
                // The type check reads this instance's TelvotecType, not a's, so it concerns the
                // device doing the comparison.
                if (TelvotecType != TelvotecDeviceTypes.Ixvilix_Edge)
                {
                    return false;
                }
                DiscoveryResponse massNotifierDiscoveryResponse = b as DiscoveryResponse;
                // The fields are compared in turn and the first difference returns false; all four
                // must match for the method to reach true at the end.
                if (a.RemoteIpAddress != massNotifierDiscoveryResponse.IpAddress)
                {
                    return false;
                }
                if (a.RemotePort != massNotifierDiscoveryResponse.ControlPort)
                {
                    return false;
                }
                if (a.MacAddress != massNotifierDiscoveryResponse.MacAddress)
                {
                    return false;
                }
                ITelvotecDevice telvotecDevice = a as ITelvotecDevice;
                if (telvotecDevice.DeviceName != massNotifierDiscoveryResponse.DeviceName)
                {
                    return false;
                }
            }
            else if (b is MikroTikDiscoveryResponse)
            {
                // HasRouter is always false in this class, so router responses return false here.
                if (!HasRouter)
                {
                    return false;
                }
                MikroTikDiscoveryResponse mikroTikDiscoveryResponse = b as MikroTikDiscoveryResponse;
                if (a.RemoteIpAddress != mikroTikDiscoveryResponse.IpAddress)
                {
                    return false;
                }
                if (a.RemotePort != mikroTikDiscoveryResponse.ControlPort)
                {
                    return false;
                }
                if (a.MacAddress != mikroTikDiscoveryResponse.MacAddress)
                {
                    return false;
                }
                ITelvotecDevice telvotec = a as ITelvotecDevice;
                if (telvotec.Router.DeviceDescription != mikroTikDiscoveryResponse.DeviceDescription)
                {
                    return false;
                }
                if (telvotec.Router.DeviceName != mikroTikDiscoveryResponse.DeviceName)
                {
                    return false;
                }
            }
            else if (b is BarixDiscoveryResponse)
            {
                if (!HasAudioStreamer)
                {
                    return false;
                }
                BarixDiscoveryResponse barixDiscoveryResponse = b as BarixDiscoveryResponse;
                if (a.RemoteIpAddress != barixDiscoveryResponse.IpAddress)
                {
                    return false;
                }
                ITelvotecDevice telvotec = a as ITelvotecDevice;
                // The streamer's stream port, not its control port, is compared with the response.
                if (telvotec.AudioStreamer.StreamPort != barixDiscoveryResponse.StreamPort)
                {
                    return false;
                }
                if (telvotec.MacAddress != barixDiscoveryResponse.MacAddress)
                {
                    return false;
                }
                if (a.DeviceName != barixDiscoveryResponse.DeviceName)
                {
                    return false;
                }
            }
            else if (b is AxisDiscoveryResponse)
            {
                return false;
            }
            else
            {
                // Response kinds not tested above are left to the base comparison.
                return base.Equals(a, b);
            }
            return true;
        }
        /// <summary>
        /// Adds only a trace: adding devices from XML, parsing, and the hashtable round trip below
        /// are all done by the base class.
        /// </summary>
        protected override void AddDevice(DeviceTypes deviceType, XmlReader reader)
        {
            String methodName = "::AddDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            base.AddDevice(deviceType, reader);
        }

        /// <summary>
        /// Parsing is left entirely to the base class; this adds only a trace.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            String methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            base.ParseXml(reader);
        }

        /// <summary>
        /// Loading a device from a hashtable entry is left to the base class.
        /// </summary>
        protected override void AddDevice(DictionaryEntry deviceEntry)
        {
            String methodName = "::AddDevice(DeviceTypes, System.Collections.Hashtable)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            base.AddDevice(deviceEntry);
        }

        /// <summary>
        /// Saving to a hashtable is left to the base class; nothing specific to this class is
        /// added.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            String methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            base.ToHashtable(hashtable);
        }

        /// <summary>
        /// Restoring from a hashtable entry is left to the base class.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            base.FromHashtable(entry);
        }

        #endregion ITelvotecDevice Protected Methods
        #region Event Handlers

        /// <summary>
        /// Points at massNotifier_PropertyChanged, which forwards to the virtual
        /// HandleMassNotifierPropertyChanged, so subclasses change the handling by overriding that
        /// method rather than by replacing this field.
        /// </summary>
        protected PropertyChangedEventHandler EventHandlerMassNotifierPropertyChanged;

        /// <summary>
        /// Every change reported by the mass notifier comes through here. The handler does four
        /// things in order. It mirrors connection, identity and power onto this device. It stops
        /// streamed audio when a door-open, MP3-player or alarm-switch input requires it. It
        /// forwards or translates the property name for the UI and refreshes the status text.
        /// Finally it recomputes AudioActive. Which of the three switch branches runs depends on
        /// whether the first device in the list is a TelvotecMassNotificationDevice, or otherwise
        /// on the unit type.
        /// </summary>
        protected virtual void HandleMassNotifierPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String methodName = "::HandleMassNotifierPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            // props selects the first of the three switches below, and it also decides whether
            // state is mirrored from the notifier.
            bool props = false;
            // Only when the mass notifier is device 0 does it drive this device's connection
            // state. In the other cases the notifier's state is not copied.
            if (GetDevice(0) is TelvotecMassNotificationDevice)
            {
                props = true;
            }
            if (props)
            {
                // A notifier that drops while this device still thinks it is connected either
                // starts a background reconnect or closes the whole device, depending on
                // ReconnectLostConnection.
                if (!NotConnected && MassNotifier.NotConnected)
                {
                    if (ReconnectLostConnection)
                    {
                        ReconnectInBackground();
                    }
                    else
                    {
                        CloseConnection("Mass Notifier disconnect");
                    }
                }
                // Copied even after the reconnect or close above, so this device ends up with the
                // notifier's connection state.
                ConnectionState = MassNotifier.ConnectionState;
                // Identity and addressing are copied only after startup completes. The notifier's
                // fields may not be filled in before that.
                if (StartupComplete)
                {
                    MacAddress = MassNotifier.MacAddress;
                    DeviceName = MassNotifier.DeviceName;
                    SubnetMask = MassNotifier.SubnetMask;
                    IpGatewayAddress = MassNotifier.IpGatewayAddress;
                }
                // PowerState is copied on every event in this branch, whatever property changed.
                PowerState = MassNotifier.PowerState;
            }
            // This check runs on every property change, not just on Status. A stream that is
            // playing is stopped as soon as the configured door-open or MP3-player condition
            // holds. It is also stopped when remote playback is running and either alarm switch is
            // active.
            if (MassNotifierConnected && AudioStreamerConnected && AudioStreamProperties.State != AudioStateType.Stopped)
            {
                // && binds tighter than ||, so each option is paired only with its own input. With
                // the option Never, neither condition can stop the stream.
                if (TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Case_Open && MassNotifier.StatusDetails.DioAlerts.DoorOpen
                    || TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Mp3_Player_On && MassNotifier.StatusDetails.DioAlerts.Mp3PlayerOn)
                {
                    AudioStreamer.Stop();
                }
                else if (MassNotifier.RemotePlaybackActive)
                {
                    if (MassNotifier.StatusDetails.DioAlerts.AlarmSwitch1Active || MassNotifier.StatusDetails.DioAlerts.AlarmSwitch2Active)
                    {
                        AudioStreamer.Stop();
                    }
                }
            }
            // On a Status change, remote file playback on the unit is also stopped for the
            // configured condition, in addition to the stream. The alarm-switch case stops only
            // the stream.
            if (e.PropertyName == "Status")
            {
                if (MassNotifierConnected)
                {
                    if (TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Case_Open && MassNotifier.StatusDetails.DioAlerts.DoorOpen
                        || (TerminateAudioStreamOption == TerminateAudioStreamOptionsType.Mp3_Player_On && MassNotifier.StatusDetails.DioAlerts.Mp3PlayerOn))
                    {
                        // Example: with option Case_Open and the door open, a Status event stops a
                        // playing stream and any remote playback. With Mp3_Player_On set instead,
                        // the door has no effect here.
                        if (AudioStreamerConnected && AudioStreamProperties.State != AudioStateType.Stopped)
                        {
                            AudioStreamer.Stop();
                        }
                        if (MassNotifier.RemotePlaybackActive)
                        {
                            MassNotifier.Stop();
                        }
                    }
                    else if (MassNotifier.RemotePlaybackActive && AudioStreamerConnected)
                    {
                        if (MassNotifier.StatusDetails.DioAlerts.AlarmSwitch1Active || MassNotifier.StatusDetails.DioAlerts.AlarmSwitch2Active)
                        {
                            AudioStreamer.Stop();
                        }
                    }
                }
            }
            // DataStats changes are frequent, so they are dropped here before any forwarding or
            // status rebuild.
            if (e.PropertyName == "DataStats")
            {
                return;
            }
            if (props)
            {
                // In this branch most names are re-raised through HandlePropertyChanged, and many
                // also rebuild the status text.
                switch (e.PropertyName)
                {
                    case "StartupComplete":
                        {
                            // The notifier's own events keep the notifier as the sender. Events
                            // that describe this device's mirrored properties are re-raised with
                            // this device as the sender.
                            HandlePropertyChanged(sender, e);
                            this.updateRemoteAudioFilesFromMns();
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Reconnecting":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "AudioStreamProperties":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "AudioStreamState":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Listen":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "Repeat":
                        {
                            // Repeat changes are forwarded only when the notifier raised them
                            // itself. The same name from another sender is ignored.
                            if (sender == MassNotifier)
                            {
                                //MassNotifier is the only one that needs to update this property
                                HandlePropertyChanged(this, e);
                                UpdateCompositeProperties();
                            }
                            break;
                        }
                    // AudioFileInfoList only refreshes the cached copy;
                    // updateRemoteAudioFilesFromMns raises RemoteAudioFiles itself when that is
                    // needed.
                    case "AudioFileInfoList":
                        {
                            this.updateRemoteAudioFilesFromMns();
                            break;
                        }
                    case "VolumePercentage":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Mute":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "PowerState":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "ConnectionState":
                        {
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "FaultActive":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Status":
                        {
                            HandlePropertyChanged(sender, e);
                            HandlePropertyChanged(this, new PropertyChangedEventArgs("MnsStatus"));
                            UpdateCompositeProperties();
                            break;
                        }
                    case "StatusDetails":
                        {
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "BatDetails":
                        {
                            HandlePropertyChanged(sender, e);
                            break;
                        }
                    case "PowerModuleDetailedStatus":
                        {
                            OnPropertyChanged(sender, e);
                            break;
                        }
                    case "CpuDetailedStatus":
                        {
                            HandlePropertyChanged(sender, e);
                            break;
                        }
                    case "AmplifierDetailsList":
                        {
                            HandlePropertyChanged(sender, e);
                            break;
                        }
                    // USB changes are dropped here and not forwarded.
                    case "UsbDeviceConnected":
                        {
                            break;
                        }
                    case "RemoteAudioFiles":
                        {
                            this.updateRemoteAudioFilesFromMns();
                            break;
                        }
                    case "RemotePlaybackActive":
                        {
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    // AudioActive is derived here, not copied. A stream that is playing counts as
                    // active; otherwise remote playback decides.
                    case "AudioActive":
                        {
                            if (StreamPlaybackActive)
                            {
                                AudioActive = true;
                            }
                            else
                            {
                                AudioActive = RemotePlaybackActive;
                            }
                            break;
                        }
                    case "AnalogInputs":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "AnalogOutputs":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "DigitalInputs":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "DigitalOutputs":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "IrOutputs":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Relays":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "TemperatureSensors":
                        {
                            HandlePropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "AnalogInputCount":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "AnalogOutputCount":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "DigitalInputCount":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "DigitalOutputCount":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "IrOutputCount":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "RelayCount":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "TemperatureSensorCount":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    case "FileTransferStatus":
                        {
                            HandlePropertyChanged(this, e);
                            break;
                        }
                    // Position values are copied onto this device's own properties instead of
                    // being forwarded.
                    case "Latitude":
                        {
                            Latitude = MassNotifier.Latitude;
                            break;
                        }
                    case "Longitude":
                        {
                            Longitude = MassNotifier.Longitude;
                            break;
                        }
                    case "Heading":
                        {
                            Heading = MassNotifier.Heading;
                            break;
                        }
                    case "Elevation":
                        {
                            Elevation = MassNotifier.Elevation;
                            break;
                        }
                    // Names not listed here are forwarded with the notifier as sender.
                    default:
                        {
                            HandlePropertyChanged(sender, e);
                            break;
                        }
                }
            }
            else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS || TelvotecType == TelvotecDeviceTypes.TELVOTEC_NXT)
            {
                // For MNS and NXT units, notifier events are ignored completely until the notifier
                // reports startup complete.
                if (MassNotifier.StartupComplete)
                {
                    switch (e.PropertyName)
                    {
                        // Here a PowerState change only rebuilds the status text; it is not
                        // forwarded.
                        case "PowerState":
                            {
                                UpdateCompositeProperties();
                                break;
                            }
                        case "StartupComplete":
                            {
                                HandlePropertyChanged(sender, e);
                                this.updateRemoteAudioFilesFromMns();
                                UpdateCompositeProperties();
                                break;
                            }
                        case "Reconnecting":
                            {
                                HandlePropertyChanged(sender, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "AudioStreamProperties":
                            {
                                HandlePropertyChanged(this, e);
                                break;
                            }
                        case "AudioStreamState":
                            {
                                HandlePropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "Listen":
                            {
                                HandlePropertyChanged(this, e);
                                break;
                            }
                        case "Repeat":
                            {
                                if (sender == MassNotifier)
                                {
                                    //MassNotifier is the only one that needs to update this property
                                    HandlePropertyChanged(this, e);
                                    UpdateCompositeProperties();
                                }
                                break;
                            }
                        case "AudioFileInfoList":
                            {
                                this.updateRemoteAudioFilesFromMns();
                                break;
                            }
                        case "VolumePercentage":
                            {
                                HandlePropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "Mute":
                            {
                                HandlePropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "ConnectionState":
                            {
                                HandlePropertyChanged(sender, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "FaultActive":
                            {
                                HandlePropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        // This branch forwards mostly through OnPropertyChanged, where the first
                        // branch uses HandlePropertyChanged.
                        case "Status":
                            {
                                OnPropertyChanged(sender, e);
                                HandlePropertyChanged(this, new PropertyChangedEventArgs("MnsStatus"));
                                UpdateCompositeProperties();
                                break;
                            }
                        case "StatusDetails":
                            {
                                OnPropertyChanged(sender, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "BatDetails":
                            {
                                OnPropertyChanged(sender, e);
                                break;
                            }
                        case "PowerModuleDetailedStatus":
                            {
                                OnPropertyChanged(sender, e);
                                break;
                            }
                        case "CpuDetailedStatus":
                            {
                                OnPropertyChanged(sender, e);
                                break;
                            }
                        case "AmplifierDetailsList":
                            {
                                OnPropertyChanged(sender, e);
                                break;
                            }
                        case "UsbDeviceConnected":
                            {
                                break;
                            }
                        // In this branch a RemoteAudioFiles change does not refresh the cached
                        // file list. The other two branches do refresh it.
                        case "RemoteAudioFiles":
                            {
                                break;
                            }
                        case "RemotePlaybackActive":
                            {
                                OnPropertyChanged(sender, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "AudioActive":
                            {
                                if (StreamPlaybackActive)
                                {
                                    AudioActive = true;
                                }
                                else
                                {
                                    AudioActive = RemotePlaybackActive;
                                }
                                break;
                            }
                        case "AnalogInputs":
                            {
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "AnalogOutputs":
                            {
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "DigitalInputs":
                            {
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "DigitalOutputs":
                            {
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "IrOutputs":
                            {
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "Relays":
                            {
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "TemperatureSensors":
                            {
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                                break;
                            }
                        case "AnalogInputCount":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "AnalogOutputCount":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "DigitalInputCount":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "DigitalOutputCount":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "IrOutputCount":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "RelayCount":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "TemperatureSensorCount":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "FileTransferStatus":
                            {
                                OnPropertyChanged(this, e);
                                break;
                            }
                        case "Latitude":
                            {
                                Latitude = MassNotifier.Latitude;
                                break;
                            }
                        case "Longitude":
                            {
                                Longitude = MassNotifier.Longitude;
                                break;
                            }
                        case "Heading":
                            {
                                Heading = MassNotifier.Heading;
                                break;
                            }
                        case "Elevation":
                            {
                                Elevation = MassNotifier.Elevation;
                                break;
                            }
                        default:
                            {
                                OnPropertyChanged(sender, e);
                                break;
                            }
                    }
                }
            }
            else
            {
                // Senders that cannot be serialized to JSON are replaced by this device before the
                // event is forwarded.
                if (!(sender is IJsonSerializable))
                {
                    sender = this;
                }
                // This branch forwards through OnPropertyChanged except for Reconnecting, and the
                // sender has already been replaced above if it is not JSON serializable.
                switch (e.PropertyName)
                {
                    case "StartupComplete":
                        {
                            OnPropertyChanged(sender, e);
                            this.updateRemoteAudioFilesFromMns();
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Reconnecting":
                        {
                            HandlePropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "AudioStreamProperties":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "AudioStreamState":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Listen":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "Repeat":
                        {
                            if (sender == MassNotifier)
                            {
                                //MassNotifier is the only one that needs to update this property
                                OnPropertyChanged(this, e);
                                UpdateCompositeProperties();
                            }
                            break;
                        }
                    case "AudioFileInfoList":
                        {
                            this.updateRemoteAudioFilesFromMns();
                            break;
                        }
                    case "VolumePercentage":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Mute":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    // In this branch too, a PowerState change only rebuilds the status text.
                    case "PowerState":
                        {
                            UpdateCompositeProperties();
                            break;
                        }
                    case "ConnectionState":
                        {
                            OnPropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "FaultActive":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Status":
                        {
                            OnPropertyChanged(sender, e);
                            OnPropertyChanged(this, new PropertyChangedEventArgs("MnsStatus"));
                            UpdateCompositeProperties();
                            break;
                        }
                    case "StatusDetails":
                        {
                            OnPropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "BatDetails":
                        {
                            OnPropertyChanged(sender, e);
                            break;
                        }
                    case "PowerModuleDetailedStatus":
                        {
                            OnPropertyChanged(sender, e);
                            break;
                        }
                    case "CpuDetailedStatus":
                        {
                            OnPropertyChanged(sender, e);
                            break;
                        }
                    case "AmplifierDetailsList":
                        {
                            OnPropertyChanged(sender, e);
                            break;
                        }
                    case "UsbDeviceConnected":
                        {
                            break;
                        }
                    case "RemoteAudioFiles":
                        {
                            this.updateRemoteAudioFilesFromMns();
                            break;
                        }
                    case "RemotePlaybackActive":
                        {
                            OnPropertyChanged(sender, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "AudioActive":
                        {
                            if (StreamPlaybackActive)
                            {
                                AudioActive = true;
                            }
                            else
                            {
                                AudioActive = RemotePlaybackActive;
                            }
                            break;
                        }
                    case "AnalogInputs":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "AnalogOutputs":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "DigitalInputs":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "DigitalOutputs":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "IrOutputs":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "Relays":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "TemperatureSensors":
                        {
                            OnPropertyChanged(this, e);
                            UpdateCompositeProperties();
                            break;
                        }
                    case "AnalogInputCount":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "AnalogOutputCount":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "DigitalInputCount":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "DigitalOutputCount":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "IrOutputCount":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "RelayCount":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "TemperatureSensorCount":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    case "FileTransferStatus":
                        {
                            OnPropertyChanged(this, e);
                            break;
                        }
                    // Unlisted names are forwarded with the sender, which may have been replaced
                    // by this device above.
                    default:
                        {
                            OnPropertyChanged(sender, e);
                            break;
                        }
                }
            }
            // AudioActive is recomputed after connection, startup or stream-state changes,
            // whichever branch ran above, because these events can change playback without sending
            // an AudioActive event.
            if (e.PropertyName == "ConnectionState" ||
                e.PropertyName == "StartupComplete" ||
                e.PropertyName == "AudioStreamState")
            {
                // Example: a stream in any state other than Stopped makes AudioActive true. With
                // the stream stopped, AudioActive follows RemotePlaybackActive, which is false
                // without a notifier.
                if (StreamPlaybackActive)
                {
                    AudioActive = true;
                }
                else
                {
                    AudioActive = RemotePlaybackActive;
                }
            }
        }

        /// <summary>
        /// Private target of the stored delegate; it adds a trace and passes every event to
        /// HandleMassNotifierPropertyChanged.
        /// </summary>
        private void massNotifier_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String methodName = "::massNotifier_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            HandleMassNotifierPropertyChanged(sender, e);
        }

        #endregion Event Handlers
        #endregion Protected Methods
        #endregion Protected Members

        #region Private Members

        #region Private Fields

        /// <summary>
        /// Guards remoteAudioFiles during the clear-and-refill and during the snapshot copy in
        /// RemoteAudioFiles.
        /// </summary>
        private object remoteAudioFilesLock;
        /// <summary>
        /// Backing field for SubnetMask; it is empty from InitializeProperties until the property
        /// handler copies the notifier's value.
        /// </summary>
        private string subnetMask;
        private string ipGatewayAddress;
        /// <summary>
        /// Backing field for AudioActive, separate from the local of the same name in
        /// UpdateCompositeProperties.
        /// </summary>
        private bool audioActive;
        /// <summary>
        /// Clones of the notifier's file list, refreshed by updateRemoteAudioFilesFromMns.
        /// </summary>
        private List<AudioFileInfoType> remoteAudioFiles;
        /// <summary>
        /// Set when a configuration request asks for a different IP address, and reset to false
        /// when such a request throws.
        /// </summary>
        private bool ipAddressUpdated;
        /// <summary>
        /// Backing field for TerminateAudioStreamOption.
        /// </summary>
        private TerminateAudioStreamOptionsType terminateAudioStreamOption;

        #endregion Private Fields

        #region Private Methods

        /// <summary>
        /// This keeps a locked private copy of the unit's file list, using clones, so
        /// RemoteAudioFiles readers never see the notifier's live objects. The copy is replaced
        /// only when the counts differ or an item is missing, using Contains and therefore the item
        /// type's equality. Without a notifier the copy is emptied. The change event is raised when
        /// the list changed, and also on every call after startup completes, even with no change.
        /// </summary>
        private void updateRemoteAudioFilesFromMns()
        {
            String methodName = "::updateRemoteAudioFilesFromMns";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (!HasMassNotifier)
            {
                // The change event is raised only when there was something to clear.
                if (remoteAudioFiles.Count != 0)
                {
                    lock (remoteAudioFilesLock)
                    {
                        remoteAudioFiles.Clear();
                    }
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("RemoteAudioFiles"));
                }
                return;
            }
            bool changed = false;
            // The count and membership checks read the shared list outside the lock. Only the
            // clear-and-refill happens under remoteAudioFilesLock.
            if (remoteAudioFiles.Count != MassNotifier.RemoteAudioFiles.Count)
            {
                changed = true;
            }
            else
            {
                foreach (AudioFileInfoType audioFile in MassNotifier.RemoteAudioFiles)
                {
                    // Example: cached [a, b] and unit [a, c] have equal counts, but c is missing,
                    // so the copy is rebuilt from clones of a and c. Cached [a, b] and unit [b, a]
                    // count as unchanged, since order is not compared.
                    if (!remoteAudioFiles.Contains(audioFile))
                    {
                        changed = true;
                        break;
                    }
                }
            }
            if (changed)
            {
                lock (remoteAudioFilesLock)
                {
                    remoteAudioFiles.Clear();
                    // Each item is cloned, so later changes to the notifier's objects do not alter
                    // the cached copy until the next refresh.
                    foreach (AudioFileInfoType audioFile in MassNotifier.RemoteAudioFiles)
                    {
                        remoteAudioFiles.Add(audioFile.Clone());
                    }
                }
            }
            if (changed || StartupComplete)
            {
                HandlePropertyChanged(this, new PropertyChangedEventArgs("RemoteAudioFiles"));
            }
        }

        /// <summary>
        /// Only router and streamer responses are accepted; any other kind throws
        /// NotSupportedException. Settings are reloaded before the addresses are applied, so the
        /// reload cannot overwrite them.
        /// </summary>
        private void telvotecFromDiscovery(IDiscoveryResponse discoveryResponse)
        {
            String methodName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                telvotecFromDiscovery(discoveryResponse as MikroTikDiscoveryResponse);
            }
            else if (discoveryResponse is BarixDiscoveryResponse)
            {
                telvotecFromDiscovery(discoveryResponse as BarixDiscoveryResponse);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private void telvotecFromDiscovery(MikroTikDiscoveryResponse mikroTikDiscoveryResponse)
        {
            String methodName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            LoadOptionSettings();
            RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            MacAddress = mikroTikDiscoveryResponse.MacAddress;
            DeviceName = mikroTikDiscoveryResponse.DeviceName;
            RemotePort = mikroTikDiscoveryResponse.ControlPort;
            // Each present sub-device receives the response's IP address. The router also gets the
            // name and MAC, while the notifier and streamer keep their own ports.
            if (HasRouter)
            {
                Router.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
                Router.DeviceName = mikroTikDiscoveryResponse.DeviceName;
                Router.MacAddress = mikroTikDiscoveryResponse.MacAddress;
            }
            if (HasAudioStreamer)
            {
                AudioStreamer.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }
            if (HasMassNotifier)
            {
                MassNotifier.RemoteIpAddress = mikroTikDiscoveryResponse.IpAddress;
            }
        }

        private void telvotecFromDiscovery(BarixDiscoveryResponse barixDiscoveryResponse)
        {
            String methodName = "::telvotecFromDiscovery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceId.CommonLibrary, className + methodName);
            LoadOptionSettings();
            RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            MacAddress = barixDiscoveryResponse.MacAddress;
            DeviceName = barixDiscoveryResponse.DeviceName;
            // For a streamer, the stream port from discovery becomes this device's control port,
            // and the web port is set to 0.
            RemotePort = barixDiscoveryResponse.StreamPort;
            WebPagePort = 0;
            if (HasAudioStreamer)
            {
                AudioStreamer.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
                AudioStreamer.MacAddress = barixDiscoveryResponse.MacAddress;
                AudioStreamer.DeviceName = barixDiscoveryResponse.DeviceName;
                // The streamer's control port is also set to the discovery stream port, and its
                // web port to 0, matching this device.
                AudioStreamer.RemotePort = barixDiscoveryResponse.StreamPort;
                AudioStreamer.DeviceDescription = barixDiscoveryResponse.DeviceDescription;
                AudioStreamer.WebPagePort = 0;
            }
        }

        #endregion Private Methods
        #endregion Private Members
    }
}
