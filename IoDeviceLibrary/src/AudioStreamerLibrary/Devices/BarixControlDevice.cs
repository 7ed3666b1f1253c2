/*
 * Wraps a Barix audio streamer for the rest of the library. It keeps the device's volume, mute,
 * stream source and network settings as change-notifying properties, runs a startup discovery over
 * the control connection, and hands configuration reads and writes to an HTTP client that may be
 * absent. Startup begins when StartupQuery resets the cached state and queues a Discover command.
 * processReceivedMessage then classifies the firmware from the reply and marks startup complete,
 * which can apply a pending default volume. Change notifications from the HTTP client are relayed
 * as this device's own, and the address, port and name setters push their values back into that
 * client.
 */
namespace AudioStreamerLibrary.Devices {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Timers;
    using System.Xml;
    using System.Xml.Serialization;

    using AudioStreamerLibrary.Protocol.Barix;
    using AudioStreamerLibrary.Protocol.Barix.Standard;

    using CommonLibrary;
    using DataManager = AudioStreamerLibrary.DataManager;
    using CommonLibrary.BaseTypes;
    using CommonLibrary.Devices;
    using CommonLibrary.IO;
    using CommonLibrary.Protocol;

    using NAudio.Telvotec.Devices;

    /// <summary>
    /// External access wrapper for the Barix control device. It manages the device startup discovery,
    /// volume settings, stream sources and network configuration.
    /// </summary>
    [XmlRoot(className)]
    internal class BarixControlDevice : NetworkControlInterfaceDevice, IAudioControllerDevice {

        /// <summary>
        /// Name of the class
        /// </summary>
        internal const string className = "BarixControlDevice";

        /// <summary>
        /// Constant string value that represents the default Barix device description.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "Barix Audio Control Device";

        /// <summary>
        /// Constant representing the default port used for control exchanges with a Barix AudioControl device (UDP protocol).
        /// </summary>
        public const int BARIX_DEFAULT_UDP_CONTROL_PORT =  12301;

        /// <summary>
        /// Constant representing the default port used for control exchanges with a Barix AudioControl device (TCP protocol).
        /// </summary>
        public const int BARIX_DEFAULT_TCP_CONTROL_PORT = 12302;

        /// <summary>
        /// Constant representing the default TCP port number used by the BARIX Exstreamer to host its webpage.
        /// </summary>
        public const int BARIX_DEFAULT_WEB_APP_PORT = 8062;

        /// <summary>
        /// String representing the web page that Administrators can use to pull up the
        /// configuration for the BARIX Exstreamer device.
        /// </summary>
        public const string BARIX_DEFAULT_WEB_CONFIGURATION_PAGE = "/uifbasic.html";

        /// <summary>
        /// Constant representing the default value to be used to set the audio volume on a Barix AudioControl Exstreamer device.
        /// </summary>
        /// <remarks>
        /// This value is represented as a value between 0 and 20.
        /// </remarks>
        private const int DEFAULT_BARIX_VOLUME = 14;

        /// <summary>
        /// Constant representing the default value to be used to set the audio volume on a Barix AudioControl Exstreamer device.
        /// </summary>
        /// <remarks>
        /// This value is represented as a value between 0 and 100 percent.
        /// </remarks>
        public const int DEFAULT_BARIX_VOLUME_PERCENTAGE = 70;

        /// <summary>
        /// Constant representing the maximum audio volume of a Barix AudioControl Exstreamer device.
        /// </summary>
        public const int DEFAULT_BARIX_VOLUME_MAXIMUM = 20;

        /// <summary>
        /// Constant representing the minimum audio volume of a Barix AudioControl Exstreamer device.
        /// </summary>
        public const int DEFAULT_BARIX_VOLUME_MINIMUM = 0;

        /// <summary>
        /// Constant integer value that represents the maximum volume percentage.
        /// </summary>
        public const int VOLUME_PERCENTAGE_MAXIMUM = 100;

        /// <summary>
        /// Constant integer value that represents the minimum volume percentage.
        /// </summary>
        public const int VOLUME_PERCENTAGE_MINIMUM = 0;

        /// <summary>
        /// Constant string value that represents the Volume Percentage Limit Control units.
        /// </summary>
        public const string VOLUME_PERCENTAGE_UNITS = " %";

        /// <summary>
        /// Constant representing the default upper limit to the audio volume that can be assigned to a Barix AudioControl Exstreamer device.
        /// </summary>
        private const int DEFAULT_VOLUME_LIMIT = 100;

        /// <summary>
        /// Constant representing the maximum number of stream sources that a Barix device may have configured
        /// </summary>
        public const int MAXIMUM_STREAM_SOURCES = 3;

        /// <summary>
        /// Constant representing the default time to reboot a device
        /// </summary>
        private const int BARIX_BOOT_TIME = 15000;

        /// <summary>
        /// Constant representing the default interval between status queries.
        /// </summary>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 5000;

        /// <summary>
        /// Constant representing the default socket send buffer size.
        /// </summary>
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Constant representing the default tick frequency of a volume control.
        /// </summary>
        private const int DEFAULT_FACTOR_TICK_FREQUENCY = 1;

        /// <summary>
        /// Constant representing the default small change of a volume control.
        /// </summary>
        private const int DEFAULT_FACTOR_SMALL_CHANGE = 1;

