namespace AudioStreamerLibrary.Devices
{
    using AudioStreamerLibrary.AudioIo;
    using AudioStreamerLibrary.Protocol.Barix;
    using AudioStreamerLibrary.Protocol.Barix.Custom;
    using CommonLibrary;
    using DataManager = AudioStreamerLibrary.DataManager;
    using CommonLibrary.BaseTypes;
    using CommonLibrary.Devices;
    using CommonLibrary.IO;
    using CommonLibrary.Protocol;
    using CommonLibrary.Utilities;
    using NAudio.Telvotec.AudioIo;
    using NAudio.Telvotec.Devices;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Diagnostics;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Timers;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Combines the inherited stream socket with a separate controller object for the control link
    /// and an AudioStreamProcess that produces the audio packets. The XmlRoot name matches
    /// className, which InitializeProperties also assigns as ReadXmlEndElementName.
    /// </summary>
    [XmlRoot("BarixStreamingDevice")]
    [ComVisible(false)]
    public sealed class BarixStreamingDevice : NetworkStreamInterfaceDevice, IAudioCompositeDevice, ILocationDevice, IConfigurableNetworkDevice
    {
        #region BarixStreamingDevice public constants

        /// <summary>
        /// Prefixed to most trace messages in this class and used as the XML root and end-element
        /// name.
        /// </summary>
        public const string className = "BarixStreamingDevice";
        public const string DEFAULT_DEVICE_DESCRIPTION = "Barix Audio Streamer";
        /// <summary>
        /// VOLUME_PERCENTAGE_MAXIMUM is the divisor in the Play overloads that scale a requested
        /// volume by VolumePercentageLimit.
        /// </summary>
        public const int VOLUME_PERCENTAGE_MAXIMUM = 100;
        public const int VOLUME_PERCENTAGE_MINIMUM = 0;
        public const string VOLUME_PERCENTAGE_UNITS = " %";
        public const int DEFAULT_BARIX_VOLUME_PERCENTAGE = 70;
        public const NetworkProtocolType BARIX_DEFAULT_MP3_STREAMING_PROTOCOL = NetworkProtocolType.RTP;

        /// <summary>
        /// Used as the TCP control port default in InitializeProperties and as one side of the
        /// control-port swap in setControlNetworkProtocol, which trades it for 12301 when the
        /// control protocol moves to UDP.
        /// </summary>
        public const int DEFAULT_TCP_CONTROL_PORT = 12302;
        /// <summary>
        /// The three stream defaults are the initial per-protocol ports and are how
        /// setNetworkProtocol recognises a RemotePort that has not been customised: only a port
        /// equal to one of them is moved to the new protocol's default.
        /// </summary>
        public const int BARIX_DEFAULT_TCP_STREAMING_PORT = 2020;
        public const int BARIX_DEFAULT_UDP_STREAMING_PORT = 3030;
        public const int BARIX_DEFAULT_RTP_STREAMING_PORT = 4040;
        /// <summary>
        /// Assigned to WebPagePort by InitializeProperties; the discovery constructor assigns 0
        /// instead.
        /// </summary>
        public const int BARIX_DEFAULT_WEB_APP_PORT = 8062;
        public const int BARIX_MAXIMUM_MULTICAST_URL_LENGTH = 97;
        /// <summary>
        /// Equals the number of URL arguments that UpdateStreamSourceList and the longer
        /// UpdateConfiguration overload pass to the controller.
        /// </summary>
        public const int MAXIMUM_STREAM_SOURCES = 3;

        #endregion BarixStreamingDevice public constants

        #region BarixStreamingDevice private constants

        private const int RESET_CONNECT_RETRY_DELAY = 4000;
        private const string DEFAULT_SUBNET_MASK = "255.255.255.0";
        /// <summary>
        /// Compared to DeviceVersion as an exact string in Pause and Stop. A standard-firmware
        /// device reporting exactly this version gets no explicit pause or stop command, only the
        /// local stream change.
        /// </summary>
        private const string ORIGINAL_BARIX_STANDARD_FIRMWARE = "08.20";

        #endregion BarixStreamingDevice private constants

        #region BarixStreamingDevice private fields

        /// <summary>
        /// Last file playback status shown to listeners. setAudioFilePlaybackStatus stores a copy,
        /// and audioStreamProcess_PropertyChanged replaces it with an empty status whenever the
        /// local stream stops.
        /// </summary>
        private AudioFilePlaybackStatusType audioFilePlaybackStatus;
        /// <summary>
        /// False while a controller session is still detecting its firmware.
        /// barixController_PropertyChangedEvent sets it once the matching controller subclass is in
        /// place, and closeControllerPort clears it so the next session detects the firmware again.
        /// </summary>
        private bool audioControllerStartupComplete;
        /// <summary>
        /// Remote file name exactly as stored in the remote file list, recorded by PlayRemoteFile
        /// and read again by the delay timer handler when playback is deferred.
        /// </summary>
        private string lastFile;
        /// <summary>
        /// Backing field for RemotePlaybackActive; other members assign through the property so
        /// listeners get a change notice.
        /// </summary>
        private bool remotePlaybackActive;
        /// <summary>
        /// Remote files built from saved settings in LoadOptionSettings. It is cleared and refilled
        /// on each load, and searched by file name in PlayRemoteFile and in the delay timer
        /// handler.
        /// </summary>
        private List<AudioFileInfoType> remoteAudioFiles;
        /// <summary>
        /// One-shot timer that defers remote playback by PlaybackDelay milliseconds. Created
        /// disabled in InitializeProperties, started by PlayRemoteFile, stopped by Stop and by its
        /// own Elapsed handler, and disposed in Dispose.
        /// </summary>
        private System.Timers.Timer remotePlaybackDelayTimer;
        /// <summary>
        /// The reconnect delay and flag are kept here as well as on the controller because the
        /// controller object can be replaced; both are copied onto the controller once firmware
        /// detection finishes.
        /// </summary>
        private int reconnectLostConnectionDelay;
        private bool reconnectLostConnection;
        /// <summary>
        /// Time of the last local stream state change or controller Status change, in milliseconds
        /// since local midnight. AudioStreamState measures the age of the controller's live-stream
        /// report against it.
        /// </summary>
        private long lastStateTimeMs;
        /// <summary>
        /// Mirrors the controller's StartupComplete once barixController_PropertyChangedEvent
        /// relays it, and is cleared whenever closeControllerPort runs.
        /// </summary>
        private bool startupComplete;
        /// <summary>
        /// Per-protocol stream ports. They only record a port for each protocol; the socket
        /// endpoint itself uses RemotePort, which the Connect overloads set to the same value.
        /// </summary>
        private int rtpStreamPort;
        private int udpStreamPort;
        private int tcpStreamPort;
        /// <summary>
        /// Location values are plain stored fields, set to 0.0 in InitializeProperties and not
        /// passed to the controller or the stream process.
        /// </summary>
        private double latitude;
        private double longitude;
        private double heading;
        private double elevation;
        /// <summary>
        /// Produces audio packets, raised through SendAudioPacket, and reports state through
        /// PropertyChanged. Created in InitializeProperties and disposed and set to null in
        /// Dispose, which is why the forwarding properties test it for null.
        /// </summary>
        private AudioStreamProcess audioStreamProcess;
        /// <summary>
        /// Control-link object. Starts as a plain BarixControlDevice and is replaced by a
        /// firmware-specific subclass, or by the type named in saved data, through
        /// updateAudioController; setAudioController moves the event subscriptions on each
        /// replacement.
        /// </summary>
        private IAudioControllerDevice audioController;
        private bool recordDirectoryInitialized;
        /// <summary>
        /// Handler delegates are created once and kept in fields so the very same instances can be
        /// removed from an old controller and added to a new one by the subscribe and unsubscribe
        /// helpers.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerBarixControllerPropertyChanged;
        private ElapsedEventHandler eventHandlerBarixControllerResetTimerEvent;
        private System.EventHandler<DeviceMessageEventArgs> eventHandlerBarixControllerMessageReceived;
        private System.EventHandler<DeviceMessageEventArgs> eventHandlerBarixControllerMessageSent;

        /// <summary>
        /// Holds the timeout handler attached to each controller; it is used only as a stored
        /// delegate, like the handler fields above it.
        /// </summary>
        private event System.EventHandler<DeviceCommunicationTimeoutEventArgs> eventHandlerBarixControllerCommunicationTimeout;

        #endregion BarixStreamingDevice private fields

        #region BarixStreamingDevice public events

        /// <summary>
        /// Raised after a controller timeout has already closed the whole device, with this device
        /// as both sender and the device carried in the event arguments.
        /// </summary>
        public event System.EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        /// <summary>
        /// MessageReceived and MessageSent pass on the controller's own sender and arguments
        /// unchanged.
        /// </summary>
        public event System.EventHandler<DeviceMessageEventArgs> MessageReceived;

        public event System.EventHandler<DeviceMessageEventArgs> MessageSent;

        /// <summary>
        /// Subscribing changes behaviour: with any subscriber, the controller's reset timer is only
        /// forwarded and the subscriber is left to reconnect; with none,
        /// barixController_ResetTimerEvent reconnects the device itself.
        /// </summary>
        public event ElapsedEventHandler ResetTimerEvent;

        #endregion BarixStreamingDevice public events

        #region BarixStreamingDevice public properties

        [XmlIgnore]
        public IAudioControllerDevice AudioController
        {
            get
            {
                return this.audioController;
            }
            set
            {
                // Assigning the current instance does nothing. A different instance gets the event
                // handlers moved over, but the old controller is neither closed nor disposed here;
                // updateAudioController does that before it assigns.
                if (this.audioController != value)
                {
                    this.setAudioController(value);
                }
            }
        }

        [XmlIgnore]
        public override ConnectionStateType ConnectionState
        {
            get
            {
                // During controller startup its connection state is reported instead of this
                // device's own, so callers see the control link's progress before the stream
                // socket matters.
                if (this.AudioController != null && !this.AudioController.StartupComplete)
                {
                    return this.AudioController.ConnectionState;
                }

                return base.ConnectionState;
            }
            protected set
            {
                if (base.ConnectionState != value)
                {
                    // This device is not reported as Connected while the controller is not yet
                    // Connected. The controller's own ConnectionState change, or the end of its
                    // startup, later raises the state through the property-changed handler.
                    if (value == ConnectionStateType.Connected &&
                        this.AudioController != null &&
                        this.AudioController.ConnectionState != ConnectionStateType.Connected)
                    {
                        return;
                    }

                    base.ConnectionState = value;
                }
            }
        }

        /// <summary>
        /// Gets the control port of the Barix.
        /// </summary>
        [XmlIgnore]
        public int ControlPort
        {
            // The control port is stored on the controller only. Without a controller the getter
            // returns 0 and the setter drops the value, so it has to be set after a controller
            // exists.
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ControlPort.get: barixController == null");
                    return 0;
                }

