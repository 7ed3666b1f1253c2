/*
 * Drives a networked audio device running SIP client firmware, which has no volume or mute
 * control, so those members are fixed and ignore writes. Startup and every status-timer tick call
 * QueryDeviceInfo. QueryDeviceInfo queues a DeviceStatusQuery, but only once the firmware type has
 * been recognised as SIP client firmware, which happens when a Discover reply is processed. Each
 * response passes through ProcessReceivedMessage. It raises the message event, skips user commands
 * and responses that arrive while disconnected, and then dispatches by command type to one of two
 * private overloads. The status overload copies user id, SIP connection state and I/O bytes into
 * properties and marks startup complete. In UDP mode, property changes from the HTTP client
 * rebuild the network configuration and can also complete startup.
 */
using AudioStreamerLibrary.Protocol.Barix;
using AudioStreamerLibrary.Protocol.Barix.Commands;
using AudioStreamerLibrary.Protocol.Barix.SipClient.Commands;
using AudioStreamerLibrary.Protocol.Barix.SipClient.Responses;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using NAudio.Telvotec.Devices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;
using System.Xml.Serialization;
using Responses = AudioStreamerLibrary.Protocol.Barix.Responses;

namespace AudioStreamerLibrary.Devices
{
    /// <summary>
    /// The root element name is className, the same value assigned to ReadXmlEndElementName in
    /// InitializeProperties, so written and read XML agree on the element name.
    /// </summary>
    [XmlRoot(className)]
    internal sealed class BarixControllerSipClient : BarixControlDevice, IBarixControllerSipClient
    {
        #region Constructors

        public BarixControllerSipClient()
            : base()
        {
            string m = "::BarixControllerSipClient()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);
        }

        /// <summary>
        /// Passes the controller straight to the base constructor and only adds a trace.
        /// </summary>
        public BarixControllerSipClient(IAudioControllerDevice audioController)
            : base(audioController)
        {
            string m = "::BarixControllerSipClient(IAudioControllerDevice)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);
        }

        #endregion

        #region Class Constants

        internal const string className = "BarixControllerSipClient";

        public const string DEFAULT_DEVICE_DESCRIPTION = "Barix SIP Client Audio Control Device";

        private const int BARIX_BOOT_TIME = 10000;

        /// <summary>
        /// Status poll period in milliseconds: with 5000 the timer handler re-queries the device
        /// about every five seconds. It is assigned in InitializeProperties before the base
        /// initialisation runs.
        /// </summary>
        private const double DEFAULT_STATUS_TIMER_INTERVAL = 5000d; // milliseconds

        #endregion // Class Constants

        #region Properties

        #region Public

        /// <summary>
        /// Mute, Volume and VolumePercentage return constants and discard assigned values.
        /// XmlIgnore keeps them out of serialized settings.
        /// </summary>
        [XmlIgnore]
        public override bool Mute { get { return false; } set { } }

        [XmlIgnore]
        internal override int Volume { get { return 0; } set { } }

        [XmlIgnore]
        public override double VolumePercentage { get { return 0.0; } set { } }

        /// <summary>
        /// UserId, SipConnectionState and the I/O bytes are runtime state. They are written only
        /// from DeviceStatusQuery responses and reset in InitializeProperties, so they are excluded
        /// from XML.
        /// </summary>
        [XmlIgnore]
        public string UserId { get; private set; }

        [XmlIgnore]
        public BarixSipClientResponse.ConnectionStateType SipConnectionState { get; private set; }

        /// <summary>
        /// Inputs, Outputs and Relays are copied unchanged from the status response. Each starts at
        /// 0 until the first status reply arrives.
        /// </summary>
        [XmlIgnore]
        public byte Inputs { get; private set; }

        [XmlIgnore]
        public byte Outputs { get; private set; }

        [XmlIgnore]
        public byte Relays { get; private set; }

        #endregion // Public

        #endregion // Properties

        #region Methods

        #region Public

        /// <summary>
        /// Throws NotImplementedException after tracing, so any caller requesting a reset gets an
        /// exception.
        /// </summary>
        public override void DeviceReset()
        {
            string m = "::DeviceReset";
            Debugging.TRACE_EVENT(TraceEventType.Suspend, DEFAULT_SOCKET_SEND_BUFFER_SIZE, className + m);

            throw new NotImplementedException(className + m);
        }

        public override void QueryVolume()
        {
            string m = "::QueryVolume";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            throw new NotImplementedException(className + m);
        }
        