        /// <summary>
        /// Constant representing the default large change of a volume control.
        /// </summary>
        private const int DEFAULT_FACTOR_LARGE_CHANGE = 2;

        /// <summary>
        /// Constant representing the default increment of a volume control.
        /// </summary>
        private const int DEFAULT_FACTOR_INCREMENT = 1;

        /// <summary>
        /// Constant representing the default number of decimal places of a volume control.
        /// </summary>
        private const int DEFAULT_FACTOR_DECIMAL_PLACES = 0;


        /// <summary>
        /// Counts consecutive error replies. processReceivedMessage reconnects on the first and
        /// escalates to response-timeout handling on the second. Any successful reply clears it,
        /// and so does CloseConnection.
        /// </summary>
        private int errorRetryCount;
        /// <summary>
        /// Firmware family detected from the last discovery or status reply, and Unknown until one
        /// arrives. It appears in NotSupportedException messages and decides whether
        /// CloseConnection sends a feedback-off command.
        /// </summary>
        private ExstreamerFirmwareType exstreamerFirmware;

        /// <summary>
        /// Field representing the volume mute state of this device.
        /// </summary>
        private bool mute;

        /// <summary>
        /// Pending request to apply the default volume percentage. Only InitializeProperties clears
        /// it, so once SetDefaultVolume has run, every later false-to-true change of
        /// StartupComplete applies the default again.
        /// </summary>
        private bool setDefaultVolume;

        /// <summary>
        /// Device-side volume on the 0 to 20 scale. The default of 14 is 14/20 = 70 percent, which
        /// matches DEFAULT_BARIX_VOLUME_PERCENTAGE.
        /// </summary>
        private int volume;

        /// <summary>
        /// Software-side volume on the 0 to 100 scale. It is trimmed down whenever
        /// volumePercentageLimit is lowered below it.
        /// </summary>
        private double volumePercentage;

        /// <summary>
        /// Upper bound for VolumePercentage. The property setter saves each change to DataManager
        /// as the default limit.
        /// </summary>
        private int volumePercentageLimit;

        /// <summary>
        /// Last discovery result. StartupQuery replaces it with an empty instance without raising a
        /// change notification.
        /// </summary>
        private DiscoverType discovery;
        private int maximumStreamSourceCount;
        /// <summary>
        /// Configuration data, reset to an empty instance both on initialization and at each
        /// startup query.
        /// </summary>
        private ConfigureDataType configureData;

        private bool fastStart;

        /// <summary>
        /// HTTP client, which may be null. When it is null, the network getters return empty or
        /// unknown values, their setters do nothing, and the update methods throw
        /// NotSupportedException.
        /// </summary>
        private IBarixHttpClientDevice barixHttpClient;
        /// <summary>
        /// Delegates built once in InitializeProperties and reused, so the BarixHttpClient setter
        /// detaches exactly the handlers it attached.
        /// </summary>
        protected System.ComponentModel.PropertyChangedEventHandler eventHandlerHttpClientPropertyChange;
        private System.IO.ErrorEventHandler eventHandlerHttpWebRequestError;

        /// <summary>
        /// Current stream URLs, one entry per source in Url1, Url2, Url3 order. StartupQuery
        /// replaces the list instance, so a read-only view taken earlier keeps showing the old
        /// list.
        /// </summary>
        protected List<String> StreamSourceList;


        /// <summary>
        /// Occurs when the reset timer expires.
        /// </summary>
        public event System.Timers.ElapsedEventHandler ResetTimerEvent;

        /// <summary>
        /// Gets or sets the HTTP client used to read and change the Barix device configuration.
        /// </summary>
        [XmlIgnore()]
        protected IBarixHttpClientDevice BarixHttpClient {
            get {
                return this.barixHttpClient;
            }
            set {
                // The identity check keeps a reassignment of the same client from subscribing its
                // handlers twice.
                if (this.barixHttpClient != value) {

                    // Handlers are detached from the outgoing client before the swap, so it stops
                    // raising changes into this device.
                    if (this.barixHttpClient != null) {
                        this.barixHttpClient.PropertyChanged -= this.eventHandlerHttpClientPropertyChange;
                        this.barixHttpClient.HttpWebRequestError -= this.eventHandlerHttpWebRequestError;
                    }

                    this.barixHttpClient = value;

                    if (this.barixHttpClient != null) {
                        this.barixHttpClient.PropertyChanged += this.eventHandlerHttpClientPropertyChange;
                        this.barixHttpClient.HttpWebRequestError += this.eventHandlerHttpWebRequestError;
                    }
                }
            }
        }

        #region BarixControlDevice Properties

        /// <summary>
        /// Gets or sets the remote IP address.
        /// </summary>
        [XmlIgnore()]
        public override string RemoteIpAddress {
            get {
                return base.RemoteIpAddress;
            }
            set {
                // After the base stores the address, the HTTP client's endpoint gets the same
                // address so its web requests reach the same host.
                base.RemoteIpAddress = value;

                if (this.barixHttpClient != null) {
                    this.barixHttpClient.RemoteEndPoint.AddressString = value;
                }
            }
        }

