/*
 * Models a composite network unit whose parts sit in deviceList, with the lead part at index 0.
 * OpenConnection, CloseConnection and Dispose walk a snapshot of that list, and Connect reports
 * progress part by part before raising ConnectionComplete with the lead part's state. A change
 * raised by a part still in its startup is parked per part index under StartupPropertyChangesLock;
 * other part changes are raised again with the part as sender. A ping timer feeds the ping
 * statistics, and LogConnectionInterval switches between the up and down clocks behind the
 * availability figures. The unit and its parts are saved and restored through XML and hashtables,
 * with each part keyed by the slot that DeviceToDeviceType gives it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using AudioAmplifierLibrary.Devices;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;
using CameraControllerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.XML;
using CommonLibrary.Utilities;
using IoDeviceLibrary.Devices;
using MassNotificationLibrary.Devices;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;
using RouterLibrary.Devices;
using RouterLibrary.Protocol.MikroTik;
using SpotlightLibrary.Devices;
using VideoStreamerLibrary.Devices;
using VideoStreamerLibrary.Protocol.Axis;

namespace ObneVex.Devices
{
    /// <summary>
    /// Root of the TELVOTEC units: a unit made of part devices (streamer, router, pan-tilt, ...)
    /// kept in deviceList. The unit has no port of its own: it connects and closes its parts,
    /// forwards their events, and keeps the composite status and the connection statistics. The
    /// unit types build their parts in CreateTelvotecDeviceType and follow the lead part (index 0)
    /// in their property handlers.
    /// </summary>
    [ComVisible(false)]
    public abstract class TelvotecNetworkDevice : NetworkControlInterfaceDevice, ITelvotecNetworkDevice
    {
        /// <summary>
        /// Prefixes every trace message and is also set as ReadXmlEndElementName.
        /// </summary>
        private const string className = "TelvotecNetworkDevice";

        public const string DEFAULT_TELVOTEC_RX_DEVICE_DESCRIPTION = "TELVOTEC RX";
        public const string DEFAULT_CUSTOM_TELVOTEC_DEVICE_DESCRIPTION = "Custom TELVOTEC";
        /// <summary>
        /// Upper bound in milliseconds on how long one ping waits for its reply; pingTimer_Elapsed
        /// also caps the wait at the ping period.
        /// </summary>
        private const int PING_TIMEOUT = 5000;

        /// <summary>
        /// Maximum SPL at one metre (dB) by speaker type, for the MNS units' SplAtOneMeter. The code
        /// gives no figure per type, so every type takes the mass notifier's maximum.
        /// </summary>
        public static readonly Dictionary<SpeakerTypes, double> SpeakerMaxSpl = createSpeakerMaxSpl();

        protected const string XML_TelvotecType = "TelvotecType";
        protected const string XML_Guid = "Guid";
        protected const string XML_SpeakerType = "SpeakerType";
        protected const string XML_SubnetMask = "SubnetMask";
        protected const string XML_IpGatewayAddress = "IpGatewayAddress";
        protected const string XML_DhcpConfiguration = "DhcpConfiguration";
        protected const string XML_Latitude = "Latitude";
        protected const string XML_Longitude = "Longitude";
        protected const string XML_Elevation = "Elevation";
        protected const string XML_Heading = "Heading";
        protected const string XML_Devices = "Devices";

        #region Members

        /// <summary>
        /// Order counts: index 0 is the lead part that Connect, GetPowerControllerDevice and the
        /// unit types follow. Parts written out are read back in the order they were written, so
        /// the lead part keeps its place.
        /// </summary>
        protected List<ICommunicationsDevice> deviceList;
        /// <summary>
        /// Guards the per-part lists of StartupPropertyChanges, which HandlePropertyChanged fills;
        /// hold it whenever those lists are read or cleared.
        /// </summary>
        protected readonly object StartupPropertyChangesLock = new object();

        /// <summary>
        /// Grown on demand by StartupPropertyChanges and never shrunk here, so its lists line up
        /// with deviceList indexes only while no part is removed from the middle of the list.
        /// </summary>
        private readonly List<List<string>> startupPropertyChanges = new List<List<string>>();
        private TelvotecDeviceTypes telvotecType;
        private bool configureState;
        private string status;
        private string activity;
        private string satelliteStatus;
        private string statusActivity;
        private SpeakerTypes speakerType;
        private bool selected;
        private Guid guid;
        private AddressConfigurationType dhcpConfiguration;
        private string subnetMask;
        private string ipGatewayAddress;
        private IntervalStatistics availabilityStatistics;
        private IntervalStatistics unavailabilityStatistics;
        private IVpnTranscieverStatistics controlDataStats;
        private IVpnTranscieverStatistics streamDataStats;
        private DevicePingStatistics networkPingStatistics;
        /// <summary>
        /// Fires pingTimer_Elapsed every PingProperties.Rate ms while enabled, and its Enabled flag
        /// is what IsPinging reports. As a System.Timers.Timer with no synchronizing object, it
        /// runs the handler on a thread-pool thread, not on the caller's thread.
        /// </summary>
        private System.Timers.Timer pingTimer;

        #endregion Members

        #region Events

        public event ProgressChangedEventHandler ConnectProgressChanged;
        public event RunWorkerCompletedEventHandler ConnectionComplete;

        /// <summary>Forwarders the unit types hook to each part they create.</summary>
        protected EventHandler<DeviceCommunicationTimeoutEventArgs> EventHandlerDeviceCommunicationTimeout;
        protected EventHandler<DeviceMessageEventArgs> EventHandlerMessageReceived;
        protected EventHandler<DeviceMessageEventArgs> EventHandlerMessageSent;

        #endregion Events

        #region Properties

        [XmlIgnore]
        public ReadOnlyCollection<ICommunicationsDevice> DeviceList
        {
            // AsReadOnly wraps deviceList rather than copying it, so callers see later additions
            // and removals but cannot make them.
            get { return deviceList.AsReadOnly(); }
        }

        [XmlIgnore]
        public virtual bool IsConfigurable
        {
            get { return false; }
        }

        [XmlIgnore]
        public virtual bool HasPowerControl
        {
            get { return false; }
        }

        [XmlIgnore]
        public virtual bool HasVolumeControl
        {
            get { return false; }
        }

        [XmlIgnore]
        public virtual double VolumePercentage { get; set; }

        [XmlIgnore]
        public virtual bool Mute { get; set; }

        [XmlIgnore]
        public virtual double SplAtOneMeter
        {
            get { return 0.0; }
        }

        [XmlIgnore]
        public virtual ReadOnlyCollection<string> StreamSources
        {
            // A new empty list on each call, so the base unit reports no stream sources.
            get { return new List<string>().AsReadOnly(); }
        }

        /// <summary>Seconds the program waits after powering the unit on before it connects.</summary>
        [XmlIgnore]
        public int PowerOnConnectDelay { get; set; }

        /// <summary>
        /// Power goes to the part that controls it (GetPowerControllerDevice); the unit keeps the
        /// value that part holds (a router's changes once the router reports it).
        /// </summary>
        [XmlIgnore]
        public override bool PowerState
        {
            get { return base.PowerState; }
            set
            {
                // Null when the unit has no power control or the lead part cannot control power;
                // the value is then just stored. The ReferenceEquals check stops a unit that
                // returns itself here from recursing into this setter.
                INetworkControlDevice device = GetPowerControllerDevice();
                if (device != null && !ReferenceEquals(device, this))
                {
                    device.PowerState = value;
                    // Read back rather than assumed: if the part does not switch at once, the unit
                    // stores the part's current value. For example, setting true while the part
                    // still reads false stores false.
                    value = device.PowerState;
                }
                base.PowerState = value;
            }
        }

        /// <summary>
        /// True while the unit is being configured: setting it connects the configurable part
        /// (UpdateConfigureConnections), which clears it again and throws when none connects.
        /// </summary>
        [XmlIgnore]
        public bool ConfigureState
        {
            get { return configureState; }
            set
            {
                // Assigning the same value again does nothing: no connect attempt and no event.
                if (configureState == value)
                {
                    return;
                }
                configureState = value;
                // Only entering configure mode connects anything; leaving it just raises the
                // change. The event follows the connect, so it is raised only if
                // UpdateConfigureConnections returns without throwing.
                if (value)
                {
                    UpdateConfigureConnections();
                }
                HandlePropertyChanged(this, new PropertyChangedEventArgs("ConfigureState"));
            }
        }

        [XmlElement(XML_TelvotecType)]
        public TelvotecDeviceTypes TelvotecType
        {
            get { return telvotecType; }
            set
            {
                // No equality check here: assigning the same type again still reruns
                // InitializeTelvotecDeviceType and raises the event. FromHashtable avoids this by
                // comparing the type first.
                telvotecType = value;
                InitializeTelvotecDeviceType();
                HandlePropertyChanged(this, new PropertyChangedEventArgs("TelvotecType"));
            }
        }

        [XmlIgnore]
        public string SatelliteStatus
        {
            get { return satelliteStatus; }
            protected set
            {
                if (satelliteStatus != value)
                {
                    satelliteStatus = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("SatelliteStatus"));
                }
            }
        }

        [XmlElement(XML_SpeakerType)]
        public SpeakerTypes SpeakerType
        {
            get { return speakerType; }
            set
            {
                if (speakerType != value)
                {
                    speakerType = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("SpeakerType"));
                }
            }
        }

        /// <summary>Problems of the unit; "OK" when there are none.</summary>
        [XmlIgnore]
        public string Status
        {
            get { return status; }
            protected set
            {
                if (status != value)
                {
                    status = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("Status"));
                    // ErrorState is computed from Status, so anything bound to ErrorState is told
                    // to read it again as well.
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("ErrorState"));
                }
            }
        }

        /// <summary>What the unit is doing; "none" when idle.</summary>
        [XmlIgnore]
        public string Activity
        {
            get { return activity; }
            protected set
            {
                if (activity != value)
                {
                    activity = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("Activity"));
                }
            }
        }

        [XmlIgnore]
        public string StatusActivity
        {
            get { return statusActivity; }
        }

        /// <summary>
        /// Severity of Status: OK, Warning while connecting or powered off, Critical when
        /// disconnected, Error for any fault listed.
        /// </summary>
        [XmlIgnore]
        public TelvotecStatusType ErrorState
        {
            get
            {
                // Order matters here. A lost connection outranks any Status text, and Connecting
                // is excluded so that an attempt in progress falls through to Warning below.
                if (NotConnected && ConnectionState != ConnectionStateType.Connecting)
                {
                    return TelvotecStatusType.Critical;
                }
                if (ConnectionState == ConnectionStateType.Connecting || Status == "Power Off")
                {
                    return TelvotecStatusType.Warning;
                }
                // Null or empty Status counts as OK, and InitializeProperties starts it empty. Any
                // other text, such as "Low battery", gives Error.
                if (String.IsNullOrEmpty(Status) || Status == "OK")
                {
                    return TelvotecStatusType.OK;
                }
                return TelvotecStatusType.Error;
            }
        }

        [XmlIgnore]
        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }

        [XmlElement(XML_Guid)]
        public Guid Guid
        {
            get { return guid; }
            set
            {
                if (guid != value)
                {
                    guid = value;
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("Guid"));
                }
            }
        }

        [XmlElement(XML_DhcpConfiguration)]
        public virtual AddressConfigurationType DhcpConfiguration
        {
            get { return dhcpConfiguration; }
            set { dhcpConfiguration = value; }
        }

        [XmlElement(XML_SubnetMask)]
        public virtual string SubnetMask
        {
            get { return subnetMask; }
            set { subnetMask = value; }
        }

        [XmlElement(XML_IpGatewayAddress)]
        public virtual string IpGatewayAddress
        {
            get { return ipGatewayAddress; }
            set { ipGatewayAddress = value; }
        }

        [XmlIgnore]
        public INetworkPingStatistics NetworkPingStatistics
        {
            get { return networkPingStatistics; }
        }

        /// <summary>Control traffic of the parts, copied in by the unit types' handlers.</summary>
        [XmlIgnore]
        public virtual IVpnTranscieverStatistics ControlDataStats
        {
            get { return controlDataStats; }
            protected set { controlDataStats = value; }
        }

        [XmlIgnore]
        public virtual IVpnTranscieverStatistics StreamDataStats
        {
            get { return streamDataStats; }
        }

        /// <summary>The request UpdateConfiguration sent, applied when the lead part reconnects.</summary>
        [XmlIgnore]
        protected UpdateConfigurationDataType UpdateConfigurationData { get; set; }

        /// <summary>True after Connect() (the user's connect), false after Close().</summary>
        [XmlIgnore]
        protected bool ExternalConnect { get; private set; }

        /// <summary>Per part (index as in deviceList): property names raised before its startup completed.</summary>
        protected List<List<string>> StartupPropertyChanges
        {
            get
            {
                // Pads the list to one entry per part, with at least one entry even when there are
                // no parts. For example, 3 parts and 1 list so far adds 2 lists, so an index taken
                // from deviceList is always in range here.
                while (startupPropertyChanges.Count < Math.Max(1, deviceList.Count))
                {
                    startupPropertyChanges.Add(new List<string>());
                }
                return startupPropertyChanges;
            }
        }

        /// <summary>True: UpdateDataStats traces the traffic counters.</summary>
        [XmlIgnore]
        public bool LogDataStats { get; set; }

        /// <summary>True while the unit's address is pinged for the availability statistics.</summary>
        [XmlIgnore]
        public bool IsPinging
        {
            get { return pingTimer.Enabled; }
        }

        [XmlIgnore]
        public PingPropertiesType PingProperties { get; private set; }

        #region Location

        [XmlElement(XML_Latitude)]
        public double Latitude { get; set; }

        [XmlElement(XML_Longitude)]
        public double Longitude { get; set; }

        [XmlElement(XML_Elevation)]
        public double Elevation { get; set; }

        [XmlElement(XML_Heading)]
        public double Heading { get; set; }

        #endregion Location

        #region Connection statistics

        [XmlIgnore]
        public IntervalStatistics AvailabilityStatistics
        {
            get { return availabilityStatistics; }
        }

        [XmlIgnore]
        public IntervalStatistics UnavailabilityStatistics
        {
            get { return unavailabilityStatistics; }
        }

        /// <summary>Seconds in the current connected or disconnected interval.</summary>
        [XmlIgnore]
        public long ConnectionInterval
        {
            get
            {
                // Uses whichever clock is running. When neither runs, as before the first
                // LogConnectionInterval, the unavailability clock is used. The cast truncates, so
                // 90.7 s reads as 90.
                IntervalStatistics running = availabilityStatistics.IsRunning ? availabilityStatistics : unavailabilityStatistics;
                return (long)running.IntervalTime.TotalSeconds;
            }
        }

        [XmlIgnore]
        public string ConnectionIntervalString
        {
            get { return DataTransferStatistics.FormatTime(TimeSpan.FromSeconds(ConnectionInterval)); }
        }

        /// <summary>Per cent of the logged time the unit was connected.</summary>
        [XmlIgnore]
        public double ConnectionAvailability
        {
            get
            {
                double up = availabilityStatistics.Time.TotalSeconds;
                double down = unavailabilityStatistics.Time.TotalSeconds;
                // With no logged time yet this returns 0 instead of dividing by zero.
                if (up + down <= 0.0)
                {
                    return 0.0;
                }
                // For example, 3600 s up and 400 s down give 100 × 3600 / 4000 = 90.0.
                return 100.0 * up / (up + down);
            }
        }

        [XmlIgnore]
        public long UpTime
        {
            get { return (long)availabilityStatistics.Time.TotalSeconds; }
        }

        [XmlIgnore]
        public string UpTimeString
        {
            get { return availabilityStatistics.TimeString; }
        }

        [XmlIgnore]
        public long DownTime
        {
            get { return (long)unavailabilityStatistics.Time.TotalSeconds; }
        }

        [XmlIgnore]
        public string DownTimeString
        {
            get { return unavailabilityStatistics.TimeString; }
        }

        [XmlIgnore]
        public string ConnectionStatisticsString
        {
            get
            {
                // F1 with the invariant culture always writes one decimal after a point, for
                // example "Availability 90.0%", whatever the machine's culture.
                return "Up " + UpTimeString + ", Down " + DownTimeString + ", Availability "
                    + ConnectionAvailability.ToString("F1", CultureInfo.InvariantCulture) + "%";
            }
        }

        #endregion Connection statistics

        #endregion Properties

        #region Constructors

        protected TelvotecNetworkDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::TelvotecNetworkDevice()");
        }

        protected TelvotecNetworkDevice(TelvotecDeviceTypes telvotecDeviceType)
            : this()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::TelvotecNetworkDevice(TelvotecDeviceTypes)");
            // This is a virtual call from a constructor, so the unit type's override runs before
            // that type's own constructor body has run. The override must not rely on anything
            // that body sets up.
            CreateTelvotecDeviceType(telvotecDeviceType);
        }

        /// <summary>
        /// Copies what the unit itself holds (identity, speaker, location); the unit types build
        /// their parts from the source and copy the addresses.
        /// </summary>
        protected TelvotecNetworkDevice(ITelvotecBase telvotec)
            : this()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::TelvotecNetworkDevice(ITelvotecBase)");
            if (telvotec == null)
            {
                throw new ArgumentNullException("telvotec");
            }
            // Writes the fields rather than the properties, so no property change is raised while
            // the unit is still being built.
            guid = telvotec.Guid;
            speakerType = telvotec.SpeakerType;
            Latitude = telvotec.Latitude;
            Longitude = telvotec.Longitude;
            Elevation = telvotec.Elevation;
            Heading = telvotec.Heading;
        }

        #endregion Constructors

        #region Static methods

        /// <summary>
        /// The unit type a discovery response stands for: a router fronts an RX, a Barionet is an
        /// I/O unit and any other Barix a 360X, an Axis server an Axis unit, a serial port server
        /// an I/O unit, and a lone pan-tilt a Custom unit.
        /// </summary>
        public static TelvotecDeviceTypes GetTelvotecDeviceType(IDiscoveryResponse discoveryResponse)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::GetTelvotecDeviceType");
            // Checked in order and the first match decides. Anything unmatched, including a null
            // response, becomes Custom.
            if (discoveryResponse is MikroTikDiscoveryResponse)
            {
                return TelvotecDeviceTypes.TELVOTEC_RX;
            }
            if (discoveryResponse is BarixDiscoveryResponse)
            {
                BarixDeviceType barixDeviceType = (discoveryResponse as BarixDiscoveryResponse).BarixDeviceType;
                // Only the three Barionet models count as I/O units; every other model of that
                // response family maps to 360X.
                if (barixDeviceType == BarixDeviceType.Barionet_50 || barixDeviceType == BarixDeviceType.Barionet_100
                    || barixDeviceType == BarixDeviceType.Barionet_200)
                {
                    return TelvotecDeviceTypes.TELVOTEC_IO;
                }
                return TelvotecDeviceTypes.TELVOTEC_360X;
            }
            if (discoveryResponse is AxisDiscoveryResponse)
            {
                return TelvotecDeviceTypes.Axis;
            }
            // Both discovery response classes of the serial port server map to the same unit type.
            if (discoveryResponse is IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse
                || discoveryResponse is IoDeviceLibrary.LantronixProtocol.LantronixDiscoveryResponse)
            {
                return TelvotecDeviceTypes.TELVOTEC_IO;
            }
            return TelvotecDeviceTypes.Custom;
        }

        /// <summary>The DeviceTypes slot a part fills.</summary>
        public static DeviceTypes DeviceToDeviceType(ICommunicationsDevice device)
        {
            // The first match wins, so a check that a part may also pass further down (a class
            // before an interface it could implement) must stay above it. Unmatched parts give
            // unknown: ToHashtable skips them, while WriteXml still writes them as an element
            // named unknown.
            if (device is MikroTikRouterDevice) return DeviceTypes.MikroTik_Router;
            if (device is NxtDevice) return DeviceTypes.TELVOTEC_NXT;
            if (device is TelvotecMassNotificationStreamerIoDevice) return DeviceTypes.Ixvilix_EDGE;
            if (device is ITelvotecMassNotificationNetworkDevice) return DeviceTypes.TELVOTEC_MNS;
            if (device is IAudioAmplifierNetworkDevice) return DeviceTypes.SAM_Audio_Amplifier;
            if (device is IMaxaBeamNetworkDevice) return DeviceTypes.Maxa_Beam_Spotlight;
            if (device is ViscaCameraNetworkDevice) return DeviceTypes.Sony_Visca_Camera_Controller;
            if (device is VideoStreamerDevice) return DeviceTypes.Axis_Video_Streamer;
            if (device is MoxaDevice) return DeviceTypes.Moxa_Pan_and_Tilt;
            if (device is BarixStreamingDevice) return DeviceTypes.Barix_Exstreamer_Audio_Streamer;
            if (device is LantronixTelnetDevice) return DeviceTypes.Lantronix_Serial_Port_Server;
            if (device is TelvotecLaserNetworkDevice) return DeviceTypes.TELVOTEC_Laser;
            if (device is PriletraSystemsNetworkDevice) return DeviceTypes.Priletra_Systems_Laser;
            if (device is WebRelayNetworkDevice) return DeviceTypes.WebRelay;
            if (device is BarionetIoNetworkDevice) return DeviceTypes.Barix_Barionet;
            return DeviceTypes.unknown;
        }

        private static Dictionary<SpeakerTypes, double> createSpeakerMaxSpl()
        {
            Dictionary<SpeakerTypes, double> table = new Dictionary<SpeakerTypes, double>();
            // Every enum member, unknown included, gets the same value, so a lookup with any
            // defined SpeakerTypes value succeeds.
            foreach (SpeakerTypes speakerType in Enum.GetValues(typeof(SpeakerTypes)))
            {
                table[speakerType] = TelvotecMassNotificationDevice.MAXIMUM_SPL_AT_1_METER_DB;
            }
            return table;
        }

        #endregion Static methods

        #region Public methods

        public bool Contains(ICommunicationsDevice value)
        {
            // Null gives false without searching; otherwise List.Contains compares using the
            // parts' Equals.
            return value != null && deviceList.Contains(value);
        }

        public ICommunicationsDevice GetDevice(int index)
        {
            // An index out of range gives null instead of throwing, so GetDevice(0) on a unit with
            // no parts returns null and callers must check for it.
            if (index < 0 || index >= deviceList.Count)
            {
                return null;
            }
            return deviceList[index];
        }

        /// <summary>The unit types create the part; the base only has the list ready.</summary>
        public virtual void AddDevice(DeviceTypes deviceType)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::AddDevice(" + deviceType + ")");
        }

        public abstract void RemoveDevice(DeviceTypes deviceType);

        public abstract void SetDeviceIndex(DeviceTypes deviceType, int index);

        public abstract void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration);

        public abstract void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort, string url1, string url2, string url3);

        /// <summary>
        /// The user's connect: opens every part, reports the progress part by part and ends with
        /// ConnectionComplete. The unit's state follows the lead part.
        /// </summary>
        public override void Connect()
        {
            const string methodName = "::Connect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + methodName);
            if (Disposed)
            {
                throw new ObjectDisposedException(className + methodName + ": " + DeviceDescription);
            }
            // ExternalClose is reset and ExternalConnect set before any part opens, so handlers
            // fired during the connect already see it as the user's connect.
            ExternalClose = false;
            ExternalConnect = true;
            ConnectionState = ConnectionStateType.Connecting;
            // Pinging starts only if it is not already running and availability tracking is on.
            // The setting is multiplied into milliseconds, so 30 becomes a 30000 ms period.
            if (!IsPinging && CommonLibrary.DataManager.Instance.SettingAvailabilityTrackingEnabled)
            {
                PingProperties.Rate = CommonLibrary.DataManager.Instance.SettingAvailabilityPingRate * 1000;
                StartPing();
            }
            Exception error = null;
            // The exception is held rather than allowed to escape, so the state, the composite
            // properties and ConnectionComplete are still updated; it is thrown again at the end.
            try
            {
                OpenConnection();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            ICommunicationsDevice lead = GetDevice(0);
            // A failed open, or a unit with no parts, gives Cannot_Connect. Otherwise the unit
            // copies the lead part's state, which may be Not_Connected if DeviceConnect closed
            // that part after a failure.
            ConnectionState = (error == null && lead != null) ? lead.ConnectionState : ConnectionStateType.Cannot_Connect;
            // Refreshed before ConnectionComplete is raised, so its handlers read the new Status
            // and Activity.
            UpdateCompositeProperties();
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // the delegate null.
            RunWorkerCompletedEventHandler handler = ConnectionComplete;
            if (handler != null)
            {
                // Result carries the final ConnectionState, Error carries the held exception or
                // null, and Cancelled is always false.
                handler(this, new RunWorkerCompletedEventArgs(ConnectionState, error, false));
            }
            if (error != null)
            {
                throw error;
            }
        }

        public override void Close(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::Close: " + reason);
            // ExternalConnect is cleared before the parts close, and the ping timer stops here, so
            // the ping statistics stop growing while the unit is closed.
            ExternalConnect = false;
            StopPing();
            base.Close(reason);
            // Runs after base.Close so that Status and Activity are rebuilt from the parts as they
            // are after the close.
            UpdateCompositeProperties();
        }

        public override void Dispose()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::Dispose");
            // A second Dispose returns here, so the timer and the parts are disposed only once.
            if (Disposed)
            {
                return;
            }
            StopPing();
            // The ping timer is stopped and disposed before the base and the parts are disposed.
            pingTimer.Dispose();
            base.Dispose();
            // Iterates over a copy, so a part that leaves deviceList while it is being disposed
            // does not break the loop.
            foreach (ICommunicationsDevice device in deviceList.ToArray())
            {
                device.Dispose();
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::WriteXml");
            // The base fields come first, then the unit's own fields, then one element per part.
            // TelvotecType is written before the parts, so on reading the type is set up before
            // the saved parts are added.
            base.WriteXml(writer);
            WriteString(writer, XML_TelvotecType, TelvotecType.ToString());
            WriteString(writer, XML_Guid, Guid.ToString());
            WriteString(writer, XML_SpeakerType, SpeakerType.ToString());
            WriteString(writer, XML_SubnetMask, SubnetMask);
            WriteString(writer, XML_IpGatewayAddress, IpGatewayAddress);
            WriteString(writer, XML_DhcpConfiguration, DhcpConfiguration.ToString());
            // The R format keeps every digit, and the invariant culture uses a point for decimals,
            // so ParseXml's invariant double.Parse gets back the exact value, for example 51.5074
            // rather than 51,5074.
            WriteString(writer, XML_Latitude, Latitude.ToString("R", CultureInfo.InvariantCulture));
            WriteString(writer, XML_Longitude, Longitude.ToString("R", CultureInfo.InvariantCulture));
            WriteString(writer, XML_Elevation, Elevation.ToString("R", CultureInfo.InvariantCulture));
            WriteString(writer, XML_Heading, Heading.ToString("R", CultureInfo.InvariantCulture));
            // Each part is written inside an element named after its slot, in list order.
            foreach (ICommunicationsDevice device in deviceList)
            {
                // The slot name is the element name that ParseXml maps back to a DeviceTypes
                // value. A part written under unknown is not read back as a part; ParseXml passes
                // that element to the base instead.
                writer.WriteStartElement(DeviceToDeviceType(device).ToString());
                device.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion Public methods

        #region Protected methods

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InitializeProperties");
            // Created before base.InitializeProperties, so anything that call reaches through
            // virtual members finds an empty part list rather than null.
            deviceList = new List<ICommunicationsDevice>();
            base.InitializeProperties();
            status = String.Empty;
            activity = String.Empty;
            satelliteStatus = String.Empty;
            statusActivity = String.Empty;
            subnetMask = String.Empty;
            ipGatewayAddress = String.Empty;
            speakerType = SpeakerTypes.unknown;
            // Each new unit gets a fresh identity, which a Guid read from XML or a hashtable later
            // replaces.
            guid = Guid.NewGuid();
            availabilityStatistics = new IntervalStatistics();
            unavailabilityStatistics = new IntervalStatistics();
            controlDataStats = new VpnTranscieverStatistics();
            streamDataStats = new VpnTranscieverStatistics();
            networkPingStatistics = new DevicePingStatistics();
            PingProperties = new PingPropertiesType();
            // Default period of 60000 ms, one ping a minute, until Connect applies the tracking
            // setting.
            PingProperties.Rate = 60000;
            pingTimer = new System.Timers.Timer();
            // AutoReset makes the timer fire every period until StopPing, instead of only once.
            pingTimer.AutoReset = true;
            pingTimer.Elapsed += pingTimer_Elapsed;
            // The forwarders are created once, so a unit type can hook the same delegate instance
            // to each part and later unhook it with that same instance.
            EventHandlerDeviceCommunicationTimeout = new EventHandler<DeviceCommunicationTimeoutEventArgs>(device_DeviceCommunicationTimeout);
            EventHandlerMessageReceived = new EventHandler<DeviceMessageEventArgs>(device_MessageReceived);
            EventHandlerMessageSent = new EventHandler<DeviceMessageEventArgs>(device_MessageSent);
            ReadXmlEndElementName = className;
        }

        /// <summary>Sets the unit type; the unit types build the parts first.</summary>
        protected virtual void CreateTelvotecDeviceType(TelvotecDeviceTypes telvotecDeviceType)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::CreateTelvotecDeviceType");
            // Goes through the property, so InitializeTelvotecDeviceType runs and the change is
            // raised.
            TelvotecType = telvotecDeviceType;
        }

        /// <summary>Sets the description and part flags of TelvotecType.</summary>
        protected abstract void InitializeTelvotecDeviceType();

        /// <summary>Connects the part the configuration goes to; ConfigureState true calls it.</summary>
        protected abstract void UpdateConfigureConnections();

        /// <summary>Rebuilds Status, Activity and SatelliteStatus from the parts.</summary>
        protected abstract void UpdateCompositeProperties();

        /// <summary>Opens every part; a part that fails is closed and the unit goes on.</summary>
        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::OpenConnection");
            // Works on a snapshot, so a part added or removed while connecting does not break the
            // loop.
            ICommunicationsDevice[] devices = deviceList.ToArray();
            for (int index = 0; index < devices.Length; index++)
            {
                DeviceConnect(devices[index]);
                // Integer progress after each part, whether or not that part connected; with 3
                // parts this reports 33, 66 and 100. With no parts the loop never runs, so there
                // is no division by zero.
                OnConnectProgressChanged((100 * (index + 1)) / devices.Length, devices[index]);
            }
        }

        protected virtual void DeviceConnect(ICommunicationsDevice device)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::DeviceConnect");
            // Null parts and parts that are not NotConnected are left alone, so a repeated Connect
            // does not reopen a live part.
            if (device == null || !device.NotConnected)
            {
                return;
            }
            try
            {
                device.Connect();
            }
            catch (Exception ex)
            {
                // The failure is logged and the part closed rather than rethrown, so one part that
                // cannot connect does not stop the others from connecting.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::DeviceConnect: " + device.DeviceDescription + ": " + ex.Message);
                device.Close("Failed to connect: " + ex.Message);
            }
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::CloseConnection: " + reason);
            foreach (ICommunicationsDevice device in deviceList.ToArray())
            {
                // Closes parts that are open or still connecting and skips those already down.
                if (!device.NotConnected || device.ConnectionState == ConnectionStateType.Connecting)
                {
                    device.Close(reason);
                }
            }
            // Set after the loop whatever state the individual parts ended in.
            ConnectionState = ConnectionStateType.Not_Connected;
        }

        /// <summary>The part power goes to: the lead part when the unit has power control.</summary>
        protected virtual INetworkControlDevice GetPowerControllerDevice()
        {
            // The base unit's HasPowerControl is false, so this stays null unless a unit type
            // turns power control on.
            if (!HasPowerControl)
            {
                return null;
            }
            // The as cast gives null when there is no lead part or when the lead part cannot
            // control power.
            return GetDevice(0) as INetworkControlDevice;
        }

        /// <summary>Pings the unit's address every PingProperties.Rate milliseconds.</summary>
        public void StartPing()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::StartPing");
            // A zero or negative rate leaves the timer as it was; a timer interval must be
            // positive.
            if (PingProperties.Rate <= 0)
            {
                return;
            }
            pingTimer.Interval = PingProperties.Rate;
            pingTimer.Enabled = true;
        }

        public void StopPing()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::StopPing");
            pingTimer.Enabled = false;
        }

        /// <summary>
        /// Adds the part of the slot and lets it read its fields from propertiesList at
        /// startIndex; returns the count of fields it used.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        protected virtual int AddDevice(DeviceTypes deviceType, StringCollection propertiesList, int startIndex)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::AddDevice(DeviceTypes, StringCollection, int)");
            // Comparing the count before and after shows whether the unit type appended a new
            // part. If it did not, for example because the slot was already filled, the existing
            // part of that slot reads the fields.
            int count = deviceList.Count;
            AddDevice(deviceType);
            ICommunicationsDevice device = (deviceList.Count > count) ? deviceList[deviceList.Count - 1] : findDevice(deviceType);
            if (device == null)
            {
                // No part for the slot consumes no fields, so the caller's read position does not
                // move.
                return 0;
            }
            return device.InitializeProperties(propertiesList, startIndex);
        }

        protected int GetDeviceIndex(ICommunicationsDevice device)
        {
            return deviceList.IndexOf(device);
        }

        /// <summary>True when every connected control part has finished its startup.</summary>
        protected bool IsStartupComplete()
        {
            // Parts that are not control devices, or that are not connected, do not hold startup
            // back, and a unit with no parts counts as complete.
            foreach (ICommunicationsDevice device in deviceList)
            {
                IControlDevice controlDevice = device as IControlDevice;
                if (controlDevice != null && !controlDevice.NotConnected && !controlDevice.StartupComplete)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Raises a property change for the unit, a part's change with the part as sender. A change
        /// of a part still in its startup is kept in StartupPropertyChanges instead, for the unit
        /// type to replay at StartupComplete.
        /// </summary>
        protected virtual void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // The unit's own changes and every StartupComplete change are never parked, so the
            // unit always hears when a part's startup ends.
            IControlDevice part = sender as IControlDevice;
            if (part != null && !ReferenceEquals(part, this) && !part.StartupComplete && e.PropertyName != "StartupComplete")
            {
                // A part missing from deviceList (index -1) is not parked; its change falls
                // through and is raised with the part as sender.
                int index = GetDeviceIndex(part);
                if (index >= 0)
                {
                    lock (StartupPropertyChangesLock)
                    {
                        // Each name is kept once per part; for example, three Status changes
                        // during startup leave a single "Status" entry. The lock keeps these
                        // additions from racing readers that hold StartupPropertyChangesLock.
                        if (!StartupPropertyChanges[index].Contains(e.PropertyName))
                        {
                            StartupPropertyChanges[index].Add(e.PropertyName);
                        }
                    }
                    return;
                }
            }
            // A part's change keeps the part as sender, so listeners can tell it apart from the
            // unit's own changes. Anything else, the unit included, is raised as the unit's
            // change.
            if (sender is ICommunicationsDevice && !ReferenceEquals(sender, this))
            {
                OnPropertyChanged(sender, e.PropertyName);
                return;
            }
            base.OnPropertyChanged(e.PropertyName);
        }

        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HandlePropertyChanged(sender, e);
        }

        protected void UpdateStatusActivity()
        {
            // For example, Status "OK" and Activity "none" give "OK. none"; the event is raised
            // only when this text changes.
            string value = Status + ". " + Activity;
            if (statusActivity != value)
            {
                statusActivity = value;
                HandlePropertyChanged(this, new PropertyChangedEventArgs("StatusActivity"));
            }
        }

        /// <summary>Runs the availability clock while connected, the unavailability clock otherwise.</summary>
        protected void LogConnectionInterval()
        {
            // One timestamp serves both clocks, so stopping one and starting the other leaves no
            // gap between them.
            long now = DateTime.Now.Ticks;
            if (NotConnected)
            {
                // Acts only at a switch, so repeated calls in the same state change nothing and
                // raise nothing. On the first call neither clock is running, so the clock matching
                // the current state starts.
                if (!unavailabilityStatistics.IsRunning)
                {
                    availabilityStatistics.Stop(now);
                    unavailabilityStatistics.Start(now);
                    HandlePropertyChanged(this, new PropertyChangedEventArgs("ConnectionStatisticsString"));
                }
            }
            else if (!availabilityStatistics.IsRunning)
            {
                unavailabilityStatistics.Stop(now);
                availabilityStatistics.Start(now);
                HandlePropertyChanged(this, new PropertyChangedEventArgs("ConnectionStatisticsString"));
            }
        }

        protected void UpdateDataStats()
        {
            if (LogDataStats)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory, className + "::UpdateDataStats: " + EndpointDescription
                    + ": control " + ControlDataStats + ", stream " + StreamDataStats);
            }
            // Raised whether or not the counters were traced, so bound views refresh after each
            // update.
            HandlePropertyChanged(this, new PropertyChangedEventArgs("ControlDataStats"));
            HandlePropertyChanged(this, new PropertyChangedEventArgs("StreamDataStats"));
        }

        protected virtual bool Equals(ITelvotecBase a, ITelvotecBase b)
        {
            // The same reference, including two nulls, is equal, and a single null is not.
            // Otherwise all five identity fields must match, so the same Guid at a new address
            // counts as a different unit.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            return a.TelvotecType == b.TelvotecType && a.Guid == b.Guid && a.RemoteIpAddress == b.RemoteIpAddress
                && a.MacAddress == b.MacAddress && a.DeviceName == b.DeviceName;
        }

        /// <summary>Responses the unit types do not know match on address and MAC.</summary>
        protected virtual bool Equals(ITelvotecBase a, IDiscoveryResponse b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            // Only address and MAC are compared here; type, Guid and name play no part.
            return a.RemoteIpAddress == b.IpAddress && a.MacAddress == b.MacAddress;
        }

        public override bool Equals(IDiscoveryResponse value)
        {
            // Goes through the virtual overload, so a unit type's own matching rule applies.
            return Equals(this, value);
        }

        /// <summary>Reads a part written by WriteXml into the slot, replacing what it held.</summary>
        protected virtual void AddDevice(DeviceTypes deviceType, XmlReader reader)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::AddDevice(DeviceTypes, XmlReader)");
            int count = deviceList.Count;
            AddDevice(deviceType);
            ICommunicationsDevice device = (deviceList.Count > count) ? deviceList[deviceList.Count - 1] : findDevice(deviceType);
            XmlSerializableBase serializable = device as XmlSerializableBase;
            // An empty element leaves the part at its defaults, and a part that is not an
            // XmlSerializableBase is not read at all.
            if (serializable == null || reader.IsEmptyElement)
            {
                return;
            }
            // The reader is handed over together with the slot name, which WriteXml used as the
            // part's element name.
            serializable.ReadXml(reader, deviceType.ToString());
        }

        /// <summary>
        /// Reads a part written by ToHashtable (key: slot, value: the part's fields) into the slot,
        /// replacing what it held; the unit types append the new part, so parts read in saved
        /// order stand in it.
        /// </summary>
        protected virtual void AddDevice(DictionaryEntry deviceEntry)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::AddDevice(DictionaryEntry)");
            // Enum.Parse throws on a key that names no DeviceTypes member, for example a
            // misspelled slot in saved data.
            DeviceTypes deviceType = (DeviceTypes)Enum.Parse(typeof(DeviceTypes), (string)deviceEntry.Key);
            int count = deviceList.Count;
            AddDevice(deviceType);
            ICommunicationsDevice device = (deviceList.Count > count) ? deviceList[deviceList.Count - 1] : findDevice(deviceType);
            // A value that is not a Hashtable still adds the part but leaves it at its defaults.
            Hashtable fields = deviceEntry.Value as Hashtable;
            if (device != null && fields != null)
            {
                device.FromHashtable(fields);
            }
        }

        protected override void ParseXml(XmlReader reader)
        {
            DeviceTypes deviceType;
            // Called once per child element, and the element name picks the field to set.
            switch (reader.Name)
            {
                case XML_TelvotecType:
                    // Set through the property, so the unit type is set up again when the saved
                    // type is read.
                    TelvotecType = (TelvotecDeviceTypes)Enum.Parse(typeof(TelvotecDeviceTypes), GetXmlText(reader));
                    break;
                case XML_Guid:
                    Guid = new Guid(GetXmlText(reader));
                    break;
                case XML_SpeakerType:
                    SpeakerType = (SpeakerTypes)Enum.Parse(typeof(SpeakerTypes), GetXmlText(reader));
                    break;
                case XML_SubnetMask:
                    // The subnet mask, gateway and DHCP elements are written to the fields rather
                    // than the virtual properties, so a unit type's overrides of those setters do
                    // not run while loading.
                    subnetMask = GetXmlText(reader);
                    break;
                case XML_IpGatewayAddress:
                    ipGatewayAddress = GetXmlText(reader);
                    break;
                case XML_DhcpConfiguration:
                    dhcpConfiguration = (AddressConfigurationType)Enum.Parse(typeof(AddressConfigurationType), GetXmlText(reader));
                    break;
                case XML_Latitude:
                    // Invariant parsing matches the invariant R format that WriteXml writes.
                    Latitude = double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture);
                    break;
                case XML_Longitude:
                    Longitude = double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture);
                    break;
                case XML_Elevation:
                    Elevation = double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture);
                    break;
                case XML_Heading:
                    Heading = double.Parse(GetXmlText(reader), CultureInfo.InvariantCulture);
                    break;
                default:
                    // Any other element naming a defined slot other than unknown is a part.
                    // TryParse alone would also accept numeric text, which IsDefined limits to
                    // real members. Everything else goes to the base.
                    if (Enum.TryParse(reader.Name, out deviceType) && Enum.IsDefined(typeof(DeviceTypes), deviceType)
                        && deviceType != DeviceTypes.unknown)
                    {
                        AddDevice(deviceType, reader);
                    }
                    else
                    {
                        base.ParseXml(reader);
                    }
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            base.ToHashtable(hashtable);
            hashtable.Add(XML_TelvotecType, TelvotecType.ToString());
            hashtable.Add(XML_Guid, Guid.ToString());
            // SpeakerType is stored as its number while TelvotecType is stored as its name.
            // FromHashtable's Enum.Parse of ToString accepts either form, for example "2" or a
            // member name.
            hashtable.Add(XML_SpeakerType, (int)SpeakerType);
            hashtable.Add(XML_SubnetMask, SubnetMask);
            hashtable.Add(XML_IpGatewayAddress, IpGatewayAddress);
            hashtable.Add(XML_DhcpConfiguration, DhcpConfiguration.ToString());
            hashtable.Add(XML_Latitude, Latitude);
            hashtable.Add(XML_Longitude, Longitude);
            hashtable.Add(XML_Elevation, Elevation);
            hashtable.Add(XML_Heading, Heading);
            // The parts in list order, each as {slot: fields}: the first part leads the unit.
            ArrayList devices = new ArrayList();
            foreach (ICommunicationsDevice device in deviceList)
            {
                DeviceTypes deviceType = DeviceToDeviceType(device);
                // Parts of unknown slot are left out here, unlike in WriteXml, so they do not
                // appear in the hashtable at all.
                if (deviceType != DeviceTypes.unknown)
                {
                    Hashtable deviceEntry = new Hashtable();
                    deviceEntry.Add(deviceType.ToString(), device.ToHashtable());
                    devices.Add(deviceEntry);
                }
            }
            // The parts go in as a list rather than as keys, so their order survives the
            // hashtable, whose own key order is not fixed.
            hashtable.Add(XML_Devices, devices);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            DeviceTypes deviceType;
            switch ((string)entry.Key)
            {
                case XML_TelvotecType:
                    // The type set anew builds its parts and flags again, dropping parts read before it.
                    TelvotecDeviceTypes telvotecDeviceType = (TelvotecDeviceTypes)Enum.Parse(typeof(TelvotecDeviceTypes), entry.Value.ToString());
                    // Compared first, so an unchanged type does not rerun the setter and its
                    // setup.
                    if (TelvotecType != telvotecDeviceType) TelvotecType = telvotecDeviceType;
                    break;
                case XML_Guid:
                    // new Guid throws on text that is not in a GUID format.
                    Guid = new Guid(entry.Value.ToString());
                    break;
                case XML_SpeakerType:
                    SpeakerType = (SpeakerTypes)Enum.Parse(typeof(SpeakerTypes), entry.Value.ToString());
                    break;
                case XML_SubnetMask:
                    // The subnet mask and gateway use a direct string cast, so a value of any
                    // other type throws InvalidCastException.
                    subnetMask = (string)entry.Value;
                    break;
                case XML_IpGatewayAddress:
                    ipGatewayAddress = (string)entry.Value;
                    break;
                case XML_DhcpConfiguration:
                    dhcpConfiguration = (AddressConfigurationType)Enum.Parse(typeof(AddressConfigurationType), entry.Value.ToString());
                    break;
                case XML_Latitude:
                    Latitude = Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture);
                    break;
                case XML_Longitude:
                    Longitude = Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture);
                    break;
                case XML_Elevation:
                    Elevation = Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture);
                    break;
                case XML_Heading:
                    Heading = Convert.ToDouble(entry.Value, CultureInfo.InvariantCulture);
                    break;
                case XML_Devices:
                    // Each list item is a Hashtable of {slot: fields}, as ToHashtable wrote it; an
                    // item of any other type makes the cast throw.
                    foreach (Hashtable deviceEntry in (ArrayList)entry.Value)
                    {
                        foreach (DictionaryEntry part in deviceEntry)
                        {
                            AddDevice(part);
                        }
                    }
                    break;
                default:
                    // A top-level key naming a slot is also read as a part, under the same rule
                    // that ParseXml applies to element names.
                    if (Enum.TryParse((string)entry.Key, out deviceType) && Enum.IsDefined(typeof(DeviceTypes), deviceType)
                        && deviceType != DeviceTypes.unknown)
                    {
                        AddDevice(entry);
                    }
                    else
                    {
                        base.FromHashtable(entry);
                    }
                    break;
            }
        }

        protected virtual void OnConnectProgressChanged(int percentage, object userState)
        {
            // Copied to a local so the null check and the call see the same subscribers.
            ProgressChangedEventHandler handler = ConnectProgressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(percentage, userState));
            }
        }

        #endregion Protected methods

        #region Private methods

        private void pingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // The timeout is the ping period capped at PING_TIMEOUT and at least 1 ms. A
                    // 60000 ms rate waits 5000 ms and a 2000 ms rate waits 2000 ms, so a ping does
                    // not outlast its period.
                    PingReply reply = ping.Send(RemoteIpAddress, Math.Max(1, Math.Min(PingProperties.Rate, PING_TIMEOUT)));
                    // A missing reply buffer counts as 0 bytes.
                    networkPingStatistics.Add(reply.Status, (int)reply.RoundtripTime, reply.Buffer == null ? 0 : reply.Buffer.Length, DateTime.Now.Ticks);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an address that cannot be resolved, is logged and recorded
                // as an Unknown ping with zero time and bytes, so the statistics still count the
                // attempt.
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::pingTimer_Elapsed: " + ex.Message);
                networkPingStatistics.Add(IPStatus.Unknown, 0, 0, DateTime.Now.Ticks);
            }
            // Raised after every tick, on the timer's thread-pool thread rather than the caller's.
            HandlePropertyChanged(this, new PropertyChangedEventArgs("NetworkPingStatistics"));
        }

        private ICommunicationsDevice findDevice(DeviceTypes deviceType)
        {
            // Returns the first part of the slot in list order, or null when no part fills it.
            foreach (ICommunicationsDevice device in deviceList)
            {
                if (DeviceToDeviceType(device) == deviceType)
                {
                    return device;
                }
            }
            return null;
        }

        /// <summary>A part's timeout is reported as the unit's, unless the unit is being configured.</summary>
        private void device_DeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
        {
            // A part's timeout is not forwarded while ConfigureState is true.
            if (ConfigureState)
            {
                return;
            }
            OnDeviceCommunicationTimeout(e);
        }

        private void device_MessageReceived(object sender, DeviceMessageEventArgs e)
        {
            // Only the message is passed on, so listeners see the unit, not the part, as its
            // source.
            OnDeviceMessageReceived(e.Message);
        }

        private void device_MessageSent(object sender, DeviceMessageEventArgs e)
        {
            OnDeviceMessageSent(e.Message);
        }

        #endregion Private methods

        /// <summary>How the unit is pinged: Rate is the period in milliseconds.</summary>
        [ComVisible(false)]
        public class PingPropertiesType
        {
            /// <summary>
            /// Milliseconds between pings; StartPing ignores zero or less.
            /// </summary>
            public int Rate { get; set; }
        }

        /// <summary>The ping statistics with their recording open to the unit.</summary>
        private class DevicePingStatistics : NetworkPingStatistics
        {
            public void Add(IPStatus status, int roundtripTime, int bytes, long nowTicks)
            {
                // The single byte count is passed for both byte arguments of AddPing.
                AddPing(status, roundtripTime, bytes, bytes, nowTicks);
            }
        }
    }

    /// <summary>
    /// The network settings UpdateConfiguration sent to the lead part, kept until the part comes
    /// back at its new address.
    /// </summary>
    [ComVisible(false)]
    public class UpdateConfigurationDataType
    {
        /// <summary>
        /// The setters are private, so the values are fixed once the constructor has run.
        /// </summary>
        public string RemoteIpAddress { get; private set; }
        public string SubnetMask { get; private set; }
        public string DeviceName { get; private set; }
        public string IpGatewayAddress { get; private set; }
        public AddressConfigurationType DhcpConfiguration { get; private set; }

        public UpdateConfigurationDataType(INetworkDevice device, string remoteIpAddress, string subnetMask, string deviceName,
                                           string ipGatewayAddress, AddressConfigurationType dhcpConfiguration)
        {
            RemoteIpAddress = remoteIpAddress;
            SubnetMask = subnetMask;
            DeviceName = deviceName;
            IpGatewayAddress = ipGatewayAddress;
            DhcpConfiguration = dhcpConfiguration;
        }
    }
}
