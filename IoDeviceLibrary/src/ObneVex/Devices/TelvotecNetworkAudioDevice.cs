/*
 * Wraps a network audio device around one child streamer held in AudioStreamer, and hands it
 * volume, mute, playback and configuration requests. The device's own properties are filled in
 * from the streamer's state. CreateTelvotecDeviceType decides from the device type whether
 * AddDevice creates a BarixStreamingDevice child, and InitializeTelvotecDeviceType sets
 * HasAudioStreamer and the description to match. Playback overloads apply optional volume and
 * repeat overrides, then call a core method that logs and returns when the streamer is not
 * connected; several core methods first switch the streamer's PowerState on when its PlaybackDelay
 * is positive. Streamer property changes come back through HandleAudioStreamerPropertyChanged,
 * which mirrors connection state, copies data statistics, recomputes AudioActive and rebuilds
 * Status and Activity.
 */
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol;
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Protocol.Barix.Custom;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Utilities;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace ObneVex.Devices
{
    /// <summary>
    /// Abstract base for the audio devices: it owns at most one AudioStreamer child at a time and
    /// routes audio calls to it, while subclasses supply their own type-specific behavior on top.
    /// </summary>
    [ComVisible(false)]
    public abstract class TelvotecNetworkAudioDevice : TelvotecNetworkDevice, ITelvotecNetworkAudioDevice, IAudioStreamPlayer, IAudioPlayer
    {
        /// <summary>
        /// Serves as the prefix of every trace message in this class and is also assigned to
        /// ReadXmlEndElementName in InitializeProperties.
        /// </summary>
        private const string className = "TelvotecNetworkAudioDevice";
        
        /// <summary>
        /// Default descriptions that InitializeTelvotecDeviceType assigns to DeviceDescription for
        /// the streamer and the 360X device types.
        /// </summary>
        public const string DEFAULT_TELVOTEC_AUDIO_STREAMER_DEVICE_DESCRIPTION = @"TELVOTEC Streamer";
        public const string DEFAULT_TELVOTEC_360_DEVICE_DESCRIPTION = "TELVOTEC 360";
        public const int POWER_ON_CONNECT_DELAY = 20;

        /// <summary>
        /// Never is also the value LoadOptionSettings falls back to when the stored option string
        /// fails to parse.
        /// </summary>
        protected const TerminateAudioStreamOptionsType DEFAULT_TerminateAudioStreamOption = TerminateAudioStreamOptionsType.Never;

        /// <summary>
        /// Backing field for AudioActive; InitializeProperties resets it to false, and the streamer
        /// event handler recomputes it from StreamPlaybackActive and RemotePlaybackActive.
        /// </summary>
        private bool audioActive;
        /// <summary>
        /// Set to true by UpdateConfiguration when the requested address differs from the
        /// streamer's current RemoteIpAddress, and cleared when that update throws and in
        /// InitializeProperties; protected so subclasses can act on an address change.
        /// </summary>
        protected bool ipAddressUpdated;
        /// <summary>
        /// Filled from the DataManager setting in LoadOptionSettings; the public property raises a
        /// change event only when the value actually changes.
        /// </summary>
        private TerminateAudioStreamOptionsType terminateAudioStreamOption;

        #region Exposed Properties

        [XmlIgnore]
        public override bool IsConfigurable
        {
            // 360X and streamer devices are always configurable; a Custom device is configurable
            // only when its first child, as returned by GetDevice(0), is a BarixStreamingDevice.
            // Any other type returns false.
            get
            {
                if ((TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X) || (TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer))
                    return true;

                // GetDevice(0) is only consulted when the type check above did not already decide
                // the result.
                var device = GetDevice(0);

                if ((TelvotecType == TelvotecDeviceTypes.Custom) && (device is BarixStreamingDevice))
                    return true;

                return false;
            }
        }

        [XmlIgnore]
        public override bool HasPowerControl
        {
            // For a 360X the answer needs a streamer: before the composite is connected it reports
            // power control without checking firmware, and once connected only the custom firmware
            // type grants it. A Custom device whose first child is a BarixStreamingDevice is
            // checked against AudioStreamer's firmware in the same way; every other case returns
            // false.
            get
            {
                if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
                {
                    if (!HasAudioStreamer)
                        return false;

                    if (NotConnected)
                        return true;

                    return (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
                }

                if (TelvotecType == TelvotecDeviceTypes.Custom)
                {
                    var device = GetDevice(0);
                    var barixDevice = device as BarixStreamingDevice;
                    if (barixDevice != null)
                        return (AudioStreamer.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
                }

                return false;
            }
        }

        [XmlIgnore]
        public virtual bool AudioActive
        {
            get
            {
                return this.audioActive;
            }
            // The change event is raised only on a real transition, so the repeated recomputation
            // in HandleAudioStreamerPropertyChanged does not flood listeners with identical
            // notifications.
            set
            {
                if (this.audioActive != value)
                {
                    this.audioActive = value;

                    HandlePropertyChanged(this, new PropertyChangedEventArgs("AudioActive"));
                }
            }
        }

        [XmlIgnore]
        public virtual bool RemotePlaybackActive
        {
            // True only when the streamer is a BarixStreamingDevice whose AudioController
            // implements the custom firmware interface and reports playing_local_file; any other
            // streamer, controller or status yields false.
            get
            {
                var barixDevice = this.AudioStreamer as BarixStreamingDevice;
                if (barixDevice == null)
                    return false;

                var customAudioController = barixDevice.AudioController as IBarixControllerCustomTelvotecFirmware;
                if (customAudioController == null)
                    return false;

                if (customAudioController.Status == BarixCustomFirmwareStatus.playing_local_file)
                    return true;

                return false;
            }
        }

        [XmlIgnore]
        public virtual AudioFilePlaybackStatusType AudioFilePlaybackStatus
        {
            get
            {
                // Without a streamer the getter returns a newly constructed default status and the
                // setter discards the value.
                if (HasAudioStreamer)
                    return AudioStreamer.AudioFilePlaybackStatus;
                return new AudioFilePlaybackStatusType();
            }
            set
            {
                if (HasAudioStreamer)
                    AudioStreamer.AudioFilePlaybackStatus = value;
            }
        }

        [XmlIgnore]
        public override bool HasVolumeControl
        {
            // Both the composite and the streamer must be connected; a composite that is connected
            // but has no streamer reports no volume control.
            get
            {
                if (ConnectionState != ConnectionStateType.Connected)
                    return false;

                if (HasAudioStreamer)
                    return AudioStreamerConnected;

                return false;
            }
        }

        [XmlIgnore]
        public override double VolumePercentage
        {
            // Reads 0.0 when there is no streamer, so callers cannot tell a missing streamer from
            // a silent one.
            get
            {
                if (HasAudioStreamer)
                    return AudioStreamer.VolumePercentage;
                return 0.0;
            }
            set
            {
                // Writes are ignored while the composite is not connected; the playback overloads
                // that set volume before their connection check depend on this to drop the value
                // quietly.
                if (NotConnected)
                    return;

                if (HasAudioStreamer)
                    AudioStreamer.VolumePercentage = value;
            }
        }

        [XmlIgnore]
        public virtual int VolumePercentageLimit
        {
            // Falls back to 100 when there is no streamer.
            get
            {
                if (HasAudioStreamer)
                    return AudioStreamer.VolumePercentageLimit;
                return 100;
            }

            // Only a real change on an existing streamer counts as an update. For example, moving
            // the limit from 80 to 70 pushes 70 to the streamer and then stores 70 as the default
            // in both libraries' DataManager, calling Save only on a library whose stored value
            // differed. Without a streamer nothing is applied or stored.
            set
            {
                bool valueUpdated = false;

                if (HasAudioStreamer)
                {
                    if (AudioStreamer.VolumePercentageLimit != value)
                    {
                        valueUpdated = true;
                        AudioStreamer.VolumePercentageLimit = value;
                    }
                }

                // Store a newly set limit as the default setting of the libraries
                if (valueUpdated)
                {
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

        [XmlIgnore]
        public override bool Mute
        {
            // Mute reads false and ignores writes when there is no streamer.
            get
            {
                if (HasAudioStreamer)
                    return AudioStreamer.Mute;
                return false;
            }
            set
            {
                if (HasAudioStreamer)
                    AudioStreamer.Mute = value;
            }
        }

        [XmlIgnore]
        public virtual bool VolumeControlEnabled
        {
            // False when the composite is not connected, or when a streamer exists but is
            // disconnected; in all other cases the result is PowerState, including for a connected
            // device without a streamer.
            get
            {
                if (ConnectionState != ConnectionStateType.Connected)
                    return false;

                if (HasAudioStreamer && !AudioStreamerConnected)
                    return false;

                if (PowerState)
                    return true;

                return PowerState;
            }
        }

        [XmlIgnore]
        public virtual int SplTargetDistance
        {
            // Fixed at 1; virtual so subclasses can return another distance.
            get
            {
                return 1;
            }
        }

        [XmlIgnore]
        public override double SplAtOneMeter
        {
            get
            {
                // Maps streamer volume linearly onto an offset of -60 to 0 added to 137. For
                // example, 100% gives 137.0, 50% gives 30 - 60 = -30 and so 107.0, and 0% gives
                // 77.0. A missing or disconnected streamer reads 0.0.
                if (AudioStreamerConnected)
                {
                    double attenuation = (AudioStreamer.VolumePercentage * 60.0) / 100.0 - 60.0;
                    
                    return 137.0 + attenuation;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Assigned by AddDevice and cleared by RemoveDevice, so it stays null until a streamer
        /// child has been added.
        /// </summary>
        [XmlIgnore]
        public IAudioCompositeDevice AudioStreamer { get; protected set; }

        /// <summary>
        /// Casts AudioStreamer on every access; null when there is no streamer or when the streamer
        /// is another IAudioCompositeDevice implementation, which is why every caller below checks
        /// it.
        /// </summary>
        protected BarixStreamingDevice Barix
        {
            get
            {
                return this.AudioStreamer as BarixStreamingDevice;
            }
        }

        /// <summary>
        /// Several members, Mute and VolumePercentage among them, dereference AudioStreamer after
        /// testing only this flag, so it is expected to be true only while AudioStreamer is set.
        /// </summary>
        [XmlIgnore]
        public bool HasAudioStreamer { get; protected set; }

        [XmlIgnore]
        public virtual bool AudioStreamerConnected
        {
            get
            {
                // Connection is judged by the streamer's own ConnectionState, independent of the
                // composite's state.
                if ((AudioStreamer == null) || (AudioStreamer.ConnectionState != ConnectionStateType.Connected))
                    return false;

                return true;
            }
        }

        [XmlIgnore]
        public int AudioStreamerStreamPort
        {
            get
            {
                // The three port properties read 0 and discard writes when the streamer they
                // belong to is absent.
                if (AudioStreamer == null)
                    return 0;

                return AudioStreamer.RemotePort;
            }
            set
            {
                if (AudioStreamer != null)
                    AudioStreamer.RemotePort = value;
            }
        }

        [XmlIgnore]
        public int AudioStreamerControlPort
        {
            get
            {
                // The control port exists only on a BarixStreamingDevice; for any other streamer
                // it reads 0 and writes are dropped.
                return (Barix != null) ? Barix.ControlPort : 0;
            }
            set
            {
                if (Barix != null)
                    Barix.ControlPort = value;
            }
        }

        [XmlIgnore]
        public int AudioStreamerWebPagePort
        {
            get
            {
                if (AudioStreamer == null)
                    return 0;

                return AudioStreamer.WebPagePort; 
            }
            set
            {
                if (AudioStreamer != null)
                    AudioStreamer.WebPagePort = value;
            }
        }

        [XmlIgnore]
        public virtual bool Repeat
        {
            get
            {
                // Reads true when there is no streamer; false is returned only when a streamer
                // exists and reports Repeat as false.
                if ((AudioStreamer == null) || AudioStreamer.Repeat)
                    return true;

                return false;
            }

            set
            {
                if (AudioStreamer != null)
                    AudioStreamer.Repeat = value;
            }
        }

        [XmlIgnore]
        public bool Listen
        {
            get
            {
                // Same rule as Repeat: without a streamer this reads true.
                if ((AudioStreamer == null) || AudioStreamer.Listen)
                    return true;
                
                return false;
            }

            set
            {
                if (AudioStreamer != null)
                    AudioStreamer.Listen = value;
            }
        }

        [XmlIgnore]
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> StreamSources
        {
            get
            {
                // Returns null, with a warning trace, when there is no streamer, so callers must
                // handle a null collection.
                if (AudioStreamer == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + "::StreamSources.get: AudioStreamer == null");
                    return null;
                }

                return AudioStreamer.StreamSources;
            }
        }

        [XmlIgnore]
        public TerminateAudioStreamOptionsType TerminateAudioStreamOption
        {
            get
            {
                return terminateAudioStreamOption;
            }
            // Changes are stored and announced only when the new value differs from the current
            // one.
            set
            {
                if (terminateAudioStreamOption != value)
                {
                    terminateAudioStreamOption = value;

                    // Submit changed event to registered clients
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("TerminateAudioStreamOption"));
                }
            }
        }

        [XmlIgnore]
        public override IVpnTranscieverStatistics StreamDataStats
        {
            // Without a streamer each read returns a new, empty statistics object, so anything
            // written to it is not kept.
            get
            {
                if (!HasAudioStreamer)
                    return new VpnTranscieverStatistics();

                return AudioStreamer.StreamDataStats;
            }
        }

        [XmlIgnore]
        public bool StreamPlaybackActive
        {
            // For a streamer with the custom firmware controller, only the playing_live_stream
            // status counts. For other controllers, any nonzero AudioStreamState counts as
            // playback. A streamer that is not a BarixStreamingDevice always yields false.
            get
            {
                var barixDevice = this.AudioStreamer as BarixStreamingDevice;
                if (barixDevice == null)
                    return false;

                var customAudioController = barixDevice.AudioController as IBarixControllerCustomTelvotecFirmware;
                if (customAudioController == null)
                    return barixDevice.AudioStreamState != 0;

                if (customAudioController.Status == BarixCustomFirmwareStatus.playing_live_stream)
                    return true;

                return false;
            }
        }

        public AudioStreamPropertiesType AudioStreamProperties
        {
            get
            {
                // A new default properties object is returned when there is no streamer.
                if (!HasAudioStreamer)
                    return new AudioStreamPropertiesType();

                return AudioStreamer.AudioStreamProperties;
            }
        }

        [XmlIgnore]
        public AudioStateType AudioStreamState
        {
            get
            {
                // A null properties object is reported as Stopped; the getter is read twice, so
                // each read reaches the streamer again.
                if (AudioStreamProperties == null)
                    return AudioStateType.Stopped;

                return AudioStreamProperties.State;
            }
        }

        public float AggregateMaxSample
        {
            get
            {
                // Reads 0 without a streamer.
                if (!HasAudioStreamer)
                    return 0;
                return AudioStreamer.AggregateMaxSample;
            }
        }
        #endregion

        #region Constructor

        public TelvotecNetworkAudioDevice()
        {
            // Only traces; the device type is not created here and is expected to be set up later.
            const string functionName = "::TelvotecNetworkAudioDevice()";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
		}

        public TelvotecNetworkAudioDevice(TelvotecDeviceTypes telvotecDeviceType)
            : base(telvotecDeviceType)
        {
            const string functionName = "::TelvotecNetworkAudioDevice(TelvotecDeviceTypes)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
        }

        public TelvotecNetworkAudioDevice(ITelvotecBase telvotec)
            : base(telvotec)
        {
            const string functionName = "::TelvotecNetworkAudioDevice(ITelvotecBase)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
        }

        public TelvotecNetworkAudioDevice(ITelvotecDevice telvotec)
            : base(telvotec)
        {
            const string functionName = "::TelvotecNetworkAudioDevice(ITelvotecDevice)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
        }

        /// <summary>
        /// The base parameterless constructor runs first. The type derived from the response is
        /// then created, which adds the streamer child for the 360X and streamer types, before
        /// telvotecFromDiscovery runs. The order matters: telvotecFromDiscovery copies addresses
        /// into AudioStreamer only when HasAudioStreamer is set, and its LoadOptionSettings call
        /// reads AudioStreamer for streamer devices.
        /// </summary>
        public TelvotecNetworkAudioDevice(BarixDiscoveryResponse barixDiscoveryResponse)
        {
            const string functionName = "::TelvotecNetworkAudioDevice(BarixDiscoveryResponse)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Because LoadOptionSettings is virtual and is called from this constructor, a
            // subclass override runs before the subclass constructor body has executed.
            CreateTelvotecDeviceType(GetTelvotecDeviceType(barixDiscoveryResponse));
            telvotecFromDiscovery(this, barixDiscoveryResponse);
        }
        #endregion

        #region Add device methods

        public override void AddDevice(DeviceTypes deviceType)
        {
            const string functionName = "::AddDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The base class handles the device type first; only the audio streamer type is then
            // handled here, and other types get no extra work.
            base.AddDevice(deviceType);

            switch (deviceType)
            {
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    {
                        // Adding a streamer when one already exists replaces it: the old child is
                        // removed from the list and disposed before a new BarixStreamingDevice is
                        // built.
                        if (AudioStreamer != null)
                        {
                            deviceList.Remove(AudioStreamer);
                            AudioStreamer.Dispose();
                            AudioStreamer = null;
                        }

                        AudioStreamer = new BarixStreamingDevice();
                        AudioStreamer.Parent = this;
                        // The new child takes the composite's current RemoteIpAddress and is wired
                        // to the composite's handlers, so its property changes, timeouts and
                        // message traffic all come back through this object.
                        AudioStreamer.RemoteIpAddress = RemoteIpAddress;
                        AudioStreamer.PropertyChanged += audioStreamer_PropertyChanged;
                        AudioStreamer.DeviceCommunicationTimeout += EventHandlerDeviceCommunicationTimeout;
                        AudioStreamer.MessageReceived += EventHandlerMessageReceived;
                        AudioStreamer.MessageSent += EventHandlerMessageSent;
                        // The socket timeout and send buffer size are copied only when positive;
                        // otherwise the child keeps its own defaults.
                        if (SocketTimeOut > 0)
                            AudioStreamer.SocketTimeOut = SocketTimeOut;
                        if (SendBufferSize > 0)
                            AudioStreamer.SendBufferSize = SendBufferSize;

                        deviceList.Add(AudioStreamer);
                        // Listeners handling this DeviceList notification still see the previous
                        // HasAudioStreamer value, because the flag is set only after it.
                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));

                        HasAudioStreamer = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Unlike AddDevice, this override does not call the base method; only the audio streamer
        /// type is handled here, and other types only trace a warning.
        /// </summary>
        public override void RemoveDevice(DeviceTypes deviceType)
        {
            const string functionName = "::RemoveDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            if (deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + functionName);
                return;
            }

            switch (deviceType)
            {
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    // The DeviceList notification is raised only when a streamer was actually
                    // removed, but HasAudioStreamer is cleared in every case.
                    if (AudioStreamer != null)
                    {
                        deviceList.Remove(AudioStreamer);
                        AudioStreamer.Dispose();
                        AudioStreamer = null;

                        HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
                    }
                    HasAudioStreamer = false;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + functionName);
                    break;
            }
        }

        /// <summary>
        /// Only the audio streamer can be moved; an unsupported type or a missing streamer traces a
        /// warning and leaves the list unchanged.
        /// </summary>
        public override void SetDeviceIndex(DeviceTypes deviceType, int index)
        {
            const string functionName = "::SetDeviceIndex";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            if (deviceList == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + functionName);
                return;
            }

            ICommunicationsDevice device = null;

            switch (deviceType)
            {
                case DeviceTypes.Barix_Exstreamer_Audio_Streamer:
                    device = AudioStreamer;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + functionName);
                    return;
            }

            if (device == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + functionName);
                return;
            }

            // The child is removed before it is inserted, so the index applies to the shortened
            // list: with three children and the streamer first, an index of 2 puts it last.
            deviceList.Remove(device);
            deviceList.Insert(index, device);

            HandlePropertyChanged(this, new PropertyChangedEventArgs("DeviceList"));
        }
        #endregion

        #region Common public methods

		public override void LoadOptionSettings()
        {
            const string functionName = "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The base settings load first, then this layer's option, the data-statistics flag,
            // the ping rate and the children's settings.
            base.LoadOptionSettings();

            string value = DataManager.Instance.SettingTerminateAudioStreamOption;
            TerminateAudioStreamOptionsType option = TerminateAudioStreamOptionsType.Never;
            // A null string or an unknown name fails to parse and falls back to Never with a
            // warning trace.
            bool parsed = Enum.TryParse(value, out option);
            if (!parsed)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + functionName + ": invalid TerminateAudioStreamOption loaded: " + value);
                TerminateAudioStreamOption = TerminateAudioStreamOptionsType.Never;
            }
            else
            {
                TerminateAudioStreamOption = option;
            }

            LogDataStats = CommonLibrary.DataManager.Instance.SettingLogDataStats;

            // Pinging is stopped before the rate changes and restarted only if it was running
            // before and availability tracking is still enabled; a setting of 30 seconds becomes a
            // rate of 30000 ms. A device that was not pinging stays stopped.
            bool wasPinging = IsPinging;
            StopPing();
            PingProperties.Rate = CommonLibrary.DataManager.Instance.SettingAvailabilityPingRate * 1000;             // Option setting is in seconds, convert to milliseconds
            if (wasPinging && CommonLibrary.DataManager.Instance.SettingAvailabilityTrackingEnabled)
                StartPing();
            

            // In each branch, children reload their own option settings, but their address and
            // port are captured first and written back afterward, so reloading option settings
            // does not overwrite endpoints that are specific to a device.
            if (deviceList == null)
            {
                //There are no devices to set up
            }
            else if (TelvotecType == TelvotecDeviceTypes.Custom)
            {
                foreach (INetworkDevice device in deviceList)
                {
                    var webPort = device.WebPagePort;

                    var ipAddress = device.RemoteIpAddress;
                    var port = device.RemotePort;
                    var portKey = 0;

                    // A BarixStreamingDevice child also keeps its RTP stream port across the
                    // reload.
                    if (device is BarixStreamingDevice)
                        portKey = (device as BarixStreamingDevice).RtpStreamPort;

                    device.LoadOptionSettings();

                    device.RemoteIpAddress = ipAddress;
                    device.RemotePort = port;

                    if (device is BarixStreamingDevice)
                       (device as BarixStreamingDevice).RtpStreamPort = portKey;

                    // A web port of 0 is written back as 0 after the reload; a nonzero one is left
                    // at whatever the reload set.
                    if (webPort == 0)
                        device.WebPagePort = webPort;
                }
            }
            else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer)
            {
                // AudioStreamer is dereferenced without a null check, so this branch assumes a
                // TELVOTEC_Streamer always has its streamer created by CreateTelvotecDeviceType.
                var webPort = AudioStreamer.WebPagePort;

                var ipAddress = AudioStreamer.RemoteIpAddress;
                var port = AudioStreamer.RemotePort;
                // Besides the address and port, the streamer keeps its network protocol and, when
                // it is a BarixStreamingDevice, its control port and control protocol across the
                // reload.
                var networkProtocol = AudioStreamer.NetworkProtocol;

                var controlPort = 0;
                var controlNetworkProtocol = NetworkProtocolType.unknown;
                if (Barix != null)
                {
                    controlPort = Barix.ControlPort;
                    controlNetworkProtocol = Barix.ControlNetworkProtocol;
                }

                AudioStreamer.LoadOptionSettings();

                AudioStreamer.RemoteIpAddress = ipAddress;
                AudioStreamer.RemotePort = port;
                AudioStreamer.NetworkProtocol = networkProtocol;


                if (Barix != null)
                {
                    Barix.ControlPort = controlPort;
                    Barix.ControlNetworkProtocol = controlNetworkProtocol;
                }

                if (webPort == 0)
                    AudioStreamer.WebPagePort = webPort;
            }
            else
            {
                // All remaining types, the 360X among them, reload every child while keeping each
                // child's address and port.
                foreach (INetworkDevice device in deviceList)
                {
                    var webPort = device.WebPagePort;
                    var ipAddress = device.RemoteIpAddress;
                    var port = device.RemotePort;
                    device.LoadOptionSettings();
                    device.RemoteIpAddress = ipAddress;
                    device.RemotePort = port;
                    if (webPort == 0)
                        device.WebPagePort = webPort;
                }
            }
        }

        public override void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            const string functionName = "::UpdateConfiguration";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // A missing streamer raises NotSupportedException and a disconnected one raises
            // InvalidOperationException, so nothing is recorded in either case.
            if (HasAudioStreamer)
            {
                if (!AudioStreamerConnected)
                    throw new InvalidOperationException("Audio streamer not connected");
                try
                {
                    // The requested configuration is recorded, and the address change flagged,
                    // before the streamer is told to apply it, so both are already set when the
                    // streamer's change notifications arrive.
                    UpdateConfigurationData = new UpdateConfigurationDataType((IConfigurableNetworkDevice)Barix, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    if (remoteIpAddress != AudioStreamer.RemoteIpAddress)
                        ipAddressUpdated = true;
                    ((IAudioControllerDevice)AudioStreamer).UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                }
                catch (Exception ex)
                {
                    // Any failure, including a failed cast of the streamer, clears the recorded
                    // configuration and the address flag before the exception is rethrown to the
                    // caller.
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else
                throw new NotSupportedException("No valid device to configure");
        }

        /// <summary>
        /// Same flow as the shorter overload, additionally passing the web server port and the
        /// three URLs to the streamer.
        /// </summary>
        public override void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort, string url1, string url2, string url3)
        {
            const string functionName = "::UpdateConfiguration";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            if (HasAudioStreamer)
            {
                if (!AudioStreamerConnected)
                    throw new InvalidOperationException("Audio streamer not connected");
                try
                {
                    UpdateConfigurationData = new UpdateConfigurationDataType((IConfigurableNetworkDevice)Barix, remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
                    if (remoteIpAddress != AudioStreamer.RemoteIpAddress)
                        ipAddressUpdated = true;
                    ((IAudioControllerDevice)AudioStreamer).UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration, webServerPort, url1, url2, url3);
                }
                catch (Exception ex)
                {
                    UpdateConfigurationData = null;
                    ipAddressUpdated = false;
                    throw ex;
                }
            }
            else
                throw new NotSupportedException("No valid device to configure");
        }

        public virtual void PlayRemoteFile(string fileName)
        {
            const string functionName = "::PlayRemoteFile";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // An empty or null name throws ArgumentNullException, with the class and method name
            // passed as the parameter name.
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException(className + functionName);

            // A disconnected streamer, or one whose firmware is not the custom type, logs an error
            // and returns without playing or throwing.
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            if (AudioStreamer.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer does not support remote playback");
                return;
            }

            // A positive PlaybackDelay switches the streamer's power on before the play request is
            // sent.
            if (AudioStreamer.PlaybackDelay > 0)
                AudioStreamer.PowerState = true;

            // Only a BarixStreamingDevice streamer can play remote files; for any other streamer
            // the call ends after the power step.
            if (Barix != null)
            {
                Barix.PlayRemoteFile(fileName);

                Debugging.TRACE_EVENT(TraceEventType.Start, (int)TraceEventType.Start, className + functionName + ": Barix: " + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString() + ": " + fileName + ", delay: " + AudioStreamer.PlaybackDelay.ToString());
            }
        }

        public virtual void PlayRemoteFile(string fileName, int volumePercentage)
        {
            const string functionName = "::PlayRemoteFile";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The volume is written even if playback is later rejected, and the VolumePercentage
            // setter itself ignores it while the composite is disconnected.
            VolumePercentage = volumePercentage;
            PlayRemoteFile(fileName);
        }

        /// <summary>
        /// A call with only a file name binds to the single-parameter overload, because C# prefers
        /// a candidate that needs no default arguments; this overload is chosen only when a flag is
        /// passed.
        /// </summary>
        public virtual void PlayRemoteFile(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            const string functionName = "::PlayRemoteFile";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            if (setVolume)
                VolumePercentage = volumePercentage;
            if (setRepeat)
                Repeat = repeat;

            PlayRemoteFile(fileName);
        }

        public void QueryVolume()
        {
            throw new NotImplementedException();
        }

        public void SetDefaultVolume()
        {
            throw new NotImplementedException();
        }

        public void Play(string fileName)
        {
            const string functionName = "::Play";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException(className + functionName);

            // Unlike PlayRemoteFile, no firmware check is made here; the request goes through the
            // streamer's IAudioStreamPlayer interface.
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            if (AudioStreamer.PlaybackDelay > 0)
                AudioStreamer.PowerState = true;

            ((IAudioStreamPlayer)AudioStreamer).Play(fileName);
        }
        
        public void Play(string fileName, int volumePercentage, bool repeat)
        {
            const string functionName = "::Play";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Both override flags are passed as true, so the given volume and repeat values are
            // always applied before playing.
            Play(fileName, true, volumePercentage, true, repeat);
        }

        public void Play(AudioPresetType preset)
        {
            const string functionName = "::Play";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The preset's volume is applied only when its SetVolume flag is set, while its Repeat
            // value is always written to the streamer.
            Play(preset.FilePath, preset.SetVolume, preset.Volume, true, preset.Repeat);
        }

        public void PlayMicrophone()
        {
            const string functionName = "::PlayMicrophone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Same pattern as Play: a disconnected streamer only logs, and a positive
            // PlaybackDelay powers the streamer before the microphone is routed to it.
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            if (AudioStreamer.PlaybackDelay > 0)
                AudioStreamer.PowerState = true;

            AudioStreamer.PlayMicrophone();
        }

        public void PlayAlertTone()
        {
            const string functionName = "::PlayAlertTone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Passing both arguments explicitly selects the optional-parameter overload; a call
            // with no arguments would bind back to this method.
            PlayAlertTone(false, 0);
        }

        public void PlayTextToSpeech(string text)
        {
            const string functionName = "::PlayTextToSpeech";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Empty or null text throws before the connection is checked, so argument errors
            // surface even when the streamer is offline.
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException(className + functionName);

            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            if (AudioStreamer.PlaybackDelay > 0)
                AudioStreamer.PowerState = true;

            AudioStreamer.PlayTextToSpeech(text);
        }

        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, string name = @"audioStream")
        {
            const string functionName = "::PlayAudioStream";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Passing all seven arguments selects the full overload, with the volume and repeat
            // flags off.
            PlayAudioStream(audioData, rtpPayloadType, false, 0, false, false, name);
        }

        public void Pause()
        {
            const string functionName = "::Pause";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            throw new NotImplementedException(className + functionName);
        }

        public void Resume()
        {
            const string functionName = "::Resume";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            throw new NotImplementedException(className + functionName);
        }

        /// <summary>
		/// Handles iPAWS play command
		/// </summary> 
		public void PlayIpawsAudio(byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound = false)
        {
            const string functionName = "::PlayIpawsAudio";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Unlike the file and stream methods, this path does not switch PowerState on for a
            // positive PlaybackDelay; the arguments go to the streamer as they are.
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            AudioStreamer.PlayIpawsAudio(voiceMessage, voiceMessageMimeType, repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound);
        }

        /// <summary>
		/// Handles PlaySineWave command
		/// </summary> 
		public void PlaySineWave(float frequency, int duration)
        {
            const string functionName = "::PlaySineWave";

            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + functionName);

            // No power step here either; frequency and duration are passed straight to the
            // streamer.
            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            AudioStreamer.PlaySineWave(frequency, duration);
        }

        public void PlayNetworkStream(string url)
        {
            const string functionName = "::PlayNetworkStream";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // A URL is required, and the streamer is not powered on before the request.
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(className + functionName);

            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            AudioStreamer.PlayNetworkStream(url);
        }

        public void PlayNetworkDownload(string url, RtpPayloadType rtpPayloadType = RtpPayloadType.unknown)
        {
            const string functionName = "::PlayNetworkStream";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The payload type defaults to unknown and is passed on to the streamer without any
            // change.
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(className + functionName);

            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            AudioStreamer.PlayNetworkDownload(url, rtpPayloadType);
        }

        public void PlayEmbeddedResource()
        {
            const string functionName = "::PlayEmbeddedResource";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            // A positive PlaybackDelay powers the streamer before the embedded resource starts.
            if (AudioStreamer.PlaybackDelay > 0)
                AudioStreamer.PowerState = true;

            AudioStreamer.PlayEmbeddedResource();
        }

        public virtual void Stop()
        {
            const string functionName = "::Stop";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // When the streamer is not connected nothing happens and nothing is traced.
            if (AudioStreamerConnected)
                AudioStreamer.Stop();
        }
        #endregion

        #region Common public methods

		public void PlayAlertTone(bool setVolume = false, int volume = 0)
        {
            const string functionName = "::PlayAlertTone";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            byte[] bytes = null;
            // A configured alert tone path is used only when it is set and the file exists;
            // otherwise the built-in AlertTone stream from the library's DataManager is played.
            if (!string.IsNullOrEmpty(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath) && File.Exists(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath))
            {
                using (FileStream fs = File.OpenRead(AudioStreamerLibrary.DataManager.Instance.SettingAlertTonePath))
                {
                    bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                    // Both branches pass true for setRepeat and repeat, so an alert tone leaves
                    // the streamer's Repeat set to true for later playback that does not set it.
                    PlayAudioStream(bytes, RtpPayloadType.dynamicNAudio1, setVolume, volume, true, true, @"CustomAlert");
                }
            }
            else
            {
                // The resource stream is copied into a byte array sized from its length and sent
                // as the same payload type under the name Alert.
                UnmanagedMemoryStream stream = AudioStreamerLibrary.DataManager.Instance.AlertTone;
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                PlayAudioStream(bytes, RtpPayloadType.dynamicNAudio1, setVolume, volume, true, true, @"Alert");
            }
        }

        public void PlayMicrophone(bool setVolume = false, int volumePercentage = 0)
        {
            const string functionName = "::PlayMicrophoneStream";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            if (setVolume)
                VolumePercentage = volumePercentage;
         
            // With no arguments this binds to the parameterless PlayMicrophone, which does the
            // connection check and the power step.
            PlayMicrophone();
        }

        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, bool setVolume, int volumePercentage, bool setRepeat, bool repeat, string name = @"audioStream")
        {
            const string functionName = "::PlayAudioStream";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Only a null array is rejected; an empty array is passed on to the streamer.
            if (audioData == null)
               throw new ArgumentNullException(className + functionName);

            if (!AudioStreamerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName + ": Audio Streamer Not Connected");
                return;
            }

            // Here volume and repeat are applied after the connection check, so a disconnected
            // streamer keeps its previous settings.
            if (setVolume)
                VolumePercentage = volumePercentage;
            if (setRepeat)
                Repeat = repeat;

            if (AudioStreamer.PlaybackDelay > 0)
                AudioStreamer.PowerState = true;
            
            AudioStreamer.PlayAudioStream(audioData, rtpPayloadType, name);
        }

        public void Play(string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            const string functionName = "::PlayAudioStream";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The overrides are written before Play performs its connection check; with one
            // argument, the Play call binds to the single-parameter overload.
            if (setVolume)
                VolumePercentage = volumePercentage;
            if (setRepeat)
                Repeat = repeat;

            Play(fileName);
        }

        public void PlayTextToSpeech(string text, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            const string functionName = "::PlayTextToSpeech";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The overrides are applied before the text is validated, so volume and repeat may
            // change even when PlayTextToSpeech then throws on empty text.
            if (setVolume)
                VolumePercentage = volumePercentage;
            if (setRepeat)
                Repeat = repeat;

            PlayTextToSpeech(text);
        }

        public void PlayEmbeddedResource(bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false)
        {
            const string functionName = "::PlayEmbeddedResource";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The call without arguments binds to the parameterless PlayEmbeddedResource.
            if (setVolume)
                VolumePercentage = volumePercentage;
            if (setRepeat)
                Repeat = repeat;

            PlayEmbeddedResource();
        }
        
        #endregion

        #region Virtual methods

        protected override void InitializeProperties()
        {
            const string functionName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // The base initialization runs first; the flags of this layer are then reset.
            base.InitializeProperties();
            ipAddressUpdated = false;
            audioActive = false;

            ReadXmlEndElementName = className;
        }

       protected override void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
        {
            const string functionName = "::CreateTelvotecDeviceType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);


            // Both the 360X and streamer types add a streamer child, zero its web port, copy that
            // port to the composite and adopt the streamer's RemoteEndPoint as the composite's
            // own.
            switch (telvotecDeviceType)
            {
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    AudioStreamer.WebPagePort = 0;
                    WebPagePort = AudioStreamer.WebPagePort;
                    RemoteEndPoint = AudioStreamer.RemoteEndPoint;
                    // The 360X takes its playback delay from the amplifier power-on setting. The
                    // streamer type gets 0, so the PlaybackDelay checks in the play methods never
                    // power it on.
                    AudioStreamer.PlaybackDelay = AudioStreamerLibrary.DataManager.Instance.SettingAmplifierPowerOnDelay;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    AddDevice(DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                    AudioStreamer.WebPagePort = 0;
                    WebPagePort = AudioStreamer.WebPagePort;
                    RemoteEndPoint = AudioStreamer.RemoteEndPoint;
                    AudioStreamer.PlaybackDelay = 0;
                    break;
                case TelvotecDeviceTypes.Custom:
                    //no control port - configure devices later...
                    WebPagePort = 0;
                    //We have to initialize RemoteIpAddress to something instead of for windows to connect to the default interface by default. Set to anything and connect
                    RemoteIpAddress = IPAddress.Any.ToString();
                    RemotePort = 0;
                    break;
            }
            // The base method is called last, after the streamer child and the endpoints already
            // exist.
            base.CreateTelvotecDeviceType(telvotecDeviceType);
        }

        protected override void InitializeTelvotecDeviceType()
        {
            const string functionName = "::InitializeTelvotecDeviceType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
            
            // An unknown type traces an error and gets the description "unknown device", with
            // HasAudioStreamer left unchanged.
            switch (TelvotecType)
            {
                case TelvotecDeviceTypes.TELVOTEC_360X:
                    DeviceDescription = DEFAULT_TELVOTEC_360_DEVICE_DESCRIPTION;
                    HasAudioStreamer = true;
                    break;
                case TelvotecDeviceTypes.TELVOTEC_Streamer:
                    DeviceDescription = DEFAULT_TELVOTEC_AUDIO_STREAMER_DEVICE_DESCRIPTION;
                    HasAudioStreamer = true;
                    break;
                case TelvotecDeviceTypes.Custom:
                    DeviceDescription = DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION;
                    HasAudioStreamer = false;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + functionName);
                    DeviceDescription = "unknown device";
                    break;
            }
        }

        protected override void UpdateConfigureConnections()
        {
            const string functionName = "::UpdateConfigureConnections";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            var device0 = GetDevice(0);       

            // The streamer is connected only when it is the first child; a failed connect is
            // caught and the streamer is closed with the reason, rather than the exception being
            // passed on.
            if (HasAudioStreamer && ((ICommunicationsDevice)AudioStreamer).Equals(device0))
            {
                if (AudioStreamer.NotConnected)
                {
                    try
                    {
                        ((ICommunicationsDevice)AudioStreamer).Connect();
                    }
                    catch (Exception ex)
                    {
                        AudioStreamer.Close("Failed to connect: " + ex.ToString());
                    }
                }
            }

            int i = 0;
            // Children that cannot be configured are closed while configuration runs, so only
            // configurable devices stay connected.
            while (i < deviceList.Count)
            {
                if (!(deviceList[i] is IConfigurableNetworkDevice) && !deviceList[i].NotConnected)
                {
                    deviceList[i].Close("Configuring the TELVOTEC and " + deviceList[i].DeviceDescription + " does not need to be connected.");
                }
                i++;
            }
            // The method succeeds as soon as one configurable child is connected; otherwise
            // ConfigureState is cleared and an exception is thrown.
            foreach (var device in deviceList)
            {
                if ((device is IConfigurableNetworkDevice) && !device.NotConnected)
                   return; 
            }

            ConfigureState = false;
            throw new Exception(className + functionName + ": failed to connect to any configurable devices");
        }

        protected override void UpdateCompositeProperties()
        {
            const string functionName = "::UpdateCompositeProperties";
            const char compStatusSeparator = '.';

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Parts of the text are joined with ". ", and the trailing separator is trimmed at the
            // end.
            string statusSeparator = compStatusSeparator + " ";

            // The early returns are checked in order: not connected, then connecting, then powered
            // off, and each sets fixed status texts and logs the connection interval.
            if (NotConnected)
            {
                Status = "Disconnected";
                Activity = "none";
                SatelliteStatus = "Disconnected";
                LogConnectionInterval();
                return;
            }

            if (ConnectionState == ConnectionStateType.Connecting)
            {
                Status = "Connecting";
                Activity = "none";
                SatelliteStatus = "Disconnected";
                LogConnectionInterval();

                return;
            }

            // Only TELVOTEC_MNS and TELVOTEC_RX report "Power Off". Other types fall through to
            // the detailed status even when PowerState is false.
            if (!PowerState && ((TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS) || (TelvotecType == TelvotecDeviceTypes.TELVOTEC_RX)))
            {
                Status = "Power Off";
                Activity = "none";
                SatelliteStatus = "Disconnected";
                LogConnectionInterval();

                return;
            }

            List<string> statusErrors = new List<string>();
            List<string> activity = new List<string>();

            var starting = false;

            // Streamer connection problems become status errors. Activity items are gathered only
            // while the streamer is fully connected.
            if (HasAudioStreamer)
            {
                if (AudioStreamer.Reconnecting)
                    statusErrors.Add("Audio Streamer Reconnecting");
                else if ((AudioStreamer.ConnectionState == ConnectionStateType.Unknown) || (AudioStreamer.ConnectionState == ConnectionStateType.Not_Connected))
                    statusErrors.Add("Audio Streamer Disconnected");
                else if (AudioStreamer.ConnectionState == ConnectionStateType.Connecting)
                    statusErrors.Add("Audio Streamer Connecting");
                else
                {
                    // Any stream state other than Stopped or Paused counts as playing.
                    if ((AudioStreamProperties.State != AudioStateType.Stopped) && (AudioStreamProperties.State != AudioStateType.Paused))
                    {
                        starting = true;
                        activity.Add("Playing Stream");
                    }

                    if (Barix != null)
                    {
                        var customAudioController = Barix.AudioController as IBarixControllerCustomTelvotecFirmware;
                        if (customAudioController != null)
                        {
                            if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X)
                            {
                                // On a 360X, PIO17 being true adds "Amplifiers On". When it is
                                // false, "Amplifiers Off" is reported as an error only while
                                // playing or when the custom status is nonzero.
                                if (customAudioController.PIO17)
                                    activity.Add("Amplifiers On");
                                else
                                {
                                    if (starting || (customAudioController.Status != 0))
                                        statusErrors.Add("Amplifiers Off");
                                }
                            }
                            else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS_7U)
                            {
                                // For TELVOTEC_MNS_7U both flags add activity items only, never
                                // status errors.
                                if (!customAudioController.PIO11)
                                    activity.Add("A/C Disconnected");
                                if (customAudioController.PIO17)
                                    activity.Add("Amplifiers On");
                            }

                            // The custom firmware status is consulted only when the stream state
                            // did not already mark playback, so "Playing Stream" is never added
                            // twice.
                            if (!starting)
                            {
                                if (customAudioController.Status == BarixCustomFirmwareStatus.playing_live_stream)
                                {
                                    starting = true;
                                    activity.Add("Playing Stream");
                                }
                                else if (customAudioController.Status == BarixCustomFirmwareStatus.playing_local_file)
                                {
                                    starting = true;
                                    activity.Add("Playing Local File");
                                }
                            }
                        }
                    }

                }
            }

            // A mismatch between the stored AudioActive and the playback just detected is only
            // traced; AudioActive is not corrected here.
            if (AudioActive != starting)
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + functionName + ": AudioActive != _audioActive");

            string activityStr = string.Empty;
            foreach (string activityItem in activity)
            {
                activityStr = activityStr + activityItem + statusSeparator;
            }
            // The volume is appended while audio is active. For example, activity items "Playing
            // Stream" and "Amplifiers On" at 40% give "Playing Stream. Amplifiers On. 40%" after
            // trimming. The volume is a double formatted with the current culture.
            if ((AudioActive || starting))
            {
                activityStr = activityStr + VolumePercentage.ToString() + "%" + statusSeparator;
            }
            if (string.IsNullOrEmpty(activityStr))
                activityStr = "none";
            else
            {
                // Every item ends with the separator, so cutting at its last occurrence removes
                // only the trailing ". ".
                if (activityStr.Contains(statusSeparator))
                    activityStr = activityStr.Remove(activityStr.LastIndexOf(statusSeparator));
                if (string.IsNullOrEmpty(activityStr))
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
            }
            

            string tempStr = string.Empty;
            foreach (string statusError in statusErrors)
            {
                tempStr = tempStr + statusError + statusSeparator;
            }
            // With no errors the status is "OK". With errors, the activity text is appended while
            // audio is active: for example, "Amplifiers Off" while playing at 40% gives
            // "Amplifiers Off. Playing Stream. 40%".
            if (string.IsNullOrEmpty(tempStr))
                tempStr = "OK";
            else
            {
                if (AudioActive || starting)
                    tempStr = tempStr + activityStr + statusSeparator;
                if (tempStr.Contains(statusSeparator))
                    tempStr = tempStr.Remove(tempStr.LastIndexOf(statusSeparator));
                if (string.IsNullOrEmpty(tempStr))
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
            }

            Status = tempStr;
            Activity = activityStr;

            LogConnectionInterval();
           
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Subscribed to each streamer in AddDevice; it delegates to the virtual method so
        /// subclasses can change the handling.
        /// </summary>
        private void audioStreamer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string functionName = "::audioStreamer_PropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            HandleAudioStreamerPropertyChanged(sender, e);            
        }

        protected virtual void HandleAudioStreamerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string functionName = "::HandleAudioStreamerPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);
            
            var audioDevice = false;

            // Only the streamer and 360X types, and a Custom device whose first child is a
            // BarixStreamingDevice, are treated as audio devices; their composite state follows
            // the streamer.
            if ((TelvotecType == TelvotecDeviceTypes.TELVOTEC_Streamer) || (TelvotecType == TelvotecDeviceTypes.TELVOTEC_360X) || ((TelvotecType == TelvotecDeviceTypes.Custom) && (GetDevice(0) as BarixStreamingDevice != null)))
                audioDevice = true;

            if (audioDevice)
            {
                // A streamer that drops while the composite is still connected triggers a
                // background reconnect, or a full close when reconnecting is disabled.
                if (!NotConnected && AudioStreamer.NotConnected)
                {
                    if (ReconnectLostConnection)
                        ReconnectInBackground();
                    else
                        CloseConnection("Audio Streamer disconnect");
                }
                // The composite's ConnectionState always mirrors the streamer's. MAC address and
                // name are copied only after startup has completed.
                ConnectionState = AudioStreamer.ConnectionState;
                if (StartupComplete)
                {
                    MacAddress = AudioStreamer.MacAddress;
                    DeviceName = AudioStreamer.DeviceName;
                }
            }

            if (e.PropertyName == "ControlDataStats")
            {
                bool update = false;

                // The sender is compared by reference with the streamer's statistics objects, and
                // counters are copied only when their byte count is nonzero, so zero counts never
                // overwrite the composite's figures.
                if (sender == AudioStreamer.DataStats.TxData)
                {
                    if (AudioStreamer.DataStats.TxData.Bytes != 0)
                    {
                        update = true;
                        ControlDataStats.TxData.Bytes = AudioStreamer.DataStats.TxData.Bytes;
                        ControlDataStats.TxData.LostBytes = AudioStreamer.DataStats.TxData.LostBytes;
                        ControlDataStats.TxProtocolData.Bytes = AudioStreamer.DataStats.TxProtocolData.Bytes;
                        ControlDataStats.TxProtocolData.LostBytes = AudioStreamer.DataStats.TxProtocolData.LostBytes;
                        ControlDataStats.TxVpnData.Bytes = AudioStreamer.DataStats.TxVpnData.Bytes;
                        ControlDataStats.TxVpnData.LostBytes = AudioStreamer.DataStats.TxVpnData.LostBytes;
                    }
                }
                else if (sender == AudioStreamer.DataStats.RxData)
                {
                    if (AudioStreamer.DataStats.RxVpnData.Bytes != 0)
                    {
                        update = true;
                        ControlDataStats.RxData.Bytes = AudioStreamer.DataStats.RxData.Bytes;
                        ControlDataStats.RxData.LostBytes = AudioStreamer.DataStats.RxData.LostBytes;
                        ControlDataStats.RxProtocolData.Bytes = AudioStreamer.DataStats.RxProtocolData.Bytes;
                        ControlDataStats.RxProtocolData.LostBytes = AudioStreamer.DataStats.RxProtocolData.LostBytes;
                        ControlDataStats.RxVpnData.Bytes = AudioStreamer.DataStats.RxVpnData.Bytes;
                        ControlDataStats.RxVpnData.LostBytes = AudioStreamer.DataStats.RxVpnData.LostBytes;
                    }
                }
                if (update)
                    UpdateDataStats();
            }
            else if (e.PropertyName == "StreamDataStats")
            {
                // Stream statistics copy only the VPN byte counts, under the same nonzero rule.
                bool update = false;

                if (sender == AudioStreamer.StreamDataStats.TxData)
                {
                    if (AudioStreamer.StreamDataStats.TxVpnData.Bytes != 0)
                    {
                        update = true;
                        StreamDataStats.TxVpnData.Bytes = AudioStreamer.StreamDataStats.TxVpnData.Bytes;
                    }
                }
                else if (sender == AudioStreamer.StreamDataStats.RxData)
                {
                    if (AudioStreamer.StreamDataStats.RxVpnData.Bytes != 0)
                    {
                        update = true;
                        StreamDataStats.RxVpnData.Bytes = AudioStreamer.StreamDataStats.RxVpnData.Bytes;
                    }
                }

                if (update)
                    UpdateDataStats();
            }
            else if (e.PropertyName == "StartupComplete")
            {
                // The startup event is passed on with the streamer as sender. AudioActive is then
                // recomputed, the composite's own startup is marked complete once
                // IsStartupComplete reports so, and the status texts are refreshed.
                HandlePropertyChanged(sender, e);

                if (StreamPlaybackActive)
                    AudioActive = true;
                else
                    AudioActive = RemotePlaybackActive;

                if (!StartupComplete)
                    StartupComplete = IsStartupComplete();

                UpdateCompositeProperties();
            }
            else
            {   
                // For audio devices, volume, mute, power, level and stream state changes are
                // raised again with this object as sender, while ConnectionState and unlisted
                // names keep the streamer as sender.
                if (audioDevice)
                {
                    //handle audio devices
                    switch (e.PropertyName)
                    {
                        case "VolumePercentage":
                            HandlePropertyChanged(this, e);
                            break;

                        case "Mute":
                            HandlePropertyChanged(this, e);
                            break;

                        case "PowerState":
                            HandlePropertyChanged(this, e);
                            break;

                        case "ConnectionState":
                            HandlePropertyChanged(sender, e);
                            break;

                        case "AggregateMaxSample":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AudioStreamState":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AudioStreamProperties":
                            HandlePropertyChanged(this, e);
                            break;

                        default:
                            HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else if (TelvotecType == TelvotecDeviceTypes.TELVOTEC_MNS)
                {
                    //handle mns device
                    switch (e.PropertyName)
                    {
                        // Power state changes from the streamer are swallowed for TELVOTEC_MNS
                        // devices.
                        case "PowerState":
                            break;
                        case "AggregateMaxSample":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AudioStreamState":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AudioStreamProperties":
                            HandlePropertyChanged(this, e);
                            break;

                        default:
                            HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                else
                {
                    //handle all other devices
                    switch (e.PropertyName)
                    {
                        // Other device types raise only the level and stream state changes as this
                        // object; every other name keeps the streamer as sender.
                        case "AggregateMaxSample":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AudioStreamState":
                            HandlePropertyChanged(this, e);
                            break;

                        case "AudioStreamProperties":
                            HandlePropertyChanged(this, e);
                            break;

                        default:
                            HandlePropertyChanged(sender, e);
                            break;
                    }
                }
                //Update the audio activity based on status
                if (e.PropertyName == "ConnectionState" || e.PropertyName == "AudioStreamState" || e.PropertyName == "Status")
                {
                    // Live stream playback takes precedence; otherwise AudioActive follows remote
                    // file playback. For example, a custom status of playing_local_file gives
                    // false then true, so AudioActive becomes true.
                    if (StreamPlaybackActive)
                        AudioActive = true;
                    else
                        AudioActive = RemotePlaybackActive;
                }

                // Only these names rebuild Status and Activity. VolumePercentage is included
                // because the activity text embeds the volume, while a Mute change leaves the
                // texts as they are.
                if (e.PropertyName == "AudioStreamState" || e.PropertyName == "ConnectionState" || e.PropertyName == "Status"
                    || e.PropertyName == "PIO11" || e.PropertyName == "PIO17" || e.PropertyName == "PIO29" || e.PropertyName == "PIO30" || e.PropertyName == "VolumePercentage")
                    UpdateCompositeProperties();
            }
        }

        #endregion

        #region Static methods

		private static void telvotecFromDiscovery(TelvotecNetworkAudioDevice telvotec, BarixDiscoveryResponse barixDiscoveryResponse)
        {
            const string functionName = "::telvotecFromDiscovery";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + functionName);

            // Option settings load first so that the discovery values written afterwards are not
            // overwritten by the reload.
            telvotec.LoadOptionSettings();

            // The discovered stream port becomes the RemotePort of both the composite and the
            // streamer, and both web ports are zeroed.
            telvotec.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            telvotec.MacAddress = barixDiscoveryResponse.MacAddress;
            telvotec.DeviceName = barixDiscoveryResponse.DeviceName;
            telvotec.RemotePort = barixDiscoveryResponse.StreamPort;
            telvotec.WebPagePort = 0;

            if (telvotec.HasAudioStreamer)
            {
                telvotec.AudioStreamer.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
                telvotec.AudioStreamer.MacAddress = barixDiscoveryResponse.MacAddress;
                telvotec.AudioStreamer.DeviceName = barixDiscoveryResponse.DeviceName;
                telvotec.AudioStreamer.RemotePort = barixDiscoveryResponse.StreamPort;
                telvotec.AudioStreamer.DeviceDescription = barixDiscoveryResponse.DeviceDescription;
                telvotec.AudioStreamer.WebPagePort = 0;

                var barixDevice = telvotec.AudioStreamer as BarixStreamingDevice;
                if (barixDevice != null)
                {
                    // A BarixStreamingDevice also receives the discovered stream port as its RTP
                    // port and the discovered control port.
                    barixDevice.RtpStreamPort = barixDiscoveryResponse.StreamPort;
                    barixDevice.ControlPort = barixDiscoveryResponse.ControlPort;
                }
            }

            // Every child that is a network device gets the discovered IP address, including
            // children added outside the streamer case.
            foreach (var device in telvotec.DeviceList)
            {
                var networkDevice = device as INetworkDevice;
                if (networkDevice == null)
                    continue;

                networkDevice.RemoteIpAddress = barixDiscoveryResponse.IpAddress;
            }
        }
        #endregion
    }
}