        /// <summary>
        ///  Gets or sets the diagnostic web server TCP port number for the Barix Exstreamer device.
        /// </summary>
        [XmlElement("WebPagePort", IsNullable = true)]
        public override int WebPagePort {
            get {
                return base.WebPagePort;
            }
            set {
                // The web page port is also the HTTP client's endpoint port, so both change
                // together.
                base.WebPagePort = value;

                if (this.barixHttpClient != null) {
                    this.barixHttpClient.RemoteEndPoint.Port = value;
                }
            }
        }

        /// <summary>
        ///  Gets or sets the Barix Exstreamer device internal IP address.
        /// </summary>
        [XmlIgnore()]
        public string InternalIpAddress {
            get {
                // Without a client there is no known internal address, and an empty string is
                // returned rather than null. The setter is likewise ignored without a client.
                if (this.barixHttpClient == null) {
                    return string.Empty;
                }
                return this.barixHttpClient.OwnIpAddress;
            }
            protected set {
                if (this.barixHttpClient != null) {
                    this.barixHttpClient.OwnIpAddress = value;
                }
            }
        }

        /// <summary>
        ///  Gets or sets the Barix Exstreamer device subnet mask.
        /// </summary>
        [XmlIgnore()]
        public string SubnetMask {
            get {
                if (this.barixHttpClient == null) {
                    return string.Empty;
                }
                return this.barixHttpClient.Netmask;
            }
            protected set {
                if (this.barixHttpClient != null) {
                    this.barixHttpClient.Netmask = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        [XmlElement("Name", IsNullable = true)]
        public override string DeviceName {
            get {
                return base.DeviceName;
            }
            set {
                base.DeviceName = value;

                // The device name is also written as the client's DHCP host name, so the two stay
                // equal.
                if (this.barixHttpClient != null) {
                    this.barixHttpClient.DhcpHostName = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Barix Exstreamer device gateway IP address.
        /// </summary>
        [XmlIgnore()]
        public string IpGatewayAddress {
            get {
                if (this.barixHttpClient == null) {
                    return string.Empty;
                }
                return this.barixHttpClient.IpGatewayAddress;
            }
            protected set {
                if (this.barixHttpClient != null) {
                    this.barixHttpClient.IpGatewayAddress = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if the Exstreamer device uses a DHCP generated host IP address or a fixed configured IP address.
        /// </summary>
        [XmlIgnore()]
        public AddressConfigurationType DhcpConfiguration {
            get {
                // Reports unknown when no client exists, instead of throwing.
                if (this.barixHttpClient == null) {
                    return AddressConfigurationType.unknown;
                }
                return this.barixHttpClient.DhcpConfiguration;
            }
        }

        /// <summary>
        /// A different value is first applied by setDiscovery, which updates name, MAC address,
        /// version and web port, and only then is the notification raised. Listeners therefore see
        /// those derived values already updated.
        /// </summary>
        [XmlIgnore()]
        public DiscoverType Discovery {
            get {
                return this.discovery;
            }
            protected set {
                if (!this.discovery.Equals(value)) {
                    this.setDiscovery(value);
                    this.OnPropertyChanged("Discovery");
                }
            }
        }

        [XmlIgnore()]
        public ExstreamerFirmwareType ExstreamerFirmware {
            get {
                return this.exstreamerFirmware;
            }
            protected set {
                if (this.exstreamerFirmware != value) {
                    this.exstreamerFirmware = value;
                    this.OnPropertyChanged("ExstreamerFirmware");
                }
            }
        }

        /// <summary>
        /// Gets or sets the volume level that the Barix firmware sets for the device.
        /// Valid values are integers between 0 and 20.
        /// </summary>
        [XmlIgnore()]
        internal virtual int Volume {
            get {
                return this.volume;
            }
            set {
                if (this.volume != value) {
                    this.volume = value;
                    this.OnPropertyChanged("Volume");
                }
            }
        }

        /// <summary>
        /// Gets or sets the volume level that the base device software and Graphical User Interfaces maintains for the device.
        /// </summary>
        [XmlIgnore()]
        public virtual double VolumePercentage {
            get {
                return this.volumePercentage;
            }
            set {
                if (this.volumePercentage != value) {
                    this.volumePercentage = value;
                    this.OnPropertyChanged("VolumePercentage");
                }
            }
        }

        /// <summary>
        /// Lowering the limit below the current percentage trims the percentage first. For example,
        /// a limit of 50 with 70 percent set leaves 50 percent and raises a VolumePercentage
        /// notification before the limit's own.
        /// </summary>
        [XmlIgnore()]
        public int VolumePercentageLimit {
            get {
                return this.volumePercentageLimit;
            }
            set {
                if (this.volumePercentageLimit != value) {
                    this.volumePercentageLimit = value;

                    // Trim down the volume percentage if necessary.
                    if (this.VolumePercentage > this.volumePercentageLimit) {
                        this.VolumePercentage = this.volumePercentageLimit;
                    }

                    // Because the limit is saved here, the value that LoadOptionSettings reads
                    // from DataManager is written back and saved whenever it differs from the
                    // current limit.
                    DataManager.Instance.SettingDefaultVolumePercentageLimit = this.volumePercentageLimit;
                    DataManager.Instance.Save();

                    this.OnPropertyChanged("VolumePercentageLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the mute setting for this device.
        /// </summary>
        [XmlIgnore()]
        public virtual bool Mute {
            get {
                return this.mute;
            }
            set {
                if (this.mute != value) {
                    this.mute = value;
                    this.OnPropertyChanged("Mute");
                }
            }
        }

        /// <summary>
        /// Gets the flag indicating the volume control is enabled.
        /// </summary>
        [XmlIgnore()]
        public bool VolumeControlEnabled {
            // Volume controls are offered only while the control connection reports Connected.
            get {
                return this.ConnectionState == ConnectionStateType.Connected;
            }
        }

        [XmlIgnore()]
        public System.Collections.ObjectModel.ReadOnlyCollection<String> StreamSources {
            get {
                // Returns null rather than an empty view when no list exists. Otherwise it returns
                // a read-only wrapper over the live list, so later edits to that same list show
                // through.
                if (this.StreamSourceList == null) {
                    return null;
                }
                return this.StreamSourceList.AsReadOnly();
            }
        }

        [XmlIgnore()]
        public int MaximumStreamSourceCount {
            get {
                return this.maximumStreamSourceCount;
            }
            private set {
                if (this.maximumStreamSourceCount != value) {
                    this.maximumStreamSourceCount = value;
                    this.OnPropertyChanged("MaximumStreamSourceCount");
                }
            }
        }

        [XmlIgnore()]
        public int DeviceNameMaxLength {
            // A fixed limit that does not depend on firmware or connection state.
            get {
                return 15;
            }
        }

        [XmlIgnore()]
        public override bool StartupComplete {
            get {
                return base.StartupComplete;
            }
            protected set {
                // Only an actual change is traced and forwarded. When it turns true with a
                // default-volume request pending, SetDefaultVolume runs and sets VolumePercentage
                // to 70, because StartupComplete already reads true at that point.
                if (base.StartupComplete != value) {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + "::StartupComplete.set: " + value);
                    base.StartupComplete = value;

                    if (base.StartupComplete && this.setDefaultVolume) {
                        this.SetDefaultVolume();
                    }
                }
            }
        }

        [XmlIgnore()]
        public ConfigureDataType ConfigureData {
            get {
                return this.configureData;
            }
            protected set {
                // Raises ConfigureData only when the new value differs from the stored one.
                if (!this.configureData.Equals(value)) {
                    this.configureData = value;
                    this.OnPropertyChanged("ConfigureData");
                }
            }
        }

        [XmlIgnore()]
        public bool FastStart {
            get {
                return this.fastStart;
            }
            set {
                if (this.fastStart != value) {
                    this.fastStart = value;
                    this.OnPropertyChanged("FastStart");
                }
            }
        }

        #endregion BarixControlDevice Properties

        #region BarixControlDevice Public Functions

        /// <summary>
        /// Constructor
        /// </summary>
        public BarixControlDevice() {
            // Only traces. Unlike the copying constructor, it does not call InitializeProperties
            // itself.
            string methodName = "::BarixControlDevice()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BarixControlDevice(IAudioControllerDevice audioControllerDevice) {
            string methodName = "::BarixControlDevice(IAudioControllerDevice)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Initialization runs first, including LoadOptionSettings, so the copied values below
            // override both the built-in defaults and the persisted settings.
            this.InitializeProperties();

            this.RemoteIpAddress = audioControllerDevice.RemoteIpAddress;
            this.RemotePort = audioControllerDevice.RemotePort;
            this.RemoteEndPoint = audioControllerDevice.RemoteEndPoint;
            this.NetworkProtocol = audioControllerDevice.NetworkProtocol;
            this.MacAddress = audioControllerDevice.MacAddress;

            // Assigning through the property also repoints the HTTP client port if a client
            // exists.
            this.WebPagePort = audioControllerDevice.WebPagePort;

            this.SocketTimeOut = audioControllerDevice.SocketTimeOut;
            this.SendBufferSize = audioControllerDevice.SendBufferSize;
            this.DeviceDescription = audioControllerDevice.DeviceDescription;
            this.DeviceName = audioControllerDevice.DeviceName;
            this.DeviceResetTimerInterval = audioControllerDevice.DeviceResetTimerInterval;
            this.PowerState = audioControllerDevice.PowerState;
            this.ResponseTimeoutTimerInterval = audioControllerDevice.ResponseTimeoutTimerInterval;
            this.StatusTimerInterval = audioControllerDevice.StatusTimerInterval;

            this.ExstreamerFirmware = audioControllerDevice.ExstreamerFirmware;
            this.ConfigureData = audioControllerDevice.ConfigureData;
            this.FastStart = audioControllerDevice.FastStart;

            this.MaximumStreamSourceCount = audioControllerDevice.MaximumStreamSourceCount;
            // Mute is copied into the field directly, so no Mute notification is raised during
            // construction.
            this.mute = audioControllerDevice.Mute;
            // The list is sized to the copied maximum count and filled in the source device's
            // order.
            this.StreamSourceList = new List<String>(this.MaximumStreamSourceCount);
            foreach (String stream in audioControllerDevice.StreamSources) {
                this.StreamSourceList.Add(stream);
            }
        }

        public override void Dispose() {
            string methodName = "::Dispose";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The HTTP client is disposed and its reference dropped here, before the base releases
            // its own resources.
            if (this.barixHttpClient != null) {
                this.barixHttpClient.Dispose();
                this.barixHttpClient = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Load network initial settings and options/devices setup.  It sets 
        /// the initial control channel, stream channel, web channel and protocol setting.
        /// </summary>
        public override void LoadOptionSettings() {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName);

            try {
                // Base settings load first, and the configured defaults below then replace or
                // supplement them.
                base.LoadOptionSettings();

                // A name that is already present is kept. Only an empty name takes the configured
                // default.
                if (String.IsNullOrEmpty(this.DeviceName)) {
                    this.DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                // The built-in description set in InitializeProperties counts as unset, so it is
                // replaced by the configured default description.
                if (string.IsNullOrEmpty(this.DeviceDescription) || (this.DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)) {
                    this.DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }

                // Port, timeouts, retries, buffer size, status interval and web port are replaced
                // unconditionally by the configured defaults, overriding what InitializeProperties
                // assigned.
                this.RemotePort = DataManager.Instance.SettingDefaultControlPort;
                this.ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                this.ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                this.SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                this.SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                this.StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
                this.WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                string settingsNetworkProtocol = DataManager.Instance.SettingDefaultNetworkProtocolControl;
                // Goes through the VolumePercentageLimit setter. If the value changed, that setter
                // trims VolumePercentage and saves DataManager.
                this.VolumePercentageLimit = DataManager.Instance.SettingDefaultVolumePercentageLimit;
                NetworkProtocolType networkProtocol = NetworkProtocolType.TCP;
                // Parsing ignores case. On failure Enum.TryParse overwrites the out variable with
                // the enum's default value, so the TCP initializer above does not survive a failed
                // parse.
                if (!Enum.TryParse<NetworkProtocolType>(settingsNetworkProtocol, true, out networkProtocol)) {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": could not network protocol");
                }
                // RTP is not accepted for the control channel. It falls back to TCP, as does
                // unknown.
                if ((networkProtocol == NetworkProtocolType.unknown) || (networkProtocol == NetworkProtocolType.RTP)) {
                    networkProtocol = NetworkProtocolType.TCP;
                }
                this.NetworkProtocol = networkProtocol;
            }
            catch (Exception ex) {
                // Errors are traced and swallowed, so settings applied before the failing one stay
                // in effect.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": Error loading option settings: " + ex);
            }
        }

        /// <summary>
        /// Issues a device reset operation on the AudioStreamer device.
        /// </summary>
        public virtual void DeviceReset() {
        }

        /// <summary>
        /// Does nothing in this class. The status timer calls it, so periodic ticks send no query
        /// unless an override supplies one.
        /// </summary>
        public virtual void QueryVolume() {
        }

        /// <summary>
        /// Passes the three stream URLs to the HTTP client. The client's return value becomes
        /// DeviceResetInProgress, which ProcessReceivedMessage clears on the next reply to a
        /// non-user command.
        /// </summary>
        public virtual void UpdateStreamSourceList(string url1, string url2, string url3) {
            string methodName = "::UpdateStreamSourceList";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (this.barixHttpClient == null) {
                // The firmware name appears with underscores replaced by spaces; for example,
                // Standard_Firmware reads as "Standard Firmware".
                throw new NotSupportedException(className + methodName + ": not supported by " + this.ExstreamerFirmware.ToString().Replace('_', ' '));
            }

            this.DeviceResetInProgress = this.barixHttpClient.UpdateConfiguration(url1, url2, url3);
        }

        /// <summary>
        /// Network-only variant. It follows the same null-client rule and the same
        /// DeviceResetInProgress handling as UpdateStreamSourceList.
        /// </summary>
        public void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration) {
            string methodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (this.barixHttpClient == null) {
                throw new NotSupportedException(className + methodName + ": not supported by " + this.ExstreamerFirmware.ToString().Replace('_', ' '));
            }

            this.DeviceResetInProgress = this.barixHttpClient.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration);
        }

        /// <summary>
        /// Combined variant that sends the network settings, the web server port and the three
        /// stream URLs in one client call.
        /// </summary>
        public void UpdateConfiguration(string remoteIpAddress, string subnetMask, string deviceName, string ipGatewayAddress, AddressConfigurationType dhcpConfiguration, int webServerPort, string url1, string url2, string url3) {
            string methodName = "::UpdateConfiguration";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (this.barixHttpClient == null) {
                throw new NotSupportedException(className + methodName + ": not supported by " + this.ExstreamerFirmware.ToString().Replace('_', ' '));
            }

            this.DeviceResetInProgress = this.barixHttpClient.UpdateConfiguration(remoteIpAddress, subnetMask, deviceName, ipGatewayAddress, dhcpConfiguration, webServerPort, url1, url2, url3);
        }

        /// <summary>
        /// Sets the volume to the default volume for the Barix Exstreamer device.
        /// </summary>
        public void SetDefaultVolume() {
            string methodName = "::SetDefaultVolume";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The request is recorded even before startup, so the StartupComplete setter can apply
            // it later. If startup is already complete, the 70 percent default applies
            // immediately.
            this.setDefaultVolume = true;
            if (this.StartupComplete) {
                this.VolumePercentage = BarixControlDevice.DEFAULT_BARIX_VOLUME_PERCENTAGE;
            }
        }

        /// <summary>
        /// After the base reads the XML, the loaded remote address is copied into the HTTP client
        /// endpoint as well.
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName) {
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.ReadXml(reader, endElementName);


            if (this.barixHttpClient != null) {
                this.barixHttpClient.RemoteEndPoint.AddressString = this.RemoteIpAddress;
            }
        }

        /// <summary>
        /// Populates device settings for a device from the specified .Net object.
        /// </summary>
        /// <param name="hashtable"></param>
        public override void FromHashtable(Hashtable hashtable) {
            // Mirrors ReadXml: after the base fills the settings, the HTTP client endpoint is
            // resynchronized with the remote address.
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.FromHashtable(hashtable);

            if (this.barixHttpClient != null) {
                this.barixHttpClient.RemoteEndPoint.AddressString = this.RemoteIpAddress;
            }
        }

        protected override void InitializeProperties() {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            this.ReadXmlEndElementName = BarixControlDevice.className;
            // The handler delegates are created before any client can be assigned. The
            // BarixHttpClient setter subscribes whatever these fields hold, and subscribing a null
            // delegate attaches nothing.
            this.eventHandlerHttpClientPropertyChange = new System.ComponentModel.PropertyChangedEventHandler(this.BarixHttpClient_PropertyChanged);
            this.eventHandlerHttpWebRequestError = new System.IO.ErrorEventHandler(this.BarixHttpClient_HttpWebRequestError);

            this.exstreamerFirmware = ExstreamerFirmwareType.Unknown;
            this.discovery = new DiscoverType();
            this.StatusTimerInterval = BarixControlDevice.DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            this.DeviceDescription = BarixControlDevice.DEFAULT_DEVICE_DESCRIPTION;
            this.ResponseTimeoutRetriesDuringStartup = 3;
            this.ResponseTimeoutRetries = 3;
            // Fields are assigned directly, so no change notifications fire during initialization.
            // 14 on the 0 to 20 scale equals the 70 percent default.
            this.volume = DEFAULT_BARIX_VOLUME;
            this.volumePercentage = BarixControlDevice.DEFAULT_BARIX_VOLUME_PERCENTAGE;
            this.Mute = false;

            // The TCP control port set here is provisional. LoadOptionSettings at the end replaces
            // it with the configured default port.
            this.RemotePort = BarixControlDevice.BARIX_DEFAULT_TCP_CONTROL_PORT;
            this.volumePercentageLimit = BarixControlDevice.DEFAULT_VOLUME_LIMIT;
            this.DeviceResetTimerInterval = BarixControlDevice.BARIX_BOOT_TIME;

            this.MaximumStreamSourceCount = BarixControlDevice.MAXIMUM_STREAM_SOURCES;
            // Capacity is three, one slot per stream source.
            this.StreamSourceList = new List<string>(this.MaximumStreamSourceCount);
            this.setDefaultVolume = false;
            this.configureData = new ConfigureDataType();
            this.FastStart = false;

            this.errorRetryCount = 0;

            // Must stay last, because it overrides several of the defaults assigned above with
            // persisted settings.
            this.LoadOptionSettings();
        }

        protected override void CloseConnection(string reason) {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Shutdown steps run only on an open socket. Queued commands are discarded first so
            // none go out after them.
            if ((this.ControlSocket != null) && (this.ControlSocket.Connected)) {
                this.ClearTransmitQueue();
                // For standard firmware, a feedback-off command is written straight to the socket
                // before the base closes it. This bypasses the transmit queue that was just
                // cleared.
                if (this.ExstreamerFirmware == ExstreamerFirmwareType.Standard_Firmware) {
                    Protocol.Barix.BarixCommand prgFeedbackOff = new Protocol.Barix.Standard.Commands.PrgFeedbackOff();
                    this.ControlSocket.Write(prgFeedbackOff.Data, 0, prgFeedbackOff.DataLength);
                }
            }

            base.CloseConnection(reason);

            // The error count is cleared after the base close, so the next connection starts
            // without earlier errors.
            this.errorRetryCount = 0;
        }

        protected override void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e) {
            string methodName = "::OnDeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Only adds a trace; timeout handling itself stays with the base class.
            base.HandleControlPortResponseTimeout(e);
        }

        protected override void StartupQuery() {
            string methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Restarting the stopwatch marks the start of this startup attempt.
            this.RestartStartupQueryStopwatch();

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Start, 256, this.EndpointDescription + ": Initiating startup, Firmware: " + this.ExstreamerFirmware);

            // Cached device state returns to defaults through the fields, so no change
            // notifications fire. The discovery reply then rebuilds it.
            this.discovery = new DiscoverType();
            this.volume = DEFAULT_BARIX_VOLUME;
            this.volumePercentage = BarixControlDevice.DEFAULT_BARIX_VOLUME_PERCENTAGE;
            this.mute = false;
            this.StreamSourceList = new List<string>(this.MaximumStreamSourceCount);
            this.configureData = new ConfigureDataType();

            // The reply is handled in processReceivedMessage, which sets the firmware type and
            // StartupComplete.
            this.QueryDiscover();
        }

        protected override void OnDeviceMessageReceived(IDeviceMessage message) {
            string methodName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(IDeviceMessage message) {
            string methodName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.OnDeviceMessageSent(message);
        }

        protected override void ProcessReceivedMessage(IDeviceCommand command) {
            string methodName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The received-message notification is raised for every command before the type and
            // user-command checks, so listeners see replies even when they are not processed
            // further.
            this.OnDeviceMessageReceived(command.Response);

            BarixCommand barixCommand = command as BarixCommand;
            // Commands that are not Barix commands stop here after the trace.
            if (barixCommand == null) {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": barixCommand == null");
                return;
            }

            // Replies to user commands are only traced. They neither clear DeviceResetInProgress
            // nor change discovery state.
            if (command.IsUserCommand) {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": custom user command response received.");
            }
            else {
                // Any other reply shows the device is answering again, so a pending reset is
                // treated as finished.
                this.DeviceResetInProgress = false;

                if (command is BarixCommand) {
                    processReceivedMessage(barixCommand);
                }
                else {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": Response not handled: " + command.Message);
                }
            }
        }

        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e) {
            string methodName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Each status tick calls QueryVolume, so polling behavior depends entirely on that
            // method.
            this.QueryVolume();
        }

        protected override void HandleResetTimerElapsed(System.Timers.ElapsedEventArgs e) {
            string methodName = "::HandleResetTimerElapsed";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // A subscriber takes over reset handling completely. The base behavior runs only when
            // nothing is subscribed.
            if (this.ResetTimerEvent != null) {
                this.ResetTimerEvent(this, e);
            }
            else {
                base.HandleResetTimerElapsed(e);
            }
        }

        /// <summary>
        /// Queues a discover query to the device.
        /// </summary>
        protected void QueryDiscover() {
            string methodName = "::QueryDiscover";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The command is queued rather than written directly, so it goes out in order with
            // pending commands and its reply reaches ProcessReceivedMessage.
            BarixCommand barixCommand = new Protocol.Barix.Commands.Discover();
            this.AddCommandToTransmitQueue(barixCommand);
        }

        protected virtual void BarixHttpClient_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            string methodName = "::BarixHttpClient_PropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Client property names are translated into this device's names; for example, a
            // Netmask change raises SubnetMask. Names not listed are ignored.
            switch (e.PropertyName) {
                case "Url1":
                case "Url2":
                case "Url3":
                    // A change to any one of the three URLs rebuilds the whole list.
                    this.SetStreamSourceList();
                    break;

                case "OwnIpAddress":
                    this.OnPropertyChanged("InternalIpAddress");
                    break;

                case "Netmask":
                    this.OnPropertyChanged("SubnetMask");
                    break;

                case "IpGatewayAddress":
                    this.OnPropertyChanged("IpGatewayAddress");
                    break;

                case "DhcpConfiguration":
                    this.OnPropertyChanged("DhcpConfiguration");
                    break;
            }
        }

        protected void SetStreamSourceList() {
            string methodName = "::SetStreamSourceList";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Without a client, or when all three URLs are null, the list is left unchanged.
            if (this.BarixHttpClient == null) {
                return;
            }
            if ((this.BarixHttpClient.Url1 == null) && (this.BarixHttpClient.Url2 == null) && (this.BarixHttpClient.Url3 == null)) {
                return;
            }
            if (this.StreamSourceList == null) {
                this.StreamSourceList = new List<string>();
            }
            // The count test comes first, so the index reads run only on a three-item list. An
            // empty list fails that test and is refilled without indexing. With a list of a, b, c
            // and the client's Url2 now d, the second comparison differs and the list becomes a,
            // d, c with one notification. Identical values raise nothing.
            if ((this.StreamSourceList.Count != BarixControlDevice.MAXIMUM_STREAM_SOURCES) ||
                (this.StreamSourceList[0] != this.BarixHttpClient.Url1) || (this.StreamSourceList[1] != this.BarixHttpClient.Url2) || (this.StreamSourceList[2] != this.BarixHttpClient.Url3)) {
                this.StreamSourceList.Clear();
                // Null URLs are kept as null entries, so positions stay aligned with Url1 to Url3.
                this.StreamSourceList.Add(this.BarixHttpClient.Url1);
                this.StreamSourceList.Add(this.BarixHttpClient.Url2);
                this.StreamSourceList.Add(this.BarixHttpClient.Url3);
                this.OnPropertyChanged("StreamSources");
            }
        }

        protected virtual void BarixHttpClient_HttpWebRequestError(object sender, ErrorEventArgs e) {
            string methodName = "::BarixHttpClient_HttpWebRequestError";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // A null event argument still produces a notification, carrying a null exception.
            Exception ex = null;
            if (e != null) {
                ex = e.GetException();
            }
            // HTTP request failures are reported through the communication-timeout path as a
            // socket-open failure.
            this.OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure, this, ex));
        }

        #endregion BarixControlDevice Public Functions

        /// <summary>
        /// Processes a response from a Barix device.
        /// </summary>
        /// <param name="command">The command.</param>
        private void processReceivedMessage(BarixCommand command) {
            string methodName = "::processReceivedMessage(BarixCommand)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (command == null) {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": command == null");
                return;
            }

            string message;
            // Error replies never reach the discovery handling below.
            if (command.Error) {
                message = ": Error received in response to " + command.Message + " command... Reconnecting.";
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + message);
                // On the first consecutive error the count becomes 1 and the device reconnects. On
                // the second it becomes 2 and response-timeout handling runs with a
                // FormatException.
                this.errorRetryCount++;
                if (this.errorRetryCount > 1) {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.EndpointDescription + ": BarixCommand.Response.Error == true, giving up: " + command);
                    this.HandleControlPortResponseTimeout(new InterfaceTimeoutEventArgs(new FormatException()));
                }
                else {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, this.EndpointDescription + ": BarixCommand.Response.Error == true, retrying: " + command);
                    this.Reconnect();
                }