                return this.AudioController.RemotePort;
            }
            set
            {
                // setControlPort reopens the control link only when the controller is connected;
                // otherwise it just stores the port.
                if (this.AudioController != null && this.AudioController.RemotePort != value)
                {
                    this.setControlPort(value);
                }
            }
        }

        [XmlIgnore]
        public NetworkProtocolType ControlNetworkProtocol
        {
            // The control protocol, like the control port, lives on the controller; unknown is
            // returned when there is none.
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ControlNetworkProtocol.get: barixController == null");
                    return NetworkProtocolType.unknown;
                }

                return this.AudioController.NetworkProtocol;
            }
            set
            {
                // A change goes through setControlNetworkProtocol, which may stop playback and
                // reopen the control link if this device is connected.
                if (this.AudioController != null && this.AudioController.NetworkProtocol != value)
                {
                    this.setControlNetworkProtocol(value);
                }
            }
        }

        [XmlIgnore]
        public override string RemoteIpAddress
        {
            get
            {
                return base.RemoteIpAddress;
            }
            set
            {
                // A change goes through setRemoteIpAddress, which updates both the stream socket
                // and the controller, reopening them and restarting playback when needed.
                // Assigning the current address does nothing.
                if (base.RemoteIpAddress != value)
                {
                    this.setRemoteIpAddress(value);
                }
            }
        }

        [XmlIgnore]
        public override int RemotePort
        {
            get
            {
                return base.RemotePort;
            }
            set
            {
                // A change goes through setRemotePort, which reopens only the stream socket; the
                // control link keeps its own port.
                if (base.RemotePort != value)
                {
                    this.setRemotePort(value);
                }
            }
        }

        [XmlIgnore]
        public int StreamPort
        {
            // StreamPort is a read-only alias of RemotePort, the port the stream socket uses.
            get { return this.RemotePort; }
        }

        [XmlIgnore]
        public override NetworkProtocolType NetworkProtocol
        {
            get
            {
                return base.NetworkProtocol;
            }
            set
            {
                // setNetworkProtocol may also move RemotePort to the new protocol's default port,
                // and it pushes the protocol to the stream process.
                if (base.NetworkProtocol != value)
                {
                    this.setNetworkProtocol(value);
                }
            }
        }

        [XmlIgnore]
        public int RtpStreamPort
        {
            get
            {
                return this.rtpStreamPort;
            }
            set
            {
                if (this.rtpStreamPort != value)
                {
                    // Only the stored RTP port changes; RemotePort is left as it is. The notice is
                    // raised after setRtpStreamPort has finished any socket reopen and replay.
                    this.setRtpStreamPort(value);
                    this.OnPropertyChanged("RtpStreamPort");
                }
            }
        }

        [XmlIgnore]
        public int UdpStreamPort
        {
            get
            {
                return this.udpStreamPort;
            }
            set
            {
                if (this.udpStreamPort != value)
                {
                    // Same pattern as RtpStreamPort: the UDP field changes, RemotePort does not.
                    this.setUdpStreamPort(value);
                    this.OnPropertyChanged("UdpStreamPort");
                }
            }
        }

        [XmlIgnore]
        public int TcpStreamPort
        {
            get
            {
                return this.tcpStreamPort;
            }
            set
            {
                if (this.tcpStreamPort != value)
                {
                    // Same pattern as RtpStreamPort, for the TCP field.
                    this.setTcpStreamPort(value);
                    this.OnPropertyChanged("TcpStreamPort");
                }
            }
        }

        [XmlIgnore]
        public ConfigureDataType ConfigureData
        {
            get
            {
                // Returns the controller's configuration object; InternalIpAddress, SubnetMask and
                // IpGatewayAddress read their values from it and return an empty string when it is
                // null.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ConfigureData.get: AudioController == null");
                    return null;
                }

                return this.AudioController.ConfigureData;
            }
        }

        [XmlIgnore]
        public AddressConfigurationType DhcpConfiguration
        {
            get
            {
                // unknown is returned without a controller, which callers cannot tell apart from a
                // controller that itself reports unknown.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::DhcpConfiguration.get: barixController == null");
                    return AddressConfigurationType.unknown;
                }

                return this.AudioController.DhcpConfiguration;
            }
        }

        [XmlIgnore]
        public string InternalIpAddress
        {
            get
            {
                // ConfigureData is fetched twice, once for the null test and once for the value,
                // each time through the controller.
                if (this.ConfigureData == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::InternalIpAddress.get: ConfigureData == null");
                    return string.Empty;
                }

                return this.ConfigureData.IpAddress;
            }
        }

        [XmlIgnore]
        public string SubnetMask
        {
            get
            {
                if (this.ConfigureData == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::SubnetMask.get: ConfigureData == null");
                    return string.Empty;
                }

                return this.ConfigureData.Netmask;
            }
        }

        [XmlIgnore]
        public string IpGatewayAddress
        {
            get
            {
                if (this.ConfigureData == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::IpGatewayAddress.get: ConfigureData == null");
                    return string.Empty;
                }

                return this.ConfigureData.IpGatewayAddress;
            }
        }

        [XmlIgnore]
        public int DeviceNameMaxLength
        {
            get { return 15; }
        }

        public double Latitude
        {
            get
            {
                return this.latitude;
            }
            set
            {
                // Each location setter compares the stored double with the new one and raises a
                // notice only on a change; assigning NaN raises one every time, since NaN never
                // equals itself.
                if (this.latitude != value)
                {
                    this.latitude = value;
                    this.OnPropertyChanged("Latitude");
                }
            }
        }

        public double Longitude
        {
            get
            {
                return this.longitude;
            }
            set
            {
                if (this.longitude != value)
                {
                    this.longitude = value;
                    this.OnPropertyChanged("Longitude");
                }
            }
        }

        public double Heading
        {
            get
            {
                return this.heading;
            }
            set
            {
                if (this.heading != value)
                {
                    this.heading = value;
                    this.OnPropertyChanged("Heading");
                }
            }
        }

        public double Elevation
        {
            get
            {
                return this.elevation;
            }
            set
            {
                if (this.elevation != value)
                {
                    this.elevation = value;
                    this.OnPropertyChanged("Elevation");
                }
            }
        }

        [XmlIgnore]
        public double MaxSplAtOneMeter
        {
            get { return 151.4; }
        }

        [XmlIgnore]
        public int UserInterfaceUpdateRate
        {
            get
            {
                // The update rate belongs to the stream process; with none, the getter returns 0
                // and the setter ignores the value.
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::UserInterfaceUpdateRate.get: audioStreamProcess == null");
                    return 0;
                }

                return this.audioStreamProcess.UserInterfaceUpdateRate;
            }
            set
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::UserInterfaceUpdateRate.set: audioStreamProcess == null");
                    return;
                }

                this.audioStreamProcess.UserInterfaceUpdateRate = value;
            }
        }

        [XmlIgnore]
        public bool DeviceResetInProgress
        {
            get
            {
                // DeviceReset, UpdateStreamSourceList and both UpdateConfiguration overloads read
                // this right after their controller call to decide whether to close the
                // connection.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ResetInProgress.get: barixController == null");
                    return false;
                }

                return this.AudioController.DeviceResetInProgress;
            }
        }

        [XmlIgnore]
        public double DeviceResetTimerInterval
        {
            get
            {
                // Returns -1 when there is no controller, the same fallback most other numeric
                // controller properties here use.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::DeviceResetTimerInterval.get: barixController == null");
                    return -1d;
                }

                return this.AudioController.DeviceResetTimerInterval;
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<string> StreamSources
        {
            get
            {
                // null without a controller, so callers must test before enumerating.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::StreamSources.get: barixController == null");
                    return null;
                }

                return this.AudioController.StreamSources;
            }
        }

        [XmlIgnore]
        public int MaximumStreamSourceCount
        {
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::MaximumStreamSourceCount.get: barixController == null");
                    return -1;
                }

                return this.AudioController.MaximumStreamSourceCount;
            }
        }

        [XmlIgnore]
        public ExstreamerFirmwareType ExstreamerFirmware
        {
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ExstreamerFirmware.get: barixController == null");
                    return ExstreamerFirmwareType.Unknown;
                }

                return this.AudioController.ExstreamerFirmware;
            }
        }

        [XmlIgnore]
        public DiscoverType Discovery
        {
            get
            {
                // Discovery information comes from the controller; null without one.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Discovery.get: barixController == null");
                    return null;
                }

                return this.AudioController.Discovery;
            }
        }

        [XmlIgnore]
        public string DeviceVersion
        {
            get
            {
                // DeviceVersion is compared with ORIGINAL_BARIX_STANDARD_FIRMWARE in Pause and
                // Stop; the empty string returned without a controller does not match it.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::DeviceVersion.get: barixController == null");
                    return string.Empty;
                }

                return this.AudioController.DeviceVersion;
            }
        }

        /// <summary>
        /// Gets or sets the the device name.
        /// </summary>
        [XmlElement("Name", IsNullable = true)]
        public override string DeviceName
        {
            // The name is held by the controller, not by this class. When updateAudioController
            // swaps in a new controller, the name reported afterwards is whatever the new instance
            // holds.
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::DeviceName.get: barixController == null");
                    return string.Empty;
                }

                return this.AudioController.DeviceName;
            }
            set
            {
                // Without a controller the name is discarded after a trace warning, so a value
                // assigned while there is no controller is lost.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::DeviceName.set: barixController == null");
                    return;
                }

                this.AudioController.DeviceName = value;
            }
        }

        /// <summary>
        /// Gets or sets the MACAddress of the Barix.
        /// </summary>
        [XmlIgnore]
        public override string MacAddress
        {
            get
            {
                // The MAC address is stored on the controller in the same way as DeviceName.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::MacAddress.get: barixController == null");
                    return string.Empty;
                }

                return this.AudioController.MacAddress;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::MacAddress.set: barixController == null");
                    return;
                }

                this.AudioController.MacAddress = value;
            }
        }

        [XmlIgnore]
        public override int WebPagePort
        {
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::WebPagePort.get: barixController == null");
                    return -1;
                }

                return this.AudioController.WebPagePort;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::WebPagePort.set: barixController == null");
                    return;
                }

                this.AudioController.WebPagePort = value;
            }
        }

        /// <summary>
        /// Gets or sets the response timeout retries variable.
        /// </summary>
        [XmlIgnore]
        public int ResponseTimeoutRetries
        {
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ResponseTimeoutRetries.get: barixController == null");
                    return -1;
                }

                return this.AudioController.ResponseTimeoutRetries;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ResponseTimeoutRetries.set: barixController == null");
                    return;
                }

                this.AudioController.ResponseTimeoutRetries = value;
            }
        }

        /// <summary>
        /// Gets or sets the response timeout in milliseconds.
        /// If no action is taken on the connection in the allotted time,
        /// the connection will time out.
        /// </summary>
        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get
            {
                // Values are in milliseconds and stored on the controller; LoadOptionSettings sets
                // this from the saved response timeout.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ResponseTimeoutTimerInterval.get: barixController == null");
                    return -1d;
                }

                return this.AudioController.ResponseTimeoutTimerInterval;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ResponseTimeoutTimerInterval.set: barixController == null");
                    return;
                }

                this.AudioController.ResponseTimeoutTimerInterval = value;
            }
        }

        /// <summary>
        /// Gets or sets the rate at which new device status will be requested.
        /// Fast start mode will ask for a status update after each message response.
        /// </summary>
        [XmlIgnore]
        public double StatusTimerInterval
        {
            get
            {
                // LoadOptionSettings sets this from saved settings. AudioStreamState uses the
                // custom firmware controller's StatusTimerInterval as the age limit for its
                // live-stream report.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::StatusTimerInterval.get: barixController == null");
                    return -1d;
                }

                return this.AudioController.StatusTimerInterval;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::StatusTimerInterval.set: barixController == null");
                    return;
                }

                this.AudioController.StatusTimerInterval = value;
            }
        }

        [XmlIgnore]
        public double VolumePercentage
        {
            get
            {
                // The getter returns the controller's whole-number percentage; -1 means there is
                // no controller.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::VolumePercentage.get: barixController == null");
                    return -1;
                }

                return this.AudioController.VolumePercentage;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::VolumePercentage.set: barixController == null");
                    return;
                }

                // The controller takes whole percentages, so values are rounded. Math.Round rounds
                // half to even, so 70.5 becomes 70 while Play rounds that half up.
                this.AudioController.VolumePercentage = (int)Math.Round(value);
            }
        }

        [XmlIgnore]
        public int VolumePercentageLimit
        {
            get
            {
                // The limit scales the volume passed to the Play overloads: a request of p percent
                // becomes p × limit / 100, rounded half up.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::VolumePercentageLimit.get: barixController == null");
                    return -1;
                }

                return this.AudioController.VolumePercentageLimit;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::VolumePercentageLimit.set: barixController == null");
                    return;
                }

                this.AudioController.VolumePercentageLimit = value;
            }
        }

        [XmlIgnore]
        public bool Mute
        {
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Mute.get: barixController == null");
                    return false;
                }

                return this.AudioController.Mute;
            }
            set
            {
                // Mute is also cleared by the volume-setting Play overloads before they set the
                // new volume.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Mute.set: barixController == null");
                    return;
                }

                this.AudioController.Mute = value;
            }
        }

        [XmlIgnore]
        public bool VolumeControlEnabled
        {
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::VolumeControlEnabled.get: barixController == null");
                    return false;
                }

                return this.AudioController.VolumeControlEnabled;
            }
        }

        [XmlIgnore]
        public bool PowerState
        {
            get
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::PowerState.get: barixController == null");
                    return false;
                }

                return this.AudioController.PowerState;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::PowerState.set: barixController == null");
                    return;
                }

                this.AudioController.PowerState = value;
            }
        }

        [XmlIgnore]
        public bool StartupComplete
        {
            get
            {
                return this.startupComplete;
            }
            // Private: changed only from controller events and by closeControllerPort. A change
            // raises a StartupComplete notice, and turning true also writes a trace entry.
            private set
            {
                if (this.startupComplete != value)
                {
                    this.startupComplete = value;
                    if (startupComplete)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className);
                    }

                    this.OnPropertyChanged("StartupComplete");
                }
            }
        }

        [XmlIgnore]
        public bool FastStart
        {
            get
            {
                // FastStart is turned off by barixController_PropertyChangedEvent when the
                // detected firmware type is not recognised, just before the connection is closed.
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::FastStart.get: barixController == null");
                    return false;
                }

                return this.AudioController.FastStart;
            }
            set
            {
                if (this.AudioController == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::FastStart.set: barixController == null");
                    return;
                }

                this.AudioController.FastStart = value;
            }
        }

        [XmlIgnore]
        public bool ReconnectLostConnection
        {
            get
            {
                return this.reconnectLostConnection;
            }

            set
            {
                // The value is kept locally as well, because barixController_PropertyChangedEvent
                // reads the local copy and writes it onto the controller after firmware detection.
                this.reconnectLostConnection = value;
                if (this.AudioController != null)
                {
                    this.AudioController.ReconnectLostConnection = value;
                }
            }
        }

        [XmlIgnore]
        public int ReconnectLostConnectionDelay
        {
            get
            {
                return this.reconnectLostConnectionDelay;
            }

            set
            {
                // Like ReconnectLostConnection, stored locally and pushed to the current
                // controller if there is one.
                this.reconnectLostConnectionDelay = value;
                if (this.AudioController != null)
                {
                    this.AudioController.ReconnectLostConnectionDelay = value;
                }
            }
        }

        [XmlIgnore]
        public float AggregateMaxSample
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AggregateMaxSample.get: audioStreamProcess == null");
                    return 0.0F;
                }

                return this.audioStreamProcess.AggregateMaxSample;
            }
        }

        [XmlIgnore]
        public CompandingType AudioCompanding
        {
            get
            {
                // Without a stream process the getter reports none and the setter ignores the
                // value, with no trace, unlike most forwarding properties here.
                if (this.audioStreamProcess == null)
                {
                    return CompandingType.none;
                }

                return this.audioStreamProcess.AudioCompanding;
            }
            set
            {
                if (this.audioStreamProcess == null)
                {
                    return;
                }

                this.audioStreamProcess.AudioCompanding = value;
            }
        }

        [XmlIgnore]
        public string AudioFilePath
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioFilePath.get: audioStreamProcess == null");
                    return string.Empty;
                }

                return this.audioStreamProcess.AudioFilePath;
            }
        }

        [XmlIgnore]
        public RtpPayloadType AudioFileType
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioFileType.get: audioStreamProcess == null");
                    return RtpPayloadType.unknown;
                }

                return this.audioStreamProcess.AudioFileType;
            }
        }

        [XmlIgnore]
        public AudioStreamPropertiesType AudioStreamProperties
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioStreamProperties.get: audioStreamProcess == null");
                    return null;
                }

                return this.audioStreamProcess.AudioStreamProperties;
            }
        }

        [XmlIgnore]
        public AudioStateType AudioStreamState
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioStreamState.get: audioStreamProcess == null");
                    return AudioStateType.Stopped;
                }

                // The Barix "playing_live_stream" state doesn't update quickly enough to maintain line by line monitoring. 
                // Just relying on the local state is the better choice.
                if (this.audioStreamProcess.AudioStreamState <= AudioStateType.Playing_Multicast && this.AudioController != null)
                {
                    // The range test above relies on the declaration order of AudioStateType: only
                    // local states at or before Playing_Multicast are checked against the
                    // controller. Only the custom firmware controller exposes a Status, so for any
                    // other firmware the local state is returned unchanged.
                    if (this.AudioController.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)
                    {
                        BarixControllerCustomTelvotecFirmware customFirmware = this.AudioController as BarixControllerCustomTelvotecFirmware;
                        // The firmware report and the controller's class can disagree, for example
                        // before barixController_PropertyChangedEvent has swapped the class, so
                        // the cast result is tested.
                        if (customFirmware != null)
                        {
                            if (customFirmware.Status == BarixCustomFirmwareStatus.playing_live_stream)
                            {
                                // hack to know when to believe the barix playing_live_stream status
                                DateTime now = DateTime.Now;
                                TimeSpan timeSpan = now.TimeOfDay;
                                long nowMs = (long)timeSpan.TotalMilliseconds;
                                // Both values are milliseconds since local midnight. For example,
                                // a state at 23:59:59.900 read at 00:00:00.100 gives about
                                // -86,399,800, which is below any positive interval, so the local
                                // state is returned.
                                long msSinceLastState = nowMs - this.lastStateTimeMs;
                                // Within one status interval of the last local or controller state
                                // change, the local stream state is returned; after that, a
                                // playing_live_stream report from the controller is taken as
                                // Playing_Multicast.
                                if (msSinceLastState < customFirmware.StatusTimerInterval)
                                {
                                    // state has gotten a little stale
                                    return this.audioStreamProcess.AudioStreamState;
                                }

                                return AudioStateType.Playing_Multicast;
                            }

                            // A playing_local_file report wins over the local state with no age
                            // check; PlayRemoteFile starts such files on the device itself, not
                            // through the local stream.
                            if (customFirmware.Status == BarixCustomFirmwareStatus.playing_local_file)
                            {
                                return AudioStateType.Playing_Remote_File;
                            }
                        }
                    }
                }

                return this.audioStreamProcess.AudioStreamState;
            }
        }

        [XmlIgnore]
        public AudioStreamThreadStateType ThreadState
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::ThreadState.get: audioStreamProcess == null");
                    return AudioStreamThreadStateType.S_STOP;
                }

                return this.audioStreamProcess.ThreadState;
            }
        }

        [XmlIgnore]
        public AudioStreamStatisticsType AudioStreamStatistics
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::AudioStreamStatistics.get: audioStreamProcess == null");
                    return null;
                }

                return this.audioStreamProcess.AudioStreamStatistics;
            }
        }

        [XmlIgnore]
        public bool Listen
        {
            get
            {
                // Listen, MP3, Record and RecordPath read and write the stream process directly
                // and fall back with no trace when it is null.
                if (this.audioStreamProcess == null)
                {
                    return false;
                }

                return this.audioStreamProcess.Listen;
            }
            set
            {
                if (this.audioStreamProcess == null)
                {
                    return;
                }

                this.audioStreamProcess.Listen = value;
            }
        }

        [XmlIgnore]
        public bool MP3
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    return false;
                }

                // MP3 decides in Pause whether standard firmware gets a pause or a stop command,
                // and in Send whether a protocol other than RTP is allowed.
                return this.audioStreamProcess.MP3;
            }
        }

        [XmlIgnore]
        public NetworkProtocolType OutputStreamNetworkProtocol
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    // Set by setNetworkProtocol from the base protocol;
                    // updateAudioStreamProcessEndpointDescription appends it to the endpoint text.
                    return NetworkProtocolType.unknown;
                }

                return this.audioStreamProcess.OutputStreamNetworkProtocol;
            }
        }

        public int PlaybackDelay
        {
            get
            {
                // PlaybackDelay is in milliseconds; PlayRemoteFile uses any positive value as the
                // delay timer's interval, and 0 plays at once.
                if (this.audioStreamProcess == null)
                {
                    return 0;
                }

                return this.audioStreamProcess.PlaybackDelay;
            }
            set
            {
                // Negative delays are ignored, so the stream process always keeps a value of zero
                // or more.
                if (this.audioStreamProcess == null || value < 0)
                {
                    return;
                }

                this.audioStreamProcess.PlaybackDelay = value;
            }
        }

        [XmlIgnore]
        public bool Record
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    return false;
                }

                return this.audioStreamProcess.Record;
            }
            set
            {
                if (this.audioStreamProcess == null)
                {
                    return;
                }

                this.audioStreamProcess.Record = value;
            }
        }

        [XmlIgnore]
        public string RecordPath
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    return string.Empty;
                }

                return this.audioStreamProcess.RecordPath;
            }
            set
            {
                // Setting the same path is ignored and does not mark the directory as initialized.
                if (this.audioStreamProcess == null || this.audioStreamProcess.RecordPath == value)
                {
                    return;
                }

                this.audioStreamProcess.RecordPath = value;
                // A path set here, or set once by initializeRecordPath, is never replaced by the
                // automatic default.
                this.recordDirectoryInitialized = true;
            }
        }

        [XmlIgnore]
        public bool Repeat
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Repeat.get: audioStreamProcess == null");
                    return false;
                }

                return this.audioStreamProcess.Repeat;
            }
            set
            {
                if (this.audioStreamProcess == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::Repeat.set: audioStreamProcess == null");
                    return;
                }

                // Repeat is also set by the longer PlayRemoteFile overload when setRepeat is true.
                this.audioStreamProcess.Repeat = value;
            }
        }

        [XmlIgnore]
        public string TextToSpeech
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    return string.Empty;
                }

                return this.audioStreamProcess.TextToSpeech;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is waiting to play.
        /// </summary>
        [XmlIgnore]
        public bool WaitingToPlay
        {
            get
            {
                if (this.audioStreamProcess == null)
                {
                    return false;
                }

                return this.audioStreamProcess.WaitingToPlay;
            }
        }

        /// <summary>
        /// Gets the file transfer status.
        /// </summary>
        public FileTransferStatusType FileTransferStatus
        {
            get
            {
                // A new default FileTransferStatusType is returned on every read; no transfer
                // state is kept in this class.
                return new FileTransferStatusType();
            }
        }

        /// <summary>
        /// Gets the remote audio files.
        /// </summary>
        /// <value>
        /// The remote audio files.
        /// </value>
        [XmlIgnore]
        public ReadOnlyCollection<AudioFileInfoType> RemoteAudioFiles
        {
            get
            {
                // AsReadOnly wraps the live list rather than copying it, so the view follows every
                // later Clear and Add made by LoadOptionSettings. A reload during an enumeration
                // makes that enumeration throw, which both file-name searches catch.
                return this.remoteAudioFiles.AsReadOnly();
            }
        }

        [XmlIgnore]
        public bool RemotePlaybackActive
        {
            get
            {
                return remotePlaybackActive;
            }
            set
            {
                // Set true by PlayRemoteFile when playback is deferred and by a playing_local_file
                // Status, and false by Stop and by any other Status from the custom firmware.
                if (remotePlaybackActive != value)
                {
                    this.remotePlaybackActive = value;
                    this.OnPropertyChanged("RemotePlaybackActive");
                }
            }
        }

        [XmlIgnore]
        public int Disconnects
        {
            get
            {
                // FailedConnects also returns the controller's Disconnects count. Both throw if
                // there is no controller.
                return this.AudioController.Disconnects;
            }
        }

        [XmlIgnore]
        public int FailedConnects
        {
            get
            {
                return this.AudioController.Disconnects;
            }
        }

        [XmlIgnore]
        public int ResponseTimeouts
        {
            get
            {
                // Like Disconnects and FailedConnects, this reads the controller with no null
                // test.
                return this.AudioController.ResponseTimeouts;
            }
        }

        // IControlDevice public properties
        public IVpnTranscieverStatistics ControlDataStats
        {
            // The cast requires the controller to be a BarixControlDevice.
            get { return ((BarixControlDevice)this.audioController).DataStats; }
        }

        // INetworkStreamDevice public properties
        public IVpnTranscieverStatistics StreamDataStats
        {
            // Statistics for the stream socket come from the base class, while ControlDataStats
            // comes from the controller.
            get { return this.DataStats; }
        }

        public AudioPlaybackStatistics AudioPlaybackStatistics
        {
            // Created in InitializeProperties and reset by each OpenConnection; started and
            // stopped by local stream state changes and by the custom firmware's Status reports.
            get;
            private set;
        }

        [XmlIgnore]
        public override string EndpointDescription
        {
            get
            {
                if (this.audioStreamProcess.EndpointDescription.Contains("0.0.0.0"))
                {
                    return base.EndpointDescription;
                }

                return this.audioStreamProcess.EndpointDescription;
            }
        }

        [XmlIgnore]
        public AudioFilePlaybackStatusType AudioFilePlaybackStatus
        {
            get
            {
                return this.audioFilePlaybackStatus;
            }
            set
            {
                // AudioFilePlaybackStatusType.Equals decides whether anything changed; an equal
                // status raises no notice.
                if (!this.audioFilePlaybackStatus.Equals(value))
                {
                    this.setAudioFilePlaybackStatus(value);
                    // This raises "PlaybackStatus", not the property's own name
                    // "AudioFilePlaybackStatus".
                    this.OnPropertyChanged("PlaybackStatus");
                }
            }
        }

        #endregion BarixStreamingDevice public properties


        #region BarixStreamingDevice public methods

        public BarixStreamingDevice()
        {
            // Only writes a trace; the state of a new instance is set up in the
            // InitializeProperties override.
            string context = "::BarixStreamingDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
        }

        /// <summary>
        /// Builds a device from a discovery reply. Each value goes through its public setter, so
        /// every change test and, when connected, every socket reopen applies, and
        /// DeviceDescription replaces the default description.
        /// </summary>
        public BarixStreamingDevice(BarixDiscoveryResponse discoveryResponse)
        {
            string context = "::BarixStreamingDevice(BarixDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // The stream port from discovery is used both as the RTP port and as the active remote
            // port.
            this.RemoteIpAddress = discoveryResponse.IpAddress;
            this.MacAddress = discoveryResponse.MacAddress;
            this.DeviceName = discoveryResponse.DeviceName;
            this.RtpStreamPort = discoveryResponse.StreamPort;
            this.RemotePort = discoveryResponse.StreamPort;
            // The control port lands on the controller, so it is kept only if a controller exists
            // when the constructor body runs.
            this.ControlPort = discoveryResponse.ControlPort;
            this.DeviceDescription = discoveryResponse.DeviceDescription;
            // The web page port is set to 0, replacing BARIX_DEFAULT_WEB_APP_PORT, rather than
            // taken from the reply.
            this.WebPagePort = 0;
        }

        /// <summary>
        /// Sets the stream endpoint and protocol, records the port under that protocol and connects
        /// through the base class; the control port and control protocol are not changed. If the
        /// device is already connected, each setter that changes a value reopens sockets on its own
        /// before base.Connect is called.
        /// </summary>
        public void Connect(string ipAddress, int streamPort, NetworkProtocolType streamNetworkProtocolType)
        {
            string context = "::Connect(String, int, NetworkConnectionType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            this.RemoteIpAddress = ipAddress;
            this.NetworkProtocol = streamNetworkProtocolType;
            // The switch reads the property after the assignment, so it sees the stored protocol;
            // unknown and any other value store the port as the RTP port. For example, TCP with
            // port 2020 sets TcpStreamPort to 2020 and then RemotePort to 2020.
            switch (this.NetworkProtocol)
            {
                case NetworkProtocolType.RTP:
                    this.RtpStreamPort = streamPort;
                    break;

                case NetworkProtocolType.TCP:
                    this.TcpStreamPort = streamPort;
                    break;

                case NetworkProtocolType.UDP:
                    this.UdpStreamPort = streamPort;
                    break;

                case NetworkProtocolType.unknown:
                    this.RtpStreamPort = streamPort;
                    break;

                default:
                    this.RtpStreamPort = streamPort;
                    break;
            }

            // RemotePort is the port the stream socket is opened on; the per-protocol field above
            // only records it.
            this.RemotePort = streamPort;

            // The stream and control settings are all applied before connecting, because
            // OpenConnection reads ControlPort and ControlNetworkProtocol from this device.
            base.Connect();
        }

        /// <summary>
        /// Same as the three-argument Connect, but also assigns the control port and control
        /// protocol to the controller before connecting.
        /// </summary>
        public void Connect(string ipAddress, int streamPort, NetworkProtocolType streamNetworkProtocolType, int controlPort, NetworkProtocolType controlNetworkProtocolType)
        {
            string context = "::Connect(String ipAddress, int streamPort, NetworkConnectionType networkConnectionType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            this.RemoteIpAddress = ipAddress;
            this.NetworkProtocol = streamNetworkProtocolType;
            switch (this.NetworkProtocol)
            {
                case NetworkProtocolType.RTP:
                    this.RtpStreamPort = streamPort;
                    break;

                case NetworkProtocolType.TCP:
                    this.TcpStreamPort = streamPort;
                    break;

                case NetworkProtocolType.UDP:
                    this.UdpStreamPort = streamPort;
                    break;

                case NetworkProtocolType.unknown:
                    this.RtpStreamPort = streamPort;
                    break;

                default:
                    this.RtpStreamPort = streamPort;
                    break;
            }

            this.RemotePort = streamPort;
            // Both control settings are stored on the controller and are dropped when none exists.
            // If this device is connected, a changed control protocol stops playback and reopens
            // the control link at once.
            this.ControlPort = controlPort;
            this.ControlNetworkProtocol = controlNetworkProtocolType;

            base.Connect();
        }

        /// <summary>
        /// Needs a controller: unlike most members, it calls Close on it with no null test.
        /// </summary>
        public override void Reconnect()
        {
            string context = "::Reconnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Only the controller is closed here; the stream side is reconnected through the base
            // class.
            this.AudioController.Close(className + context);
            // barixController.Connect() will get called 
            // from the ResetTimerEvent callback.
            base.Reconnect();
        }

        public override void Dispose()
        {
            string context = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // The controller is disposed before the base, and the stream process after it.
            // CloseConnection checks Disposed, so later closes do nothing.
            if (this.Disposed)
            {
                return;
            }

            this.disposeControllerPort();

            base.Dispose();

            // From here on the forwarding properties return their fallback values instead of
            // reaching the stream process.
            this.audioStreamProcess.Dispose();
            this.audioStreamProcess = null;

            if (this.remotePlaybackDelayTimer != null)
            {
                // The delay timer is stopped before disposal, and its Elapsed handler tests the
                // field for null before stopping it.
                this.remotePlaybackDelayTimer.Stop();
                this.remotePlaybackDelayTimer.Dispose();
                this.remotePlaybackDelayTimer = null;
            }
        }

        /// <summary>
        /// Static wrapper that validates a path with the stream process's own rule without needing
        /// a device instance; whatever that check throws reaches the caller.
        /// </summary>
        public static void AssertAudioFilePath(string path)
        {
            string context = "::AssertAudioFilePath";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            AudioStreamProcess.AssertAudioFilePath(path);
        }

        /// <summary>
        /// Unlike the Play methods, this has no connection check.
        /// </summary>
        public void FlushBuffer()
        {
            string context = "::FlushBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            this.audioStreamProcess.FlushBuffer();
        }

        public void Play()
        {
            string context = "::Play()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Every Play variant starts with this guard, so on a disconnected device it throws
            // InvalidOperationException before the stream process is touched.
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.Play();
        }

        public void Play(string audioFilePath)
        {
            string context = "::Play(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.Play(audioFilePath);
        }

        public void Play(string audioFilePath, int volumePercentage, bool repeat)
        {
            string context = "::PlayAudioPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.Mute = false;
            // The requested percentage is scaled by the volume limit and rounded half up. For
            // example, 80% with a limit of 70 gives 56.0 + 0.5, which truncates to 56.
            double volume = ((double)volumePercentage * (double)this.VolumePercentageLimit) / (double)BarixStreamingDevice.VOLUME_PERCENTAGE_MAXIMUM;
            this.VolumePercentage = (int)(volume + 0.5);
            // The volume has already been applied to the device, so the stream process is passed 0
            // for its own volume argument.
            this.audioStreamProcess.Play(audioFilePath, 0, repeat);
        }

        public void Play(AudioPresetType preset)
        {
            string context = "::PlayAudioPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            // The connection check runs first, so a null preset on a disconnected device raises
            // InvalidOperationException rather than ArgumentNullException.
            if (preset == null)
            {
                throw new ArgumentNullException(className + context);
            }

            // Without SetVolume the current volume and mute state are left as they are.
            if (preset.SetVolume)
            {
                this.Mute = false;
                // This uses the same scaling as Play(path, volume, repeat): preset volume × limit
                // / 100, rounded half up. For example, 50 × 90 / 100 = 45.
                double volume = (double)preset.Volume * (double)this.VolumePercentageLimit / (double)BarixStreamingDevice.VOLUME_PERCENTAGE_MAXIMUM;
                this.VolumePercentage = (int)(volume + 0.5);
            }

            this.audioStreamProcess.Play(preset);
        }

        public void PlayAlertTone()
        {
            string context = "::PlayAlertTone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayAlertTone();
        }

        public void PlayEmbeddedResource()
        {
            string context = "::PlayEmbeddedResource";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayEmbeddedResource();
        }

        public void PlayLastRecorded()
        {
            string context = "::PlayLastRecorded";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayLastRecorded();
        }

        public void PlayMicrophone()
        {
            string context = "::PlayMicrophone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayMicrophone();
        }

        public void PlayTextToSpeech(string textToSpeech)
        {
            string context = "::PlayTextToSpeech";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayTextToSpeech(textToSpeech);
        }

        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType = RtpPayloadType.unknown, string name = "audioStream")
        {
            string context = "::PlayAudioStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayAudioStream(audioData, rtpPayloadType, name);
        }

        public void PlayNetworkStream(string url)
        {
            string context = "::PlayNetworkStream";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayNetworkStream(url);
        }

        public void PlayNetworkDownload(string url, RtpPayloadType rtpPayloadType = RtpPayloadType.unknown)
        {
            string context = "::PlayNetworkDownload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayNetworkDownload(url, rtpPayloadType);
        }

        public void PlayIpawsAudio(byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound = false)
        {
            string context = "::PlayIpawsAudio";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlayIpawsAudio(voiceMessage, voiceMessageMimeType, repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound);
        }

        public void PlaySineWave(float frequency, int duration)
        {
            string context = "::PlaySineWave";
            // Traced at Information level, while the other Play methods trace at Verbose.
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            this.audioStreamProcess.PlaySineWave(frequency, duration);
        }

        public void Pause()
        {
            string context = "::Pause";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            // Standard firmware other than version 08.20 needs an explicit command from the
            // controller. MP3 streams are paused on the device, while live (non-MP3) streams have
            // to be stopped.
            if (this.AudioController != null && this.AudioController.ExstreamerFirmware == ExstreamerFirmwareType.Standard_Firmware && this.DeviceVersion != ORIGINAL_BARIX_STANDARD_FIRMWARE)
            {
                // have to issue stop command for live streaming case
                if (this.audioStreamProcess.MP3)
                {
                    ((IBarixControllerStandardFirmware)this.AudioController).Pause();
                }
                else
                {
                    ((IBarixControllerStandardFirmware)this.AudioController).Stop();
                }
            }

            // The local stream is paused after any device command, and the null property name then
            // tells listeners that any property may have changed.
            this.audioStreamProcess.Pause();

            this.OnPropertyChanged(null);
        }

        public void Resume()
        {
            string context = "::Resume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.NotConnected)
            {
                throw new InvalidOperationException("Not connected");
            }

            // Resume sends nothing to the controller for any firmware, unlike Pause and Stop.
            this.audioStreamProcess.Resume();
        }

        public void Stop()
        {
            string context = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.audioStreamProcess != null)
            {
                this.audioStreamProcess.Stop();
            }

            if (this.remotePlaybackDelayTimer != null)
            {
                this.remotePlaybackDelayTimer.Stop();
            }

            // The local stream and delay timer are stopped first, so a stop still takes effect
            // locally even when the control link is gone.
            if (this.AudioController == null || this.AudioController.NotConnected)
            {
                // Exstreamer may have been disconnected.
                return;
            }

            // This follows the same firmware split as Pause: the standard firmware check excludes
            // version 08.20, and the custom firmware stops at once with "now".
            if (this.AudioController.ExstreamerFirmware == ExstreamerFirmwareType.Standard_Firmware &&
                this.DeviceVersion != ORIGINAL_BARIX_STANDARD_FIRMWARE)
            {
                ((IBarixControllerStandardFirmware)this.AudioController).Stop();
            }
            else if (this.AudioController.ExstreamerFirmware == ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)
            {
                ((BarixControllerCustomTelvotecFirmware)this.AudioController).StopPlayback("now");
            }

            // For firmware types other than the two above no device command is sent.
            // RemotePlaybackActive is cleared only on this connected path; the early return above
            // leaves it unchanged.
            this.RemotePlaybackActive = false;
        }

        /// <summary>
        /// Plays a file held on the device. The checks run in order and each throws: controller
        /// connected, custom firmware reported, controller of the custom class, USB device present,
        /// then a name found in the remote file list.
        /// </summary>
        public void PlayRemoteFile(string fileName)
        {
            string context = "::PlayRemoteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null || audioController.NotConnected)
            {
                throw new InvalidOperationException(className + context + ": audioController.NotConnected");
            }

            if (this.AudioController.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)
            {
                throw new NotSupportedException(className + context + ": Firmware does not support remote playback");
            }

            // The firmware report is tested before the class because the class swap happens only
            // after startup detection.
            BarixControllerCustomTelvotecFirmware telvotecFirmware = this.AudioController as BarixControllerCustomTelvotecFirmware;
            if (telvotecFirmware == null)
            {
                throw new InvalidOperationException(className + context + ": audioController == null");
            }

            if (!telvotecFirmware.UsbDeviceConnected)
            {
                throw new InvalidOperationException(className + context + ": Usb device not connected");
            }

            string remoteFileName = string.Empty;
            try
            {
                // File names are matched case-insensitively, but the stored name with its original
                // case is what gets sent to the device.
                string search = fileName.ToLower();
                // The list is searched linearly with culture-sensitive ToLower. A null fileName
                // throws inside the try, is logged, and ends as FileNotFoundException like any
                // unmatched name.
                foreach (AudioFileInfoType audioFile in this.RemoteAudioFiles)
                {
                    string n = audioFile.Name.ToLower();
                    if (search == n)
                    {
                        remoteFileName = audioFile.Name;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": " + e.Message);
            }

            if (string.IsNullOrEmpty(remoteFileName))
            {
                throw new FileNotFoundException(className + context + ": remote file name not found: " + fileName);
            }

            // lastFile is recorded before branching, so a later call replaces it even while a
            // delayed play is pending.
            this.lastFile = remoteFileName;
            // With a positive PlaybackDelay, playback is deferred to the timer handler, which
            // searches for lastFile again before starting it. RemotePlaybackActive is set at once,
            // even before the device has started.
            if (this.PlaybackDelay > 0)
            {
                // Stopping first restarts the countdown: a second call during the delay resets the
                // wait to the full PlaybackDelay, and through lastFile only the newest file plays.
                // For example, PlaybackDelay 2000 arms a 2000 ms one-shot.
                this.remotePlaybackDelayTimer.Stop();
                this.remotePlaybackDelayTimer.Interval = this.PlaybackDelay;
                this.remotePlaybackDelayTimer.Start();
                this.RemotePlaybackActive = true;
            }
            else
            {
                try
                {
                    // The immediate path does not set RemotePlaybackActive; it becomes true when
                    // the controller reports playing_local_file in its Status.
                    telvotecFirmware.StartPlayback(remoteFileName);
                }
                catch (Exception e)
                {
                    // Rethrowing with "throw e" resets the stack trace to this line.
                    throw e;
                }
            }
        }

        /// <summary>
        /// Sets the device volume directly to volumePercentage, without the VolumePercentageLimit
        /// scaling the Play overloads apply, then plays.
        /// </summary>
        public void PlayRemoteFile(string fileName, int volumePercentage)
        {
            string context = "::PlayRemoteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            this.VolumePercentage = volumePercentage;
            this.PlayRemoteFile(fileName);
        }

        /// <summary>
        /// Applies volume and repeat only when their flags are set. A call with just a file name
        /// binds to the one-argument overload, because C# prefers a candidate that needs no default
        /// arguments, and a name with an int binds to the two-argument overload.
        /// </summary>
        public void PlayRemoteFile(
            string fileName,
            bool setVolume = false,
            int volumePercentage = 0,
            bool setRepeat = false,
            bool repeat = false)
        {
            string context = "::PlayRemoteFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (setVolume)
            {
                // Unscaled, as in the two-argument overload.
                this.VolumePercentage = volumePercentage;
            }

            if (setRepeat)
            {
                this.Repeat = repeat;
            }

            this.PlayRemoteFile(fileName);
        }

        public void AddRemoteAudioFile(string localFilePath, string description = "")
        {
            string context = "::AddRemoteAudioFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            throw new NotImplementedException(className + context);
        }

        public void RemoveRemoteAudioFile(string remoteFileName)
        {
            string context = "::RemoveRemoteAudioFile";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            throw new NotImplementedException(className + context);
        }

        public void SetAudioFileDescription(string remoteFileName, string description)
        {
            string context = "::SetAudioFileDescription";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            throw new NotImplementedException(className + context);
        }

        /// <summary>
        /// Sends the specified data.
        /// </summary>
        /// <param name="dataToSend">The data to send.</param>
        /// <param name="dataLength">Number of bytes to send.</param>
        /// <returns>number of data bytes written</returns>
        public override int Send(byte[] dataToSend, int dataLength)
        {
            string context = "::Send";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Called for each packet from audioStreamProcess_SendAudioPacket. The returned count
            // comes straight from the base Send.
            int bytesWritten = 0;

            // Exstreamer only implements RTP VoIP streams.
            if (this.audioStreamProcess.MP3 == false && this.NetworkProtocol != NetworkProtocolType.RTP)
            {
                throw new NotSupportedException("Network protocol must be RTP when streaming WAV audio");
            }

            bytesWritten = base.Send(dataToSend, dataLength);

            return bytesWritten;
        }

        public override string ToString()
        {
            string context = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);

            // datagramEndpoint starts empty, so the branch below is taken and the device name is
            // appended in parentheses. A result looks like description,ip,12302,4040,mac,(name),
            // with N/A in place of a stream port of 0.
            string datagramEndpoint = string.Empty;

            if (string.IsNullOrEmpty(datagramEndpoint))
            {
                datagramEndpoint = ",(" + this.DeviceName + ")";
            }
            // Despite its name, controlPort holds the stream RemotePort and is shown as "N/A" when
            // it is 0. The real control port is written just before it.
            string controlPort = this.RemotePort.ToString();
            if (controlPort == "0")
            {
                controlPort = "N/A";
            }

            return this.DeviceDescription + "," +
                this.RemoteIpAddress + "," +
                this.ControlPort.ToString() + "," +
                controlPort + "," +
                this.MacAddress +
                datagramEndpoint;
        }

        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray()
        {
            string context = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Seven fields in a fixed order, read back in that order by the obsolete
            // InitializeProperties overload.
            string[] propertiesList = new string[7];
            propertiesList[0] = DeviceName;
            propertiesList[1] = RemoteIpAddress;
            propertiesList[2] = ControlPort.ToString();
            propertiesList[3] = RemotePort.ToString();
            propertiesList[4] = MacAddress;
            propertiesList[5] = DeviceDescription;
            propertiesList[6] = WebPagePort.ToString();
            return propertiesList;
        }

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(System.Collections.Specialized.StringCollection propertiesList, int startIndex)
        {
            string context = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // A list holding fewer than startIndex + 7 entries throws ArgumentOutOfRangeException
            // partway, after the earlier fields were already assigned.
            int currentIndex = startIndex;

            // The fields are read in the same order ToStringArray writes them, seven in all. The
            // return value is the number consumed, so the caller can continue from startIndex + 7.
            DeviceName = propertiesList[currentIndex++];
            // Assignments go through the public setters, so on a connected device a changed
            // address or port reopens sockets as each line runs.
            RemoteIpAddress = propertiesList[currentIndex++];

            int controlPort;
            bool didParse = int.TryParse(propertiesList[currentIndex++], out controlPort);
            if (didParse)
            {
                // The parsed control port is kept only if a controller exists, as with ControlPort
                // elsewhere.
                ControlPort = controlPort;
            }

            // If the text does not parse, the current port is kept rather than being set to 0.
            didParse = int.TryParse(propertiesList[currentIndex++], out controlPort);
            if (didParse)
            {
                RemotePort = controlPort;
            }

            MacAddress = propertiesList[currentIndex++];
            DeviceDescription = propertiesList[currentIndex++];

            didParse = int.TryParse(propertiesList[currentIndex++], out controlPort);
            if (didParse)
            {
                WebPagePort = controlPort;
            }

            return currentIndex - startIndex;
        }

        public override void WriteXml(XmlWriter writer)
        {
            string context = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // The base writes its own elements first. The stream process element is named after
            // its runtime type, and the controller element is named BarixControlDevice whatever
            // its subclass, which ParseXml maps back to a plain BarixControlDevice.
            base.WriteXml(writer);
            if (this.audioStreamProcess != null)
            {
                writer.WriteStartElement(this.audioStreamProcess.GetType().Name);
                this.audioStreamProcess.WriteXml(writer);
                writer.WriteEndElement();
            }

            if (this.AudioController != null)
            {
                writer.WriteStartElement(typeof(BarixControlDevice).Name);
                this.AudioController.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Passes raw text to the controller; returns false without a controller, otherwise the
        /// controller's own result.
        /// </summary>
        public bool SendCustomCommand(string text)
        {
            string context = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": barixController == null");
                return false;
            }

            return this.AudioController.SendCustomCommand(text);
        }

        public override void LoadOptionSettings()
        {
            string context = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // One try covers all steps, so a failure partway keeps the settings applied so far and
            // skips the rest, including the remote file list and the stream process settings.
            try
            {
                if (this.AudioController != null)
                {
                    // The controller loads its own settings first, before the device name and
                    // description defaults are checked.
                    this.AudioController.LoadOptionSettings();
                }

                if (string.IsNullOrEmpty(this.DeviceName))
                {
                    // The aliased AudioStreamerLibrary DataManager supplies the device defaults,
                    // while the reconnect settings and the music directory come from
                    // CommonLibrary.DataManager.
                    this.DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                if (string.IsNullOrEmpty(this.DeviceDescription) || this.DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                {
                    this.DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }

                // The stream port and the timeout and buffer settings are always taken from saved
                // settings, replacing any values set before. The device name and description are
                // replaced only when empty or still the default.
                this.RemotePort = DataManager.Instance.SettingDefaultStreamPort;
                // The RemotePort assignment just above goes through its setter, so on a connected
                // device a changed saved port stops playback, reopens the stream socket and plays
                // again.
                this.ResponseTimeoutTimerInterval = (double)DataManager.Instance.SettingDefaultResponseTimeout;
                this.SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                this.SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                this.StatusTimerInterval = (double)DataManager.Instance.SettingDefaultStatusTimerInterval;
                this.WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;
                // Reconnect settings go through this class's properties, which keep a local copy
                // and push it to the current controller.
                this.ReconnectLostConnection = CommonLibrary.DataManager.Instance.SettingReconnectLostConnection;
                this.ReconnectLostConnectionDelay = CommonLibrary.DataManager.Instance.SettingReconnectLostConnectionDelay;
                // The list is cleared before the saved paths are read, so if reading them fails
                // the list stays empty.
                this.remoteAudioFiles.Clear();
                StringCollection remoteAudioFilePaths = DataManager.Instance.SettingAudioFileListRemote;
                for (int i = 0; i < remoteAudioFilePaths.Count; ++i)
                {
                    try
                    {
                        string remoteAudioFileName = Path.GetFileName(remoteAudioFilePaths[i]);
                        // Each remote file is given its list index as its id; a path that
                        // Path.GetFileName rejects is logged and skipped, so ids can have gaps.
                        this.remoteAudioFiles.Add(new AudioFileInfoType(i.ToString(), remoteAudioFileName, remoteAudioFilePaths[i]));
                    }
                    catch (Exception e)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + context + ": " + e.Message);
                    }
                }

                // One notice covers the whole rebuilt list.
                this.OnPropertyChanged("RemoteAudioFiles");
                // Stream process settings load last and have their own try, so their failure is
                // logged separately.
                this.LoadAudioStreamProcessOptionSettings();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + context + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <summary>
        /// Can be called on its own; an error is logged and not rethrown. With no stream process,
        /// as after Dispose, the call fails inside the try and is only logged.
        /// </summary>
        public void LoadAudioStreamProcessOptionSettings()
        {
            string context = "::LoadAudioStreamProcessOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            try
            {
                this.audioStreamProcess.LoadOptionSettings();
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + context + ": Error loading option settings: " + e.ToString());
            }
        }

        public void QueryVolume()
        {
            string context = "::QueryVolume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // QueryVolume and ClearTransmitBuffer forward to the controller and only trace a
            // warning when there is none.
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": barixController == null");
                return;
            }

            this.AudioController.QueryVolume();
        }

        public void ClearTransmitBuffer()
        {
            string context = "::ClearTransmitBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": barixController == null");
                return;
            }

            this.AudioController.ClearTransmitBuffer();
        }

        public void DeviceReset()
        {
            string context = "::DeviceReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + "barixController == null");
                return;
            }

            // The stream is stopped before the reset so no packets are sent to a device that is
            // rebooting.
            this.audioStreamProcess.Stop();

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + context + ": reseting Barix!");

            this.AudioController.DeviceReset();

            // A reset, a stream-source update or a configuration change can leave the device
            // resetting. The connection is closed then, and the reconnect comes from the
            // controller's ResetTimerEvent.
            if (this.AudioController.DeviceResetInProgress)
            {
                this.CloseConnection(className + context);
            }
        }

        /// <summary>
        /// Sends the three stream source URLs to the controller unchanged, then closes this device
        /// if the controller has entered a reset.
        /// </summary>
        public void UpdateStreamSourceList(string url1, string url2, string url3)
        {
            string context = "::UpdateStreamSourceList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + "barixController == null");
                return;
            }

            this.AudioController.UpdateStreamSourceList(url1, url2, url3);

            if (this.AudioController.DeviceResetInProgress)
            {
                this.CloseConnection(className + context);
            }
        }

        /// <summary>
        /// Sends the network settings to the controller and closes this device if they put it into
        /// a reset; this device's own RemoteIpAddress is not changed here.
        /// </summary>
        public void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            string context = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + "barixController == null");
                return;
            }

            this.AudioController.UpdateConfiguration(
                remoteIpAddress,
                subnetMask,
                deviceName,
                ipGatewayAddress,
                dhcpConfiguration);

            if (this.AudioController.DeviceResetInProgress)
            {
                this.CloseConnection(className + context);
            }
        }

        /// <summary>
        /// Adds the web server port and the three stream source URLs to the same controller update.
        /// </summary>
        public void UpdateConfiguration(
            string remoteIpAddress,
            string subnetMask,
            string deviceName,
            string ipGatewayAddress,
            AddressConfigurationType dhcpConfiguration,
            int webServerPort,
            string url1,
            string url2,
            string url3)
        {
            string context = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + "barixController == null");
                return;
            }

            this.AudioController.UpdateConfiguration(
                remoteIpAddress,
                subnetMask,
                deviceName,
                ipGatewayAddress,
                dhcpConfiguration,
                webServerPort,
                url1,
                url2,
                url3);

            if (this.AudioController.DeviceResetInProgress)
            {
                this.CloseConnection(className + context);
            }
        }

        public void SetDefaultVolume()
        {
            string context = "::SetDefaultVolume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": AudioController == null");
                return;
            }

            AudioController.SetDefaultVolume();
        }

        /// <summary>
        /// Any other type, including null, compares unequal; since the class is sealed, the as cast
        /// succeeds only for another BarixStreamingDevice.
        /// </summary>
        public override bool Equals(object obj)
        {
            string context = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (obj == null)
            {
                return false;
            }

            BarixStreamingDevice other = obj as BarixStreamingDevice;
            if (other == null)
            {
                return false;
            }

            return this.equals(this, other);
        }

        public override int GetHashCode()
        {
            string context = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // The hash is the base hash plus 1. Equals also compares the protocol, socket timeout
            // and send buffer size, which are not in the hash; this is allowed, because devices
            // that are equal still share the base hash.
            return base.GetHashCode() + 1;
        }

        /// <summary>
        /// Resets only the controller's counters, with no null test; AudioPlaybackStatistics is
        /// reset by OpenConnection instead.
        /// </summary>
        public void ResetConnectionStatistics()
        {
            string context = "::ResetConnectionStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            this.AudioController.ResetConnectionStatistics();
        }

        #endregion BarixStreamingDevice public methods


        #region BarixStreamingDevice internal methods

        /// <summary>
        /// Sets up a new instance in a fixed order: playback state and the delay timer, the stream
        /// process with its handlers, the controller handler delegates, a plain controller, the
        /// base class, then stream and control defaults, and finally the saved settings.
        /// </summary>
        protected override void InitializeProperties()
        {
            string context = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            this.audioFilePlaybackStatus = new AudioFilePlaybackStatusType();
            this.AudioPlaybackStatistics = new AudioPlaybackStatistics();
            this.lastFile = string.Empty;
            this.remotePlaybackActive = false;
            this.remoteAudioFiles = new List<AudioFileInfoType>();

            // System.Timers.Timer repeats by default, so the Elapsed handler stops it to make each
            // start a single shot.
            this.remotePlaybackDelayTimer = new System.Timers.Timer();
            this.remotePlaybackDelayTimer.Elapsed += new ElapsedEventHandler(this.remotePlaybackDelayTimer_Elapsed);
            this.remotePlaybackDelayTimer.Enabled = false;

            this.reconnectLostConnection = false;
            this.reconnectLostConnectionDelay = 0;

            this.recordDirectoryInitialized = false;

            this.audioStreamProcess = new AudioStreamProcess();
            // The stream process is created and subscribed before any property below that forwards
            // to it is assigned.
            this.audioStreamProcess.PropertyChanged += new PropertyChangedEventHandler(this.audioStreamProcess_PropertyChanged);
            this.audioStreamProcess.SendAudioPacket += new SendAudioPacketHandler(this.audioStreamProcess_SendAudioPacket);
            this.audioStreamProcess.AudioStreamProcessError += new AudioStreamProcessErrorHandler(this.audioStreamProcess_AudioStreamProcessError);
            this.audioStreamProcess.SendPlayCommand += new System.EventHandler(this.audioStreamProcess_SendPlayCommand);
            // The controller handler delegates must exist before the first AudioController
            // assignment, since subscribeAudioControllerEvents adds whatever these fields hold.
            this.eventHandlerBarixControllerCommunicationTimeout = new System.EventHandler<DeviceCommunicationTimeoutEventArgs>(this.barixController_DeviceCommunicationTimeout);
            this.eventHandlerBarixControllerPropertyChanged = new PropertyChangedEventHandler(this.barixController_PropertyChangedEvent);
            this.eventHandlerBarixControllerResetTimerEvent = new ElapsedEventHandler(this.barixController_ResetTimerEvent);
            this.eventHandlerBarixControllerMessageReceived = new System.EventHandler<DeviceMessageEventArgs>(this.barixController_MessageReceived);
            this.eventHandlerBarixControllerMessageSent = new System.EventHandler<DeviceMessageEventArgs>(this.barixController_MessageSent);

            // start up in stand alone mode until we detect the firmware type.
            this.AudioController = new BarixControlDevice();

            // The base runs after the controller exists; values assigned below replace any the
            // base sets for the same properties.
            base.InitializeProperties();

            this.DeviceDescription = BarixStreamingDevice.DEFAULT_DEVICE_DESCRIPTION;

            // set initial streaming protocol type
            this.NetworkProtocol = NetworkProtocolType.RTP;
            // With RTP assigned just above, the last branch applies: TCP control on
            // DEFAULT_TCP_CONTROL_PORT and RemotePort 4040.
            if (this.NetworkProtocol == NetworkProtocolType.TCP)
            {
                this.ControlPort = DEFAULT_TCP_CONTROL_PORT;
                this.ControlNetworkProtocol = NetworkProtocolType.TCP;
                this.RemotePort = BARIX_DEFAULT_TCP_STREAMING_PORT;
            }
            else if (this.NetworkProtocol == NetworkProtocolType.UDP)
            {
                this.ControlPort = 12301;
                this.ControlNetworkProtocol = NetworkProtocolType.UDP;
                this.RemotePort = BARIX_DEFAULT_UDP_STREAMING_PORT;
            }
            else
            {
                this.ControlPort = DEFAULT_TCP_CONTROL_PORT;
                this.ControlNetworkProtocol = NetworkProtocolType.TCP;
                this.RemotePort = BARIX_DEFAULT_RTP_STREAMING_PORT;
            }

            // The three per-protocol ports are then set to their defaults, whichever protocol is
            // chosen.
            this.RtpStreamPort = BARIX_DEFAULT_RTP_STREAMING_PORT;
            this.TcpStreamPort = BARIX_DEFAULT_TCP_STREAMING_PORT;
            this.UdpStreamPort = BARIX_DEFAULT_UDP_STREAMING_PORT;
            this.WebPagePort = BARIX_DEFAULT_WEB_APP_PORT;
            // Seeding lastStateTimeMs keeps the first AudioStreamState reads from computing
            // against 0.
            this.lastStateTimeMs = (long)DateTime.Now.TimeOfDay.TotalMilliseconds;
            this.startupComplete = false;
            this.audioControllerStartupComplete = false;

            // Location and companding go through their setters, so each raises a notice only if it
            // differs from the current value.
            this.Latitude = 0.0;
            this.Longitude = 0.0;
            this.Heading = 0.0;
            this.Elevation = 0.0;

            this.AudioCompanding = CompandingType.none;

            // Matches the XmlRoot name of the class.
            this.ReadXmlEndElementName = BarixStreamingDevice.className;

            // This runs last because LoadOptionSettings writes through the controller and the
            // stream process, which are created above.
            this.LoadOptionSettings();
        }

        /// <summary>
        /// Opens the control link, then the stream socket, then starts the stream thread; on any
        /// failure it closes everything and rethrows.
        /// </summary>
        protected override void OpenConnection()
        {
            string context = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            try
            {
                // Any earlier control session is closed first, and the controller is pointed at
                // the current address, control port and protocol before it is opened.
                this.closeControllerPort();

                this.AudioController.RemoteIpAddress = this.RemoteIpAddress;
                this.AudioController.RemotePort = this.ControlPort;
                this.AudioController.NetworkProtocol = this.ControlNetworkProtocol;

                this.openControllerPort();

                // The stream socket opens only after the controller is connected, so a control
                // failure throws before the stream socket is touched.
                base.OpenConnection();
                this.audioStreamProcess.StartThread();

                // Playback statistics restart with each successful open.
                this.AudioPlaybackStatistics.Reset();
            }
            catch (TimeoutException te)
            {
                // Don't change the state after closing
                ConnectionStateType currentState = this.AudioController.ConnectionState;
                // CloseConnection ends by setting Not_Connected unless the state is
                // Cannot_Connect; restoring the controller's state afterwards keeps states such as
                // Cannot_Connect visible, though the setter still refuses Connected while the
                // controller is not connected.
                this.CloseConnection(DeviceDescription + ": " + te.Message);
                this.ConnectionState = currentState;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": " + te.Message);
                // Only the message is carried into the new exception; the original stack trace and
                // inner exception are not kept.
                throw new TimeoutException(te.Message);
            }
            catch (Exception e)
            {
                // Don't change the state after closing
                ConnectionStateType currentState = this.AudioController.ConnectionState;
                this.CloseConnection(DeviceDescription + ": " + e.Message);
                this.ConnectionState = currentState;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": " + e.Message);
                // Failures from openControllerPort, which has already closed the device and
                // rethrown, pass through this catch too, so CloseConnection runs a second time.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Closes the stream process, then the control link through closeControllerPort, which also
        /// stops playback, then the base socket.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            string context = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // This test has to come first, because Dispose sets audioStreamProcess to null.
            if (this.Disposed)
            {
                return;
            }

            this.audioStreamProcess.Close();

            this.closeControllerPort();
  
            base.CloseConnection(reason);

            // Cannot_Connect is kept so a failed connect is not hidden by a plain Not_Connected.
            if (this.ConnectionState != ConnectionStateType.Cannot_Connect)
            {
                this.ConnectionState = ConnectionStateType.Not_Connected;
            }
        }

        /// <summary>
        /// Handles property changes from the stream socket. After the base handling, an address
        /// change refreshes the endpoint text shown by the stream process.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string context = "::barixController_PropertyChangedEvent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            base.HandleInterfacePortPropertyChanged(sender, e);

            if (e.PropertyName == "RemoteIpAddress")
            {
                this.updateAudioStreamProcessEndpointDescription();
            }
        }

        /// <summary>
        /// Reads one child element: the stream process's own element, or one of the controller
        /// element names, each of which replaces the controller with the matching class before
        /// reading into it. Other names go to the base.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string context = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            switch (reader.Name)
            {
                case "AudioStreamProcess":
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + context + ": " + reader.Name);
                    if (this.audioStreamProcess != null)
                    {
                        this.audioStreamProcess.ReadXml(reader);
                    }

                    break;

                case "BarixControllerCustomTelvotecFirmware":
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + context + ": " + reader.Name);
                    // updateAudioController disposes the current controller and, if it was
                    // connected, connects the new one before ReadXml fills it.
                    this.updateAudioController(new BarixControllerCustomTelvotecFirmware());
                    this.AudioController.ReadXml(reader);
                    break;

                case "BarixControllerSipClient":
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + context + ": " + reader.Name);
                    this.updateAudioController(new BarixControllerSipClient());
                    this.AudioController.ReadXml(reader);
                    break;

                case "BarixStandardFirmwareController":
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + context + ": " + reader.Name);
                    // Saved data under the standard firmware name is loaded into the custom
                    // firmware controller class.
                    this.updateAudioController(new BarixControllerCustomTelvotecFirmware());
                    this.AudioController.ReadXml(reader);
                    break;

                case "BarixControllerStreamingClient":
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + context + ": " + reader.Name);
                    this.updateAudioController(new BarixControllerStreamingClient());
                    this.AudioController.ReadXml(reader);
                    break;

                case "BarixControlDevice":
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + context + ": " + reader.Name);
                    this.updateAudioController(new BarixControlDevice());
                    this.AudioController.ReadXml(reader);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string context = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            base.ToHashtable(hashtable);

            if (this.audioStreamProcess != null)
            {
                // The key is the stream process's runtime type name, which FromHashtable expects
                // to be AudioStreamProcess. Hashtable.Add throws on a duplicate key.
                hashtable.Add(this.audioStreamProcess.GetType().Name, this.audioStreamProcess.ToHashtable());
            }

            if (this.AudioController != null)
            {
                // The controller is always saved under the BarixControlDevice key, whatever its
                // subclass. On reload it therefore comes back as a plain BarixControlDevice until
                // startup detects the firmware again.
                hashtable.Add(typeof(BarixControlDevice).Name, this.AudioController.ToHashtable());
            }
        }

        /// <summary>
        /// Mirror of ParseXml for one hashtable entry: the key picks the target, and the value has
        /// to be a Hashtable, or the cast throws InvalidCastException.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string context = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            string name = (string)entry.Key;
            switch (name)
            {
                case "AudioStreamProcess":
                    if (this.audioStreamProcess != null)
                    {
                        this.audioStreamProcess.FromHashtable((Hashtable)entry.Value);
                    }

                    break;

                case "BarixControllerCustomTelvotecFirmware":
                    this.updateAudioController(new BarixControllerCustomTelvotecFirmware());
                    this.AudioController.FromHashtable((Hashtable)entry.Value);
                    break;

                case "BarixControllerSipClient":
                    this.updateAudioController(new BarixControllerSipClient());
                    this.AudioController.FromHashtable((Hashtable)entry.Value);
                    break;

                // As in ParseXml, the standard firmware key is loaded into the custom firmware
                // class.
                case "BarixStandardFirmwareController":
                    this.updateAudioController(new BarixControllerCustomTelvotecFirmware());
                    this.AudioController.FromHashtable((Hashtable)entry.Value);
                    break;

                case "BarixControllerStreamingClient":
                    this.updateAudioController(new BarixControllerStreamingClient());
                    this.AudioController.FromHashtable((Hashtable)entry.Value);
                    break;

                case "BarixControlDevice":
                    this.updateAudioController(new BarixControlDevice());
                    this.AudioController.FromHashtable((Hashtable)entry.Value);
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        #endregion BarixStreamingDevice internal methods


        #region BarixStreamingDevice private methods

        /// <summary>
        /// Moves the event subscriptions from the old controller to the new one; it neither closes,
        /// disposes nor connects either controller.
        /// </summary>
        private void setAudioController(IAudioControllerDevice value)
        {
            string context = "::setAudioController";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            this.unsubscribeAudioControllerEvents(this.audioController);
            this.audioController = value;
            this.subscribeAudioControllerEvents(this.audioController);
        }

        private void setRemoteIpAddress(string value)
        {
            string context = "::setRemoteIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Changing the endpoint restarts an active stream: playback is stopped, the sockets
            // are reopened on the new value, and Play() is called again. Play() throws if the
            // reconnect failed.
            bool playAfterSet = false;
            // AudioStreamState may consult the custom controller's Status, so a device playing a
            // remote file also counts as active here.
            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                playAfterSet = true;
                this.Stop();
            }

            // NotConnected is this device's own state; the controller's state is not tested
            // separately.
            if (!this.NotConnected)
            {
                this.closeControllerPort();

                // The stream socket is reopened here with base.OpenConnection, which skips this
                // class's override and so neither restarts the stream thread nor resets the
                // statistics.
                base.CloseConnection("Closing to set remote Barix IP address.");
                base.RemoteIpAddress = value;
                if (this.AudioController != null)
                {
                    this.AudioController.RemoteIpAddress = value;
                }

                base.OpenConnection();

                // openControllerPort connects the controller to the new address; if that fails it
                // closes the whole device and throws, and the replay below is skipped.
                this.openControllerPort();
            }
            else
            {
                base.RemoteIpAddress = value;
                if (this.AudioController != null)
                {
                    this.AudioController.RemoteIpAddress = value;
                }
            }

            // The endpoint text is refreshed on both paths.
            this.updateAudioStreamProcessEndpointDescription();

            if (playAfterSet)
            {
                this.Play();
            }
        }

        /// <summary>
        /// Same stop, reopen and replay pattern as setRemoteIpAddress, but only the stream socket
        /// is reopened; the control link keeps its connection.
        /// </summary>
        private void setRemotePort(int value)
        {
            string context = "::setRemotePort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            bool playAfterSet = false;
            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                playAfterSet = true;
                this.Stop();
            }

            if (!this.NotConnected)
            {
                base.CloseConnection("Closing to set remote Barix stream device port.");

                base.RemotePort = value;
                base.OpenConnection();
            }
            else
            {
                base.RemotePort = value;
            }

            this.updateAudioStreamProcessEndpointDescription();

            if (playAfterSet)
            {
                this.Play();
            }
        }

        /// <summary>
        /// Stops any playback and reopens the stream socket around storing the RTP port field, then
        /// replays. RemotePort and the endpoint text are not changed.
        /// </summary>
        private void setRtpStreamPort(int value)
        {
            string context = "::setRtpStreamPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            bool playAfterSet = false;
            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                playAfterSet = true;
                this.Stop();
            }

            if (!this.NotConnected)
            {
                base.CloseConnection("Closing to set remote Barix RTP stream port.");

                this.rtpStreamPort = value;
                base.OpenConnection();
            }
            else
            {
                this.rtpStreamPort = value;
            }

            if (playAfterSet)
            {
                this.Play();
            }
        }

        /// <summary>
        /// Same as setRtpStreamPort, for the UDP field.
        /// </summary>
        private void setUdpStreamPort(int value)
        {
            string context = "::setUdpStreamPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            bool playAfterSet = false;
            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                playAfterSet = true;
                this.Stop();
            }

            if (!this.NotConnected)
            {
                base.CloseConnection("Closing to set remote Barix UDP stream port.");

                this.udpStreamPort = value;
                base.OpenConnection();
            }
            else
            {
                this.udpStreamPort = value;
            }

            if (playAfterSet)
            {
                this.Play();
            }
        }

        /// <summary>
        /// Same as setRtpStreamPort, for the TCP field.
        /// </summary>
        private void setTcpStreamPort(int value)
        {
            string context = "::setTcpStreamPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            bool playAfterSet = false;
            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                playAfterSet = true;
                this.Stop();
            }

            if (!this.NotConnected)
            {
                base.CloseConnection("Closing to set remote Barix TCP stream port.");

                this.tcpStreamPort = value;
                base.OpenConnection();
            }
            else
            {
                this.tcpStreamPort = value;
            }

            if (playAfterSet)
            {
                this.Play();
            }
        }

        private void setNetworkProtocol(NetworkProtocolType value)
        {
            string context = "::setNetworkProtocol";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            bool playAfterSet = false;
            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                playAfterSet = true;
                this.Stop();
            }

            if (!this.NotConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + context + ": " + value.ToString());
                // Close the socket before changing the protocol and new endpoint.
                base.CloseConnection("Closing to set remote Barix stream network protocol.");

                base.NetworkProtocol = value;
                // A port change follows the protocol only when the current port is another
                // protocol's default (2020, 3030, 4040); a custom port is kept.
                if ((this.RemotePort == BARIX_DEFAULT_UDP_STREAMING_PORT || 
                    this.RemotePort == BARIX_DEFAULT_RTP_STREAMING_PORT) && 
                    this.NetworkProtocol == NetworkProtocolType.TCP)
                {
                    // For example, RTP on 4040 switched to TCP moves to 2020, while a custom port
                    // such as 5000 stays. The port is written to the base directly, so
                    // setRemotePort does not reopen the socket a second time.
                    base.RemotePort = BARIX_DEFAULT_TCP_STREAMING_PORT;
                }
                else if ((this.RemotePort == BARIX_DEFAULT_TCP_STREAMING_PORT || 
                    this.RemotePort == BARIX_DEFAULT_RTP_STREAMING_PORT) && 
                    this.NetworkProtocol == NetworkProtocolType.UDP)
                {
                    base.RemotePort = BARIX_DEFAULT_UDP_STREAMING_PORT;
                }
                else if ((this.RemotePort == BARIX_DEFAULT_TCP_STREAMING_PORT ||
                    this.RemotePort == BARIX_DEFAULT_UDP_STREAMING_PORT) && 
                    this.NetworkProtocol == NetworkProtocolType.RTP)
                {
                    base.RemotePort = BARIX_DEFAULT_RTP_STREAMING_PORT;
                }

                // The outcome of the reopen is read back through NotConnected and only logged.
                base.OpenConnection();
                if (!this.NotConnected)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + context + ": reconnect successful!");
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": reconnect unsuccessful!");
                }

                this.OnPropertyChanged(null);
            }
            else
            {
                // When not connected only the protocol is stored; the default-port swap above is
                // skipped, so RemotePort keeps its value.
                base.NetworkProtocol = value;
            }

            // The stream process is given the protocol actually stored in the base, whichever
            // branch above ran.
            this.audioStreamProcess.OutputStreamNetworkProtocol = base.NetworkProtocol;
            this.updateAudioStreamProcessEndpointDescription();
            if (playAfterSet)
            {
                this.Play();
            }
        }

        /// <summary>
        /// Changes the control port on the controller. Unlike setControlNetworkProtocol it tests
        /// the controller's own connection and closes it directly instead of through
        /// closeControllerPort, so playback is not stopped, startup state is not cleared and
        /// nothing is replayed.
        /// </summary>
        private void setControlPort(int value)
        {
            string context = "::setControlPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController == null)
            {
                return;
            }

            if (!this.AudioController.NotConnected)
            {
                this.AudioController.Close("changing control port");

                this.AudioController.RemotePort = value;

                this.openControllerPort();
            }
            else
            {
                this.AudioController.RemotePort = value;
            }
        }

        /// <summary>
        /// Changes the control protocol. It is gated on this device's connection, not the
        /// controller's; it stops playback, closes the control link through closeControllerPort,
        /// moves a default control port to the new protocol's default, reopens and replays. The
        /// public setter calls it only when a controller exists.
        /// </summary>
        private void setControlNetworkProtocol(NetworkProtocolType value)
        {
            string context = "::setControlNetworkProtocol";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            bool playAfterSet = false;
            if (this.AudioStreamState != AudioStateType.Stopped)
            {
                playAfterSet = true;
                this.Stop();
            }

            if (!this.NotConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + context + ": " + value.ToString());

                this.closeControllerPort();

                this.AudioController.NetworkProtocol = value;
                // The control port changes only between the two default ports, 12301 for UDP and
                // 12302 for TCP; any other port is kept.
                if (this.AudioController.RemotePort == 12301 &&
                    this.AudioController.NetworkProtocol == NetworkProtocolType.TCP)
                {
                    // For example, UDP on 12301 switched to TCP moves to DEFAULT_TCP_CONTROL_PORT;
                    // a custom control port stays as it is.
                    this.AudioController.RemotePort = BarixStreamingDevice.DEFAULT_TCP_CONTROL_PORT;
                }
                else if (this.AudioController.RemotePort == BarixStreamingDevice.DEFAULT_TCP_CONTROL_PORT &&
                    this.AudioController.NetworkProtocol == NetworkProtocolType.UDP)
                {
                    this.AudioController.RemotePort = 12301;
                }

                this.openControllerPort();

                if (!this.AudioController.NotConnected)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + context + ": reconnect successful!");
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": reconnect unsuccessful!");
                }

                this.OnPropertyChanged(null);
            }
            else
            {
                this.AudioController.NetworkProtocol = value;
            }

            if (playAfterSet)
            {
                this.Play();
            }
        }

        private void setAudioFilePlaybackStatus(AudioFilePlaybackStatusType value)
        {
            string context = "::setAudioFilePlaybackStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (!this.audioFilePlaybackStatus.Equals(value))
            {
                // A copy is stored so that later changes to the caller's object do not change the
                // saved status.
                this.audioFilePlaybackStatus = new AudioFilePlaybackStatusType(value);
                
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, "AudioFilePlaybackStatusType: " + this.audioFilePlaybackStatus.ToString());
            }
        }

        /// <summary>
        /// Connects the current controller, through the ICommunicationsDevice interface, with the
        /// address, port and protocol it already holds. A failure closes the whole device and
        /// rethrows with the message only.
        /// </summary>
        private void openControllerPort()
        {
            string context = "::openControllerPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            try
            {
                ((ICommunicationsDevice)this.AudioController).Connect();

                // Reached only after Connect returns, so the default record path is set on the
                // first successful open and not on a failed one.
                if (this.recordDirectoryInitialized == false)
                {
                    this.initializeRecordPath();
                }
            }
            catch (TimeoutException te)
            {
                // Don't change state after closing
                ConnectionStateType currentState = this.AudioController.ConnectionState;
                // CloseConnection runs closeControllerPort again, so playback is stopped and
                // startup state cleared before the exception leaves.
                this.CloseConnection(DeviceDescription + ": " + te.Message);
                this.ConnectionState = currentState;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": " + te.Message);
                throw new TimeoutException(te.Message);
            }
            catch (Exception e)
            {
                // Don't change state after closing
                ConnectionStateType currentState = this.AudioController.ConnectionState;
                this.CloseConnection(DeviceDescription + ": " + e.Message);
                this.ConnectionState = currentState;
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": " + e.Message);
                throw new Exception(e.Message);
            }
        }

        private void closeControllerPort()
        {
            string context = "::closeControllerPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Closing the control port also stops any playback, including on the device itself
            // while the controller is still connected.
            this.Stop();

            // ExternalClose forces a close even when the controller already reports not connected.
            if (this.AudioController != null && (!this.AudioController.NotConnected || this.ExternalClose))
            {
                this.AudioController.Close(className + context);
            }

            // Startup state is cleared on every close, so the next session repeats firmware
            // detection in barixController_PropertyChangedEvent.
            this.StartupComplete = false;
            this.audioControllerStartupComplete = false;
        }

        /// <summary>
        /// Disposes the controller but keeps the field and its event subscriptions.
        /// </summary>
        private void disposeControllerPort()
        {
            string context = "::disposeControllerPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.AudioController != null)
            {
                this.AudioController.Dispose();
            }
        }

        /// <summary>
        /// Builds the record path from the music directory, a fixed subfolder and the device's
        /// address; with an empty address the path ends in the separator. On an error
        /// recordDirectoryInitialized stays false, so the next controller open tries again.
        /// </summary>
        private void initializeRecordPath()
        {
            string context = "::initializeRecordPath";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            try
            {
                // The record path is set once, on the first successful controller open, and the
                // RecordPath setter marks it initialized. Later address changes do not move it.
                this.RecordPath = getDefaultMusicDirectory() + "\\TELVOTEC\\" + this.RemoteIpAddress;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": " + e.ToString());
            }
        }

        /// <summary>
        /// Returns the saved music directory, filling and saving it on first use, so devices read
        /// the same saved base directory afterwards.
        /// </summary>
        private string getDefaultMusicDirectory()
        {
            string context = "::getDefaultMusicDirectory";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (string.IsNullOrEmpty(CommonLibrary.DataManager.Instance.SettingDefaultMusicDirectory))
            {
                // The default music directory is worked out once and then saved in the settings.
                CommonLibrary.DataManager.Instance.SettingDefaultMusicDirectory = CommonUtilities.GetDefaultMusicDirectory();
                CommonLibrary.DataManager.Instance.Save();
            }

            return CommonLibrary.DataManager.Instance.SettingDefaultMusicDirectory;
        }

        /// <summary>
        /// Writes the stream process's endpoint text as the RemoteEndPoint text, a comma and the
        /// output protocol name; EndpointDescription falls back to the base while that text
        /// contains 0.0.0.0.
        /// </summary>
        private void updateAudioStreamProcessEndpointDescription()
        {
            string context = "::updateAudioStreamProcessEndpointDescription";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.audioStreamProcess == null)
            {
                return;
            }

            this.audioStreamProcess.EndpointDescription = this.RemoteEndPoint.ToString() + "," + this.audioStreamProcess.OutputStreamNetworkProtocol.ToString();
        }

        /// <summary>
        /// Null is ignored. Adding the same delegates twice would deliver events twice, so
        /// setAudioController removes them from the old controller before calling this.
        /// </summary>
        private void subscribeAudioControllerEvents(IAudioControllerDevice value)
        {
            string context = "::subscribeAudioControllerEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (value != null)
            {
                value.DeviceCommunicationTimeout += this.eventHandlerBarixControllerCommunicationTimeout;
                value.PropertyChanged += this.eventHandlerBarixControllerPropertyChanged;
                value.ResetTimerEvent += this.eventHandlerBarixControllerResetTimerEvent;
                value.MessageReceived += this.eventHandlerBarixControllerMessageReceived;
                value.MessageSent += this.eventHandlerBarixControllerMessageSent;
            }
        }

        /// <summary>
        /// Removes the same delegate instances that subscribeAudioControllerEvents added; null is
        /// ignored.
        /// </summary>
        private void unsubscribeAudioControllerEvents(IAudioControllerDevice value)
        {
            string context = "::unsubscribeAudioControllerEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (value != null)
            {
                value.DeviceCommunicationTimeout -= this.eventHandlerBarixControllerCommunicationTimeout;
                value.PropertyChanged -= this.eventHandlerBarixControllerPropertyChanged;
                value.ResetTimerEvent -= this.eventHandlerBarixControllerResetTimerEvent;
                value.MessageReceived -= this.eventHandlerBarixControllerMessageReceived;
                value.MessageSent -= this.eventHandlerBarixControllerMessageSent;
            }
        }

        private bool equals(BarixStreamingDevice a, BarixStreamingDevice b)
        {
            string context = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // a and b are compared with reference equality here, so two nulls are equal and a
            // single null is not. Equals never passes null.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }
            else if (!base.Equals((INetworkDevice)a, (INetworkDevice)b))
            {
                return false;
            }
            else if (a.NetworkProtocol != b.NetworkProtocol)
            {
                return false;
            }
            else if (a.SocketTimeOut != b.SocketTimeOut)
            {
                return false;
            }
            else if (a.SendBufferSize != b.SendBufferSize)
            {
                return false;
            }

            return true;
        }


        #region INetworkDevice private methods

        /// <summary>
        /// Forwards MessageSent with the controller as sender.
        /// </summary>
        private void barixController_MessageSent(object sender, DeviceMessageEventArgs args)
        {
            string context = "::barixController_MessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Always propagate the MessageSent event
            if (this.MessageSent != null)
            {
                this.MessageSent(sender, args);
            }
        }

        /// <summary>
        /// Forwards MessageReceived with the controller as sender.
        /// </summary>
        private void barixController_MessageReceived(object sender, DeviceMessageEventArgs args)
        {
            string context = "::barixController_MessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Always propagate the MessageReceived event
            if (this.MessageReceived != null)
            {
                this.MessageReceived(sender, args);
            }
        }

        private void barixController_DeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
        {
            string context = "::barixController_DeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);

            // Any controller timeout closes the whole device before subscribers are told.
            this.CloseConnection(e.CommunicationTimeoutType.ToString());

            // Always propagate the CommunicationTimeout event
            if (this.DeviceCommunicationTimeout != null)
            {
                // The event is raised again with this device as the source, so subscribers see the
                // streaming device and not the inner controller.
                DeviceCommunicationTimeoutEventArgs args =
                    new DeviceCommunicationTimeoutEventArgs(e.CommunicationTimeoutType, this, e.Exception);
                this.DeviceCommunicationTimeout(this, args);
            }
        }

        private void barixController_ResetTimerEvent(object sender, ElapsedEventArgs e)
        {
            string context = "::barixController_ResetTimerEvent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);

            // forward the event if anyone is using it by subscription
            if (this.ResetTimerEvent != null)
            {
                this.ResetTimerEvent(sender, e);
            }
            else
            {
                // otherwise we take care of the reconnect
                try
                {
                    // base.Connect is used rather than Reconnect. Errors are only logged, since
                    // this runs from a timer event with no caller to catch them.
                    base.Connect();
                }
                catch (Exception exception)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + context + ": Exception: " + exception.ToString());
                }
            }
        }

        private void barixController_PropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            string context = "::barixController_PropertyChangedEvent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            // Until the first StartupComplete from the controller, this handler only swaps in the
            // controller subclass that matches the detected firmware; afterwards it relays
            // controller property changes as this device's own.
            if (this.audioControllerStartupComplete == false)
            {
                // Create controller instance based on firmware type
                if (e.PropertyName == "StartupComplete" && this.AudioController.StartupComplete == true)
                {
                    // The swap goes through updateAudioController, which disposes the current
                    // controller and reopens the port on the new one if the old one was connected.
                    // This handler can therefore run again on the new instance before
                    // audioControllerStartupComplete is set below.
                    switch (this.AudioController.ExstreamerFirmware)
                    {
                        // For each firmware type the controller is replaced only if it is not
                        // already of the matching class, and the replacement is built from the
                        // current controller.
                        case ExstreamerFirmwareType.TELVOTEC_Custom_Firmware:
                            if (!(this.AudioController is BarixControllerCustomTelvotecFirmware))
                            {
                                this.updateAudioController(new BarixControllerCustomTelvotecFirmware(this.AudioController));
                            }

                            break;

                        // Both streaming-client firmware types use BarixControllerStreamingClient.
                        case ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware:
                            if (!(this.AudioController is BarixControllerStreamingClient))
                            {
                                this.updateAudioController(new BarixControllerStreamingClient(this.AudioController));
                            }

                            break;

                        // Detected standard firmware gets BarixControllerStandardFirmware here,
                        // whereas ParseXml and FromHashtable load saved standard-firmware data
                        // into the custom firmware class.
                        case ExstreamerFirmwareType.Standard_Firmware:
                            if (!(this.AudioController is BarixControllerStandardFirmware))
                            {
                                this.updateAudioController(new BarixControllerStandardFirmware(this.AudioController));
                            }

                            break;

                        case ExstreamerFirmwareType.Streaming_Client_Firmware:
                            if (!(this.AudioController is BarixControllerStreamingClient))
                            {
                                this.updateAudioController(new BarixControllerStreamingClient(this.AudioController));
                            }

                            break;

                        case ExstreamerFirmwareType.SIP_Client_Firmware:
                            if (!(this.AudioController is BarixControllerSipClient))
                            {
                                this.updateAudioController(new BarixControllerSipClient(this.AudioController));
                            }

                            break;

                        default:
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": unknown Barix firmware type: " + this.AudioController.ExstreamerFirmware.ToString());
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + context + ": retrying audio controller connection");

                            // Something went wrong. Retry the connection with fast start off.
                            AudioController.FastStart = false;
                            this.CloseConnection("unknown Barix firmware type");
                            return;
                    }

                    // Apply control settings
                    AudioController.ReconnectLostConnection = ReconnectLostConnection;
                    AudioController.ReconnectLostConnectionDelay = ReconnectLostConnectionDelay;

                    this.audioControllerStartupComplete = true;

                    // The controller's connection changes are relayed only from here on: a
                    // Connected that the setter held back while the controller was swapped is
                    // taken now, while the stream port is open.
                    if (this.InterfacePortConnected)
                    {
                        this.ConnectionState = this.AudioController.ConnectionState;
                    }
                }
                else
                {
                    // Before detection, a Cannot_Connect controller closes this device unless
                    // automatic reconnect is on. Cannot_Connect is set first, and CloseConnection
                    // leaves that state in place.
                    if (this.AudioController.ConnectionState == ConnectionStateType.Cannot_Connect && 
                        this.ReconnectLostConnection == false)
                    {
                        string reason = ": AudioController.ConnectionState == ConnectionStateType.Cannot_Connect && AudioController.StartupComplete == false";
                        this.ConnectionState = ConnectionStateType.Cannot_Connect;
                        this.CloseConnection(className + context + reason);
                    }
                }

                // Always maintain startup state with audio controller
                if (e.PropertyName == "StartupComplete")
                {
                    this.StartupComplete = this.AudioController.StartupComplete;
                }
            }
            else
            {
                // Check for controller close
                if (this.AudioController.NotConnected && 
                    base.ConnectionState != ConnectionStateType.Cannot_Connect && 
                    base.ConnectionState != ConnectionStateType.Not_Connected && 
                    this.AudioController.StartupComplete == true && 
                    this.ReconnectLostConnection == false)
                {
                    // If controller seems lost, then close this connection as well
                    string reason = ": barixController.Connected == false && this.Connected == true";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + reason);
                    this.CloseConnection(className + context + reason);
                }
                else if (this.AudioController.NotConnected == false && AudioController.ExstreamerFirmware == ExstreamerFirmwareType.Standard_Firmware)
                {
                    // An a_law setting is kept; any other value is forced to μ_law while the
                    // controller is connected on standard firmware.
                    if (this.AudioCompanding != CompandingType.a_law)
                    {
                        // Standard firmware does not indicate companding in the status message.
                        this.AudioCompanding = CompandingType.μ_law;
                    }
                }

                if (e == null || string.IsNullOrEmpty(e.PropertyName))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context);
                    return;
                }

                // Most names are relayed as this device's own, with a few renamed: RemotePort
                // becomes ControlPort, NetworkProtocol becomes ControlNetworkProtocol and
                // DataStats becomes ControlDataStats. ConnectionState and StartupComplete are
                // applied rather than relayed, and unknown names are traced.
                switch (e.PropertyName)
                {
                    case "RemotePort":
                        this.OnPropertyChanged("ControlPort");
                        break;
                    case "NetworkProtocol":
                        this.OnPropertyChanged("ControlNetworkProtocol");
                        break;
                    case "ConnectionState":
                        // Goes through this class's setter, which refuses Connected while the
                        // controller is not connected.
                        this.ConnectionState = this.AudioController.ConnectionState;
                        break;
                    case "ConfigureData":
                        this.OnPropertyChanged("ConfigureData");
                        break;
                    case "DhcpConfiguration":
                        this.OnPropertyChanged("DhcpConfiguration");
                        break;
                    case "DeviceResetInProgress":
                        this.OnPropertyChanged("DeviceResetInProgress");
                        break;
                    case "StreamSources":
                        this.OnPropertyChanged("StreamSources");
                        break;
                    case "ExstreamerFirmware":
                        this.OnPropertyChanged("ExstreamerFirmware");
                        break;
                    case "Discovery":
                        this.OnPropertyChanged("Discovery");
                        break;
                    case "DeviceVersion":
                        this.OnPropertyChanged("DeviceVersion");
                        break;
                    case "DeviceName":
                        this.OnPropertyChanged("DeviceName");
                        break;
                    case "MacAddress":
                        this.OnPropertyChanged("MacAddress");
                        break;
                    case "WebPagePort":
                        this.OnPropertyChanged("WebPagePort");
                        break;
                    case "ResponseTimeoutRetries":
                        this.OnPropertyChanged("ResponseTimeoutRetries");
                        break;
                    case "ResponseTimeoutTimerInterval":
                        this.OnPropertyChanged("ResponseTimeoutTimerInterval");
                        break;
                    case "StatusTimerInterval":
                        this.OnPropertyChanged("StatusTimerInterval");
                        break;
                    case "Volume":
                        // Ignore. Implementing volume control by IVolumeDevice. Use VolumePercentage instead.
                        break;
                    case "VolumePercentage":
                        this.OnPropertyChanged("VolumePercentage");
                        break;
                    case "VolumePercentageLimit":
                        this.OnPropertyChanged("VolumePercentageLimit");
                        break;
                    case "Mute":
                        this.OnPropertyChanged("Mute");
                        break;
                    case "StartupComplete":
                        this.StartupComplete = this.AudioController.StartupComplete;
                        break;
                    case "FastStart":
                        this.OnPropertyChanged("FastStart");
                        break;
                    case "ReconnectLostConnection":
                        this.OnPropertyChanged("ReconnectLostConnection");
                        break;
                    case "ReconnectLostConnectionDelay":
                        this.OnPropertyChanged("ReconnectLostConnectionDelay");
                        break;
                    case "PowerState":
                        this.OnPropertyChanged("PowerState");
                        break;
                    case "PIO11":
                        this.OnPropertyChanged("PIO11");
                        break;
                    case "PIO17":
                        this.OnPropertyChanged("PIO17");
                        break;
                    case "PIO29":
                        this.OnPropertyChanged("PIO29");
                        break;
                    case "PIO30":
                        this.OnPropertyChanged("PIO30");
                        break;
                    case "IpGatewayAddress":
                        this.OnPropertyChanged("IpGatewayAddress");
                        break;
                    case "SubnetMask":
                        this.OnPropertyChanged("SubnetMask");
                        break;
                    case "DeviceInfo":
                        this.OnPropertyChanged("DeviceInfo");
                        break;
                    case "InternalIpAddress":
                        this.OnPropertyChanged("InternalIpAddress");
                        break;
                    case "Extensions":
                        this.OnPropertyChanged("Extensions");
                        break;
                    case "Status":
                        // The timestamp is taken from the time of day, so it jumps back at
                        // midnight. AudioStreamState compares against it to decide whether to
                        // trust the controller's playing_live_stream status.
                        this.lastStateTimeMs = (long)DateTime.Now.TimeOfDay.TotalMilliseconds;

                        this.OnPropertyChanged("Status");
                        // Statistics use DateTime ticks, while lastStateTimeMs above uses
                        // milliseconds of the day.
                        long now = DateTime.Now.Ticks;
                        // This cast assumes only the custom firmware controller raises "Status". A
                        // "Status" change from any other controller type would throw
                        // InvalidCastException here.
                        BarixCustomFirmwareStatus status = ((BarixControllerCustomTelvotecFirmware)this.AudioController).Status;
                        switch (status)
                        {
                            case BarixCustomFirmwareStatus.playing_local_file:
                                // A local-file report marks remote playback active and starts
                                // statistics with a generic label if they are not already running.
                                this.RemotePlaybackActive = true;
                                if (!this.AudioPlaybackStatistics.IsRunning)
                                {
                                    this.AudioPlaybackStatistics.Start(now, "unknown remote audio");
                                    this.OnPropertyChanged("AudioPlaybackStatistics");
                                }

                                break;

                            case BarixCustomFirmwareStatus.playing_live_stream:
                                this.RemotePlaybackActive = false;
                                if (!this.AudioPlaybackStatistics.IsRunning)
                                {
                                    this.AudioPlaybackStatistics.Start(now, "unknown audio stream");
                                    this.OnPropertyChanged("AudioPlaybackStatistics");
                                }

                                break;

                            default:
                                // Any other status clears remote playback and stops statistics
                                // that are running.
                                this.RemotePlaybackActive = false;
                                if (this.AudioPlaybackStatistics.IsRunning)
                                {
                                    this.AudioPlaybackStatistics.Stop(now);
                                    this.OnPropertyChanged("AudioPlaybackStatistics");
                                }

                                break;
                        }

                        break;
                    case "AdditionalStatus":
                        this.OnPropertyChanged("AdditionalStatus");
                        break;
                    case "UsbDeviceConnected":
                        this.OnPropertyChanged("UsbDeviceConnected");
                        break;
                    case "DataStats":
                        this.OnPropertyChanged("ControlDataStats");
                        break;
                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "AudioController property not supported: " + e.PropertyName);
                        break;
                }
            }
        }

        private void updateAudioController(IAudioControllerDevice value)
        {
            string context = "::updateAudioController";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            bool reconnect = false;
            if (this.AudioController != null)
            {
                // The old controller's connection state is captured before it is disposed, so the
                // replacement is opened only if the old one was connected.
                reconnect = !this.AudioController.NotConnected;
            }

            this.unsubscribeAudioControllerEvents(this.AudioController);
            // The current controller is disposed with no null test, so a controller must already
            // exist; InitializeProperties creates one before any of this class's callers can reach
            // here.
            this.AudioController.Dispose();
            // The field is cleared first so the property setter sees a change and subscribes the
            // new controller, without unsubscribing the old one a second time.
            this.audioController = null;
            this.AudioController = value;
            if (reconnect)
            {
                // The new controller is connected with whatever address, port and protocol it
                // holds; unlike OpenConnection, nothing is copied from this device first.
                this.openControllerPort();
            }
        }

        #endregion INetworkDevice private methods

        /// <summary>
        /// Relays every named stream process change as this device's own, and keeps playback
        /// statistics, the state timestamp and the file playback status in step.
        /// </summary>
        private void audioStreamProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string context = "::audioStreamProcess_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (e == null || string.IsNullOrEmpty(e.PropertyName))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context);
                return;
            }

            this.OnPropertyChanged(e.PropertyName);
            if (e.PropertyName == "AudioStreamState")
            {
                // The timestamp restarts the age check in AudioStreamState, so for one status
                // interval after a local change the local state is reported.
                this.lastStateTimeMs = (long)DateTime.Now.TimeOfDay.TotalMilliseconds;

                long now = DateTime.Now.Ticks;
                if (this.audioStreamProcess.AudioStreamState == AudioStateType.Stopped)
                {
                    this.AudioPlaybackStatistics.Stop(now);
                    // On Stopped, statistics stop and the file status becomes empty with progress
                    // and duration 0.
                    this.AudioFilePlaybackStatus = new AudioFilePlaybackStatusType(
                        new AudioFileInfoType(string.Empty, string.Empty, string.Empty), 
                        0, 
                        0);
                }
                else if (this.audioStreamProcess.AudioStreamState != AudioStateType.Paused)
                {
                    // Any non-stopped, non-paused state starts statistics, so a resume after a
                    // pause goes through Start again. The guard against a double start is left to
                    // AudioPlaybackStatistics.
                    this.AudioPlaybackStatistics.Start(now, this.AudioStreamProperties.ToString());
                }

                this.OnPropertyChanged("AudioPlaybackStatistics");
            }
            else if (e.PropertyName == "AudioStreamProperties")
            {
                string fileName = string.Empty;
                // The file name is shown only when AudioFilePath names an existing file; other
                // sources give an empty name.
                if (File.Exists(this.AudioFilePath))
                {
                    fileName = Path.GetFileName(this.AudioFilePath);
                }

                // Progress is divided by ten times the duration, plus 0.5 for rounding. For
                // example, progress 30000 and duration 60 give 30000 / 600 + 0.5 = 50.5, which
                // becomes 50. A duration of 0 gives infinity or NaN, and the int cast of that is
                // undefined.
                double progressPercent = this.AudioStreamProperties.Progress / (10d * this.AudioStreamProperties.Duration) + 0.5;
                this.AudioFilePlaybackStatus = new AudioFilePlaybackStatusType(
                    new AudioFileInfoType(string.Empty, fileName, string.Empty), 
                    (int)progressPercent, 
                    (int)this.AudioStreamProperties.Duration);
            }
        }

        /// <summary>
        /// Sends each packet produced by the stream process through this device's Send.
        /// </summary>
        private void audioStreamProcess_SendAudioPacket(byte[] dataToSend, int dataLength)
        {
            string context = "::audioStreamProcess_SendAudioPacket";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            int bytesSent = 0;
            try
            {
                // Only SocketException is handled here; a NotSupportedException from Send's
                // protocol rule, or any other error, passes back to the stream process.
                bytesSent = this.Send(dataToSend, dataLength);
            }
            catch (SocketException)
            {
                // The stream thread is stopped before the modal dialog, so no more packets are
                // sent while it is open.
                this.audioStreamProcess.StopThread();

                string message = "SocketException occurred during socket write.";
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + context + ": " + message);

                // If the Barix connection has been lost or forcibly closed.
                string caption = "SocketException";
                message += " Press Ok to reset the Barix or Cancel to quit.";
                var buttons = MessageBoxButtons.OKCancel;
                var icon = MessageBoxIcon.Error;
                // This handler may run on the stream thread; MessageBox.Show blocks that thread
                // until the user answers.
                var result = MessageBox.Show(message, caption, buttons, icon);
                if (result == DialogResult.Cancel)
                {
                    this.audioStreamProcess.StopThread();
                }
                else
                {
                    // Reset the barix hard
                    this.Reconnect();
                }

                // After either answer, a null property name tells listeners that any property may
                // have changed; the OK path has already called Reconnect.
                this.OnPropertyChanged(null);

                return;
            }

            // A send that writes no bytes stops playback without closing the connection.
            if (bytesSent <= 0)
            {
                string message = ": No bytes sent during socket write";
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + context + message);
                this.audioStreamProcess.Stop();
            }
        }

        /// <summary>
        /// Handles only NAudio.MmException; any other exception reaching this handler is ignored.
        /// </summary>
        private void audioStreamProcess_AudioStreamProcessError(Exception e)
        {
            string context = "::audioStreamProcess_AudioStreamProcessError";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (e is NAudio.MmException)
            {
                string tracePostMessage = "unknown";
                // The message names the acquired microphone's compression type, or unknown when no
                // microphone is acquired.
                if (MicrophoneDeviceManager.Instance.MicrophoneAcquired != null)
                {
                    tracePostMessage = MicrophoneDeviceManager.Instance.MicrophoneAcquired.CompressionType.ToString();
                }

                string dialogCaption = "Compression type not supported";
                string dialogMessage = "The following compression type is not supported: " + tracePostMessage + System.Environment.NewLine;
                dialogMessage += "Press Ok to use " + CompressionTypesSupportedType.PCM.ToString() + " or cancel to abort.";
                var buttons = MessageBoxButtons.OKCancel;
                var icon = MessageBoxIcon.Error;

                DialogResult result = MessageBox.Show(dialogMessage, dialogCaption, buttons, icon);

                if (result == DialogResult.Cancel)
                {
                    // Only Cancel stops playback. With OK, nothing else happens here, so the
                    // switch to PCM has to be handled elsewhere.
                    this.audioStreamProcess.Stop();
                }
            }
        }

        /// <summary>
        /// Handles the SendPlayCommand event of the audioStreamProcess control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void audioStreamProcess_SendPlayCommand(object sender, EventArgs e)
        {
            string context = "::audioStreamProcess_SendPlayCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
        }

        /// <summary>
        /// Handles the Elapsed event of the remote playback delay timer.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        private void remotePlaybackDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string context = "::remotePlaybackDelayTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + context);
            if (this.remotePlaybackDelayTimer != null)
            {
                // The timer is a one-shot: it is stopped here and restarted only by
                // PlayRemoteFile.
                this.remotePlaybackDelayTimer.Stop();
            }

            // Each check below mirrors one in PlayRemoteFile but logs and returns instead of
            // throwing.
            if (this.AudioController == null || this.audioController.NotConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": audioController.NotConnected");
                return;
            }

            if (this.AudioController.ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": Firmware does not support remote playback");
                return;
            }

            BarixControllerCustomTelvotecFirmware telvotecFirmware = this.AudioController as BarixControllerCustomTelvotecFirmware;
            if (telvotecFirmware == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": BarixControllerCustomTelvotecFirmware == null");
                return;
            }

            if (!telvotecFirmware.UsbDeviceConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": Usb device not connected");
                return;
            }

            string filename = string.Empty;
            try
            {
                // The stored name is searched again because the file list or connection may have
                // changed during the delay. Errors are only logged, since no caller is left to
                // catch them.
                string search = this.lastFile.ToLower();
                foreach (AudioFileInfoType audioFile in this.RemoteAudioFiles)
                {
                    string n = audioFile.Name.ToLower();
                    if (search == n)
                    {
                        filename = audioFile.Name;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": " + exception.Message);
                return;
            }

            // A name no longer in the list is only logged; RemotePlaybackActive, set true when the
            // delay started, is not cleared here.
            if (string.IsNullOrEmpty(filename))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + context + ": remote file name not found: " + this.lastFile);
            }
            else
            {
                try
                {
                    // lastFile already holds the stored name with its original case, as found in
                    // PlayRemoteFile.
                    telvotecFirmware.StartPlayback(this.lastFile);
                }
                catch (Exception exception)
                {
                    // Start errors are logged under EndpointDescription rather than className.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, this.EndpointDescription + ": " + exception.Message);
                }
            }
        }

        #endregion BarixStreamingDevice private methods
    }
}
