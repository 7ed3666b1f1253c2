/*
 * Drives a Barix device running the custom firmware over its line-command protocol. Each public
 * method queues one command object on the base class's transmit queue, and every reply comes back
 * through ProcessReceivedMessage. That method copies the reply's values into the cached status,
 * volume, pin levels and FTP settings, then raises property-change events by name. StartupQuery
 * issues the first reads, and the volume reply sets StartupComplete; only after that does setting
 * VolumePercentage send anything to the device. The status timer then polls the state and the two
 * inputs.
 */
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Protocol.Barix.Custom;
using AudioStreamerLibrary.Protocol.Barix.Custom.Commands;
using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;
using System.Timers;
using System.Xml.Serialization;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// Controller of a Barix device running the custom firmware. It speaks the firmware's line
    /// commands (AudioStreamerLibrary.Protocol.Barix.Custom.Commands) on the control port: on
    /// startup it reads the configuration, the state, the volume and the digital I/O, and the
    /// status timer keeps the state and the inputs current.
    /// </summary>
    internal sealed class BarixControllerCustomTelvotecFirmware : BarixControlDevice, IBarixControllerCustomTelvotecFirmware
    {
        #region Constructors

        public BarixControllerCustomTelvotecFirmware()
            : base()
        {
            string m = "::BarixControllerCustomTelvotecFirmware()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);
        }

        public BarixControllerCustomTelvotecFirmware(IAudioControllerDevice audioController)
            : base(audioController)
        {
            string m = "::BarixControllerCustomTelvotecFirmware(IAudioControllerDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);
        }

        #endregion

        #region Class Constants

        /// <summary>
        /// Also used as ReadXmlEndElementName in InitializeProperties, so changing it changes the
        /// XML end element the reader expects.
        /// </summary>
        internal const string className = "BarixControllerCustomTelvotecFirmware";

        public const string DEFAULT_DEVICE_DESCRIPTION = "Barix Custom Firmware Audio Control Device";

        #endregion // Class Constants

        #region Properties

        /// <summary>
        /// PIO11 and PIO17 are input levels, true when the device reports high; they change only
        /// through GetDigitalInput replies.
        /// </summary>
        [XmlIgnore]
        public bool PIO11 { get; private set; }

        [XmlIgnore]
        public bool PIO17 { get; private set; }

        /// <summary>
        /// PIO29 and PIO30 are output levels set through setOutput from both GetDigitalOutput and
        /// SetDigitalOutput replies, so they follow what the device reports rather than what was
        /// requested.
        /// </summary>
        [XmlIgnore]
        public bool PIO29 { get; private set; }

        [XmlIgnore]
        public bool PIO30 { get; private set; }

        [XmlIgnore]
        public BarixCustomFirmwareStatus Status { get; private set; }

        [XmlIgnore]
        public bool UsbDeviceConnected { get; private set; }

        [XmlIgnore]
        public string AdditionalStatus { get; private set; }

        [XmlIgnore]
        public BarixFtpServerType BarixFtpServer { get; private set; }

        /// <summary>
        /// Setting the volume sends it to the device; the reply's level updates it again.
        /// </summary>
        [XmlIgnore]
        public override double VolumePercentage
        {
            get { return base.VolumePercentage; }
            set
            {
                // Clamps to 0 and to the smaller of VolumePercentageLimit and
                // VOLUME_PERCENTAGE_MAXIMUM; for example -5 becomes 0, and a value above the limit
                // becomes the limit.
                double percentage = Math.Max(0, Math.Min(Math.Min(value, VolumePercentageLimit), VOLUME_PERCENTAGE_MAXIMUM));
                base.VolumePercentage = percentage;
                // Before startup completes the value is only stored; the startup volume reply then
                // overwrites it with the device's level.
                if (StartupComplete)
                {
                    // Converts percent to device steps with a floating-point division, then
                    // Math.Round to even; for example, if a step were 5 percent, 47 would give 9.4
                    // and send 9.
                    AddCommandToTransmitQueue(new SetVolume((int)Math.Round(percentage / BarixStandardCommandSteps)));
                }
            }
        }

        /// <summary>
        /// Volume percent per device volume step.
        /// </summary>
        private const int BarixStandardCommandSteps = Protocol.Barix.Standard.Commands.BarixStandardCommand.BARIX_PERCENT_INCREMENTS_PER_STEP;

        #endregion // Properties

        #region Methods

        #region Public

        public override void DeviceReset()
        {
            string m = "::DeviceReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            AddCommandToTransmitQueue(new Reset());
            // Set after the command is queued; ProcessReceivedMessage clears it on the next reply
            // that is neither a user command nor received while disconnected.
            DeviceResetInProgress = true;
        }

        public override void QueryVolume()
        {
            AddCommandToTransmitQueue(new GetVolume());
        }

        public void Update(string file)
        {
            AddCommandToTransmitQueue(new Update(file));
        }

        public void StopPlayback(string file)
        {
            AddCommandToTransmitQueue(new StopPlayback(file));
        }

        public void StartPlayback(string file)
        {
            AddCommandToTransmitQueue(new StartPlayback(file));
        }

        public void EraseUsbContents(string file)
        {
            AddCommandToTransmitQueue(new EraseUsbContents(file));
        }

        public void ShowStatus()
        {
            AddCommandToTransmitQueue(new ShowStatus());
        }

        public void InactivityTimeout(int timeout)
        {
            AddCommandToTransmitQueue(new InactivityTimeout(timeout));
        }

        public void SetFtpServer(string url, string userName, string password, string folder)
        {
            AddCommandToTransmitQueue(new SetFtpServer(url, userName, password, folder));
        }

        public void SetAudioStreamSource(string sourceAddress, int port, BarixCustomFirmwareStreamPriority priority)
        {
            AddCommandToTransmitQueue(new SetAudioStreamSource(sourceAddress, port, priority));
        }

        public void ListAudioSources()
        {
            AddCommandToTransmitQueue(new ListAudioSources());
        }

        public void GetDigitalOutput(BarixCustomFirmwareDigitalOutput outputNumber)
        {
            AddCommandToTransmitQueue(new GetDigitalOutput(outputNumber));
        }

        public void GetDigitalInput(BarixCustomFirmwareDigitalInput inputNumber)
        {
            AddCommandToTransmitQueue(new GetDigitalInput(inputNumber));
        }

        public void SetDigitalOutput(BarixCustomFirmwareDigitalOutput outputNumber, bool value)
        {
            AddCommandToTransmitQueue(new SetDigitalOutput(outputNumber, value ? BarixCustomFirmwareDigitalOutputState.high : BarixCustomFirmwareDigitalOutputState.low));
        }

        public void UdpControlInterfaceLogout()
        {
            AddCommandToTransmitQueue(new UdpControlInterfaceLogout());
        }

        /// <summary>
        /// The amplifier is reset with the device.
        /// </summary>
        public void ResetAmplifier()
        {
            DeviceReset();
        }

        #endregion // Public

        #region Internal

        protected override void InitializeProperties()
        {
            string m = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            ExstreamerFirmware = ExstreamerFirmwareType.Unknown;
            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            // The properties assigned after this call replace any value the base initialisation
            // gives them.
            base.InitializeProperties();

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
            // The HTTP client is replaced by the custom firmware's variant, so status-page parsing
            // follows that firmware's format.
            BarixHttpClient = new BarixHttpClientCustomTelvotecFirmware();

            Status = BarixCustomFirmwareStatus.idle;
            AdditionalStatus = string.Empty;
            BarixFtpServer = new BarixFtpServerType();

            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Reads the configuration, the state, the volume and the digital I/O; the volume reply,
        /// which comes after the configuration and the state, completes the startup.
        /// </summary>
        protected override void StartupQuery()
        {
            string m = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            RestartStartupQueryStopwatch();

            AddCommandToTransmitQueue(new GetConfig());
            ShowStatus();
            QueryVolume();
            GetDigitalInput(BarixCustomFirmwareDigitalInput.PIO11);
            GetDigitalInput(BarixCustomFirmwareDigitalInput.PIO17);
            // The outputs are read only here; the status timer does not poll them.
            GetDigitalOutput(BarixCustomFirmwareDigitalOutput.PIO29);
            GetDigitalOutput(BarixCustomFirmwareDigitalOutput.PIO30);
        }

        /// <summary>
        /// Runs at StatusTimerInterval, set to DEFAULT_STATUS_TIMER_INTERVAL in
        /// InitializeProperties; it re-reads only the state and inputs PIO11 and PIO17.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            ShowStatus();
            GetDigitalInput(BarixCustomFirmwareDigitalInput.PIO11);
            GetDigitalInput(BarixCustomFirmwareDigitalInput.PIO17);
        }

        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string m = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            BarixCustomCommand barixCommand = command as BarixCustomCommand;
            // Replies that are not custom-firmware commands are left entirely to the base class.
            if (barixCommand == null)
            {
                base.ProcessReceivedMessage(command);
                return;
            }

            // Every custom reply is forwarded as a device message, including error replies and
            // user commands.
            OnDeviceMessageReceived(barixCommand.Response);

            // User commands and replies received while disconnected stop here, after forwarding:
            // no cached state changes and the reset flag stays as it is.
            if (barixCommand.IsUserCommand || NotConnected)
            {
                return;
            }

            // Any other reply, an error reply included, ends a pending reset.
            DeviceResetInProgress = false;

            // An error reply is logged only; no state changes and no property events are raised.
            if (barixCommand.Error)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + ": error reply: " + barixCommand.Message);
                return;
            }

            // Starts empty, so reply types without a branch below, and the volume reply, raise no
            // property events.
            string[] changed = new string[0];
            if (barixCommand is GetConfig)
            {
                GetConfig config = (GetConfig)barixCommand;
                ConfigureData = new ConfigureDataType(config.DhcpHostName, config.IpAddress, config.DefaultGateway, config.Netmask,
                    config.WebServerPort, config.Url1, config.Url2, config.Url3);
                // The stream sources are the set URLs, in order, as the streaming client keeps them;
                // the list is filled before it replaces the old one, which a group may be reading.
                System.Collections.Generic.List<string> sources = new System.Collections.Generic.List<string>();
                // Keeps order and drops null or empty entries; for example Url1 "a", Url2 "", Url3
                // "c" gives ["a", "c"].
                foreach (string url in new[] { config.Url1, config.Url2, config.Url3 })
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        sources.Add(url);
                    }
                }
                StreamSourceList = sources;
                changed = new[] { "StreamSources" };
            }
            else if (barixCommand is ShowStatus)
            {
                ShowStatus status = (ShowStatus)barixCommand;
                Status = status.Status;
                UsbDeviceConnected = status.UsbDeviceConnected;
                AdditionalStatus = status.AdditionalStatus;
                changed = new[] { "Status", "UsbDeviceConnected", "AdditionalStatus" };
            }
            else if (barixCommand is GetVolume)
            {
                GetVolume volume = (GetVolume)barixCommand;
                // Uses the base setters, bypassing this class's VolumePercentage override, so the
                // device's own level is stored without queuing a SetVolume back to it.
                base.Volume = volume.Volume;
                base.VolumePercentage = volume.VolumePercentage;
                // Only the first volume reply completes startup; later ones just update the level.
                if (!StartupComplete)
                {
                    StartupComplete = true;
                }
            }
            else if (barixCommand is GetDigitalInput)
            {
                GetDigitalInput input = (GetDigitalInput)barixCommand;
                // The input level is compared against the output-state enum's high value.
                bool high = input.InputLevel == BarixCustomFirmwareDigitalOutputState.high;
                // The enum name, such as "PIO11", matches the property name, so the event names
                // the changed property.
                changed = new[] { input.InputNumber.ToString() };
                // Any input other than PIO11 is stored as PIO17.
                if (input.InputNumber == BarixCustomFirmwareDigitalInput.PIO11)
                {
                    PIO11 = high;
                }
                else
                {
                    PIO17 = high;
                }
            }
            else if (barixCommand is GetDigitalOutput)
            {
                GetDigitalOutput output = (GetDigitalOutput)barixCommand;
                setOutput(output.OutputNumber, output.OutputLevel);
                changed = new[] { output.OutputNumber.ToString() };
            }
            else if (barixCommand is SetDigitalOutput)
            {
                SetDigitalOutput output = (SetDigitalOutput)barixCommand;
                setOutput(output.OutputNumber, output.OutputLevel);
                changed = new[] { output.OutputNumber.ToString() };
            }
            else if (barixCommand is SetFtpServer)
            {
                SetFtpServer ftp = (SetFtpServer)barixCommand;
                // Replaces the whole FTP settings object with the values carried by the reply.
                BarixFtpServer = new BarixFtpServerType(ftp.Url, ftp.UserName, ftp.Password, ftp.Folder);
                changed = new[] { "BarixFtpServer" };
            }

            // Each changed property is raised by its name, as the streaming device forwards them.
            foreach (string name in changed)
            {
                OnPropertyChanged(name);
            }
        }

        #endregion // Internal

        #region Private

        /// <summary>
        /// True when the level is high; any output number other than PIO29 is stored as PIO30.
        /// </summary>
        private void setOutput(BarixCustomFirmwareDigitalOutput outputNumber, BarixCustomFirmwareDigitalOutputState level)
        {
            bool high = level == BarixCustomFirmwareDigitalOutputState.high;
            if (outputNumber == BarixCustomFirmwareDigitalOutput.PIO29)
            {
                PIO29 = high;
            }
            else
            {
                PIO30 = high;
            }
        }

        #endregion // Private

        #endregion // Methods
    }
}