                return;
            }

            // A good reply resets the count, so only back-to-back errors escalate.
            this.errorRetryCount = 0;

            DeviceMessage responseMessage = command.Response;
            // A missing response is only traced. The Discover branch below then treats it like an
            // empty discovery.
            if (responseMessage == null) {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + ": response == null");
            }
            else {
                message = ": Response = " + responseMessage.Message;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + message);
            }

            if (command is Protocol.Barix.Commands.Discover) {
                Protocol.Barix.Responses.Discover discoverResponse = responseMessage as Protocol.Barix.Responses.Discover;
                // Without a firmware version the reply counts as no discovery: the firmware
                // becomes Unknown and StartupComplete keeps its current value.
                if ((discoverResponse == null) || discoverResponse.Discovery == null || String.IsNullOrEmpty(discoverResponse.Discovery.FirmwareVersion)) {
                    message = ": discoverResponse == null || discoverResponse.Discovery == null || String.IsNullOrEmpty(Discovery.FirmwareVersion) == true";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + methodName + message);

                    this.ExstreamerFirmware = ExstreamerFirmwareType.Unknown;
                }
                else {
                    // Assigning through the property runs setDiscovery before the firmware type is
                    // chosen, so name, MAC, version and web port are already updated.
                    this.Discovery = discoverResponse.Discovery;

                    // The firmware type string is matched exactly. Any string not listed,
                    // including an empty one, is treated as standard firmware.
                    if (Discovery.FirmwareType == "Streaming Client") {
                        this.ExstreamerFirmware = ExstreamerFirmwareType.Streaming_Client_Firmware;
                    }
                    else if (Discovery.FirmwareType == "TELVOTEC Custom Firmware") {
                        this.ExstreamerFirmware = ExstreamerFirmwareType.TELVOTEC_Custom_Firmware;
                    }
                    else if (Discovery.FirmwareType == "TELVOTEC Streaming Client Firmware") {
                        this.ExstreamerFirmware = ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware;
                    }
                    else {
                        this.ExstreamerFirmware = ExstreamerFirmwareType.Standard_Firmware;
                    }

                    // Startup is marked complete after classification, so a pending default volume
                    // is applied with the firmware type already set.
                    this.StartupComplete = true;
                }
            }
            else if (command is Protocol.Barix.SipClient.Commands.DeviceStatusQuery) {
                // A reply to the SIP client status query identifies SIP firmware and completes
                // startup without any discovery data.
                this.ExstreamerFirmware = ExstreamerFirmwareType.SIP_Client_Firmware;
                this.StartupComplete = true;
            }
            else {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + methodName + ": Response not handled: " + command.Message);
            }
        }

        private void setDiscovery(DiscoverType value) {
            string methodName = "::setDiscovery";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The value is stored before the null check, so a null discovery is kept but changes
            // nothing else.
            this.discovery = value;
            if (this.discovery == null) {
                return;
            }

            // Only non-empty discovered values overwrite the current ones, so partial replies keep
            // the earlier name, MAC address and version.
            if (!String.IsNullOrEmpty(this.discovery.DeviceName)) {
                this.DeviceName = this.discovery.DeviceName;
            }
            if (!String.IsNullOrEmpty(this.discovery.MacAddress)) {
                if (this.discovery.MacAddress != this.MacAddress) {
                    // The MAC address is stored with its colons removed.
                    this.MacAddress = this.discovery.MacAddress.Replace(":", "");
                }
            }
            if (!String.IsNullOrEmpty(this.discovery.FirmwareVersion)) {
                // When the firmware version reads B1.11 and a software string exists, that
                // software string becomes DeviceVersion. Otherwise the firmware version itself is
                // used.
                if ((this.discovery.FirmwareVersion == "B1.11") && !String.IsNullOrEmpty(this.discovery.Software)) {
                    this.DeviceVersion = this.discovery.Software;
                }
                else {
                    this.DeviceVersion = this.discovery.FirmwareVersion;
                }
            }
            // When the discovered address is present and differs from the remote address in use,
            // the web page port is set to the configured default. When it matches or is missing,
            // the port is set to 0. Either assignment also updates the HTTP client port.
            if ((this.Discovery != null) && (!String.IsNullOrEmpty(this.Discovery.IpAddress)) && (this.Discovery.IpAddress != this.RemoteIpAddress)) {
                this.WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;
            }
            else {
                this.WebPagePort = 0;
            }
        }

        /// <summary>
        /// Sets the remote end point and its address and port.
        /// </summary>
        /// <param name="value"></param>
        private void setRemoteEndPoint(NetworkDeviceEndPoint value) {
            string methodName = "::setRemoteEndPoint";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            string ipAddress = string.Empty;
            Int32 port = 0;
            if (value != null) {
                ipAddress = value.AddressString;
                port = value.Port;
            }
            if (base.RemoteEndPoint == null) {
                base.RemoteEndPoint = new NetworkDeviceEndPoint();
            }
            this.RemoteIpAddress = ipAddress;
            this.RemotePort = port;

            base.RemoteEndPoint = value;
        }


    }
}