        /// <summary>
        /// Shared by StartupQuery and HandleStatusTimerElapsed, so startup and periodic polling
        /// send exactly the same request.
        /// </summary>
        public void QueryDeviceInfo()
        {
            string m = "::QueryDeviceInfo";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            // Firmware starts as Unknown after InitializeProperties. Until a Discover response
            // maps the firmware type to SIP client firmware, every call only logs a warning and
            // sends nothing.
            if (ExstreamerFirmware != ExstreamerFirmwareType.SIP_Client_Firmware)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m +
                    ": Command not supported by the following firmware: " +
                    ExstreamerFirmware.ToString());
                return;
            }

            // The command is queued rather than sent directly. Its reply returns later through
            // ProcessReceivedMessage as this same command object, with the parsed status fields
            // filled in.
            BarixCommand command = new DeviceStatusQuery();
            AddCommandToTransmitQueue(command);
        }

        #endregion // Public

        #region Internal

        /// <summary>
        /// Order matters here. Firmware and status interval are set before
        /// base.InitializeProperties so the base sees them. Description and response timeout are
        /// set afterwards, so they replace whatever the base assigned.
        /// </summary>
        protected override void InitializeProperties()
        {
            string m = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            ExstreamerFirmware = ExstreamerFirmwareType.Unknown;
            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // Uses the SIP-client flavour of the HTTP client. Its property changes are handled by
            // BarixHttpClient_PropertyChanged below.
            BarixHttpClient = new BarixHttpClientSipClient();

            UserId = String.Empty;
            SipConnectionState = BarixSipClientResponse.ConnectionStateType.unknown;
            Inputs = 0x00;
            Outputs = 0x00;
            Relays = 0x00;

            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Restarts the startup stopwatch before issuing the first status query, so the measured
        /// startup time includes the wait for that reply.
        /// </summary>
        protected override void StartupQuery()
        {
            string m = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            RestartStartupQueryStopwatch();

            string location = ": Initiating startup for the " + DeviceDescription + " at " + RemoteIpAddress + ":" + RemotePort.ToString() +
                ", Firmware: " + ExstreamerFirmware.ToString();
            Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.DEVICE_STARTUP_EVENT_ID, className + m + location);

            QueryDeviceInfo();
        }

        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string m = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            QueryDeviceInfo();
        }

        /// <summary>
        /// Responses that are not BarixCommand instances are only logged. Every other response is
        /// reported to listeners before any filtering.
        /// </summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string m = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            BarixCommand barixCommand = command as BarixCommand;
            if (barixCommand == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + ": barixCommand == null");
                return;
            }

            // Raised first so subscribers see every response, including user commands and replies
            // that arrive while disconnected, neither of which changes device state.
            OnDeviceMessageReceived(barixCommand.Response);

            if (barixCommand.IsUserCommand == true)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + m + ": custom user command response received.");
                return;
            }

            // While disconnected, replies are not applied, so stale responses cannot mark startup
            // complete or overwrite status.
            if (NotConnected == true)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + ": response received while NotConnected == true");
                return;
            }

            // Any applied response clears the reset-in-progress flag, whatever command it answers.
            DeviceResetInProgress = false;

            // The cast makes the compiler pick the BarixSipClientCommand overload, which handles
            // status replies. Every other BarixCommand goes to the general overload, which handles
            // Discover.
            if (barixCommand is BarixSipClientCommand)
                processReceivedMessage(barixCommand as BarixSipClientCommand);
            else if (barixCommand != null)
                processReceivedMessage(barixCommand);
            else
            {
                string location = ": Response not handled: " + barixCommand.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location);
            }

            // Passing null is, by the PropertyChangedEventArgs convention, a signal that any
            // property may have changed, since one response can update several properties at once.
            OnPropertyChanged(null);
        }

        protected override void BarixHttpClient_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string m = "::BarixHttpClient_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            if (BarixHttpClient == null) return;

            // Only in UDP mode is the HTTP client's data turned into ConfigureData and mirrored
            // into the address, netmask, name and gateway properties.
            if (NetworkProtocol == NetworkProtocolType.UDP)
            {
                ConfigureData = new ConfigureDataType(BarixHttpClient.DhcpHostName, BarixHttpClient.OwnIpAddress,
                    BarixHttpClient.IpGatewayAddress, BarixHttpClient.Netmask, BarixHttpClient.WebServerPort, BarixHttpClient.Url1,
                    BarixHttpClient.Url2, BarixHttpClient.Url3);

                InternalIpAddress = ConfigureData.IpAddress;
                SubnetMask = ConfigureData.Netmask;
                DeviceName = ConfigureData.DhcpHostName;
                IpGatewayAddress = ConfigureData.IpGatewayAddress;

                // In UDP mode, HTTP configuration data alone completes startup, even before any
                // status reply.
                if (StartupComplete == false)
                    StartupComplete = true;
            }

            // The base handler runs last, so it sees the values just derived here.
            base.BarixHttpClient_PropertyChanged(sender, e);
        }

        #endregion // Internal

        #region Private

        /// <summary>
        /// Handles non-SIP commands. The only one acted on is Discover, which decides the firmware
        /// type and so whether status polling can send anything.
        /// </summary>
        private void processReceivedMessage(BarixCommand command)
        {
            string m = "::processReceivedMessage(BarixCommand)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + ": command == null");
                return;
            }

            // An error reply triggers Reconnect and leaves all state untouched.
            if (command.Error == true)
            {
                string location = ": Error received in response to " + command.Message + " command... Reconnecting.";
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location);

                Reconnect();
                return;
            }
            
            DeviceMessage response = command.Response;

            string location2 = ": Response = " + response.Message;
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + m + location2);

            if (command is Discover)
            {
                Responses.Discover discover = response as Responses.Discover;
                if (discover != null)
                    Discovery = discover.Discovery;
                else
                {
                    location2 = ": discover == null";
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location2);
                }

                // With no discovery data or an empty firmware version, firmware reverts to Unknown
                // and the transmit buffer is cleared, dropping queued commands. QueryDeviceInfo
                // then stays silent until a later Discover succeeds.
                if (Discovery == null || String.IsNullOrEmpty(Discovery.FirmwareVersion))
                {
                    location2 = ": Discovery == null || String.IsNullOrEmpty(Discovery.FirmwareVersion) == true: response = " + response.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location2);

                    ExstreamerFirmware = ExstreamerFirmwareType.Unknown;
                    ClearTransmitBuffer();
                }
                else
                {
                    // Each matching branch writes ExstreamerFirmware only when it differs from the
                    // current value. For example, a reply naming the SIP client firmware sets
                    // SIP_Client_Firmware, after which the next poll queues a DeviceStatusQuery.
                    if (Discovery.FirmwareType == "Streaming Client")
                    {
                        if (ExstreamerFirmware != ExstreamerFirmwareType.Streaming_Client_Firmware)
                            ExstreamerFirmware = ExstreamerFirmwareType.Streaming_Client_Firmware;
                    }
                    else if (Discovery.FirmwareType == "TELVOTEC Custom Firmware")
                    {
                        // The custom firmware type is only logged and leaves the current firmware
                        // value unchanged.
                        location2 = ": FirmwareType == DiscoverType.FIRMWARE_TYPE_TELVOTEC_CUSTOM";
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location2);
                    }
                    else if (Discovery.FirmwareType == "TELVOTEC Streaming Client Firmware")
                    {
                        if (ExstreamerFirmware != ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware)
                            ExstreamerFirmware = ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware;
                    }
                    else if (Discovery.FirmwareType == "Barix SIP Client")
                    {
                        if (ExstreamerFirmware != ExstreamerFirmwareType.SIP_Client_Firmware)
                            ExstreamerFirmware = ExstreamerFirmwareType.SIP_Client_Firmware;
                    }
                    else
                    {
                        // Any unrecognised firmware type string is treated like standard firmware:
                        // it is logged and the current value is kept.
                        location2 = ": FirmwareType == DiscoverType.FIRMWARE_TYPE_BARIX_STANDARD";
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location2);
                    }
                }
            }
            else
            {
                location2 = ": Response not handled: " + command.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location2);
            }
        }

        /// <summary>
        /// Handles SIP-client commands. Only DeviceStatusQuery replies update state; any other
        /// reply is logged.
        /// </summary>
        private void processReceivedMessage(BarixSipClientCommand command)
        {
            string m = "::processReceivedMessage(BarixStreamingClientCommand)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CONSTRUCTOR_EVENT_ID, className + m);

            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + ": command == null");
                return;
            }

            if (command is DeviceStatusQuery)
            {
                // The parsed status values live on the command object itself, so they are copied
                // straight from it rather than from a separate response object.
                DeviceStatusQuery status = command as DeviceStatusQuery;
                
                UserId = status.UserId;
                SipConnectionState = status.ConnectionState;
                Inputs = status.Inputs;
                Outputs = status.Outputs;
                Relays = status.Relays;

                // The first applied status reply completes startup. Later replies only refresh the
                // status properties.
                if (StartupComplete == false)
                    StartupComplete = true;
            }
            else
            {
                string location = ": Response not handled: " + command.Response.Message;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.RESPONSE_EVENT_ID, className + m + location);
            }
        }

        #endregion // Private

        #endregion // Methods
    }
}
