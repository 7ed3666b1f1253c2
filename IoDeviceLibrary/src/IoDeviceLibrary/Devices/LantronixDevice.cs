/*
 * Runs a device's text setup menu over a terminal connection. It waits for the startup prompt,
 * enters setup mode, and parses the menu listing into Setup, Server, Security, Expert and two
 * SerialPortChannel objects. It can also walk one menu section prompt by prompt to type in new
 * values. Received text is collected in receivedData and routed by LantronixState; inside a
 * section a second per-section state tracks which prompt comes next. Public Change*Setup methods
 * need setup_mode, store a copy of the wanted values in a pending field and send the section's
 * menu digit. The parse*Response methods answer each prompt from that copy and then let the menu
 * be redisplayed and parsed again.
 */
#define TRACE
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using IoDeviceLibrary.Protocol.Lantronix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Properties filled from the device's menu listing are marked XmlIgnore. The only values this
    /// class adds to XML itself are the two login strings written in WriteXml and read back in
    /// ParseXml.
    /// </summary>
    [XmlRoot("LantronixDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class LantronixDevice : TerminalInterfaceDevice, ISerialPortServerDevice, IIoDevice
    {
        /// <summary>
        /// Prefix of every trace message, combined with a per-method modName such as "::ParseXml".
        /// </summary>
        private const string className = "LantronixDevice";

        public const string DEFAULT_DEVICE_DESCRIPTION = "Lantronix";
        public const int DEFAULT_WEB_APP_PORT = 8063;

        private const int DEFAULT_COM1_CONTROL_PORT = 10001;
        private const int DEFAULT_COM2_CONTROL_PORT = 10002;
        public const int DEFAULT_TELNET_PORT = 9999;

        private const string DEFAULT_LOGIN_USERNAME = "";
        private const string DEFAULT_LOGIN_PASSWORD = "";

        private const int DEFAULT_BOOTUP_TIME = 5000;
        /// <summary>
        /// Pause in milliseconds passed to Thread.Sleep before most terminal writes. One dotted
        /// address typed as four fields, each followed by Enter, costs 8 × 200 = 1600 ms of
        /// sleeping on the calling thread.
        /// </summary>
        private const int DEFAULT_RESPONSE_DELAY = 200;
        /// <summary>
        /// A carriage return on its own. It confirms a typed value, or gets the menu to show itself
        /// again.
        /// </summary>
        private const string PRESS_ENTER = "\r";

        /// <summary>
        /// Element and key names shared by WriteXml, ParseXml, ToHashtable and FromHashtable. The
        /// XmlElement attributes on LoginUsername and LoginPassword repeat the same literals, so
        /// renaming one side alone breaks reading stored data.
        /// </summary>
        private const string XML_LoginUsername = "Username";
        private const string XML_LoginPassword = "Password";

        /// <summary>
        /// Always holds two entries once InitializeProperties or OpenConnection has run. Index 0 is
        /// channel 1 and index 1 is channel 2, which is why callers subtract one from a channel
        /// number.
        /// </summary>
        private List<SerialPortChannel> serialPortChannel;

        /// <summary>
        /// Terminal text gathered across calls to ProcessReceivedTerminalData. A prompt split over
        /// several received chunks is still found once the rest arrives, because the buffer is
        /// cleared only after a prompt has been matched and handled.
        /// </summary>
        private StringBuilder receivedData;

        /// <summary>
        /// Top-level position in the menu dialogue. ProcessReceivedTerminalData switches on it, and
        /// the public change methods only start when it is setup_mode.
        /// </summary>
        private LantronixStateType lantronixState;
        private LantronixVersionType lantronixVersion;

        private string loginUsername;
        private string loginPassword;

        private Setup setup;
        private Server server;
        private Expert expert;
        private Security security;

        /// <summary>
        /// Per-section prompt positions, meaningful only while LantronixState is the matching
        /// *_setup value. Each enum's first member is 0, so an untouched field already points at
        /// the section's first prompt. OpenConnection and CloseConnection set them back to it
        /// explicitly.
        /// </summary>
        private ServerResponseStateType serverResponseState;
        private SecurityResponseStateType securityResponseState;
        private ExpertResponseStateType expertResponseState;
        private ChannelResponseStateType channelResponseState;

        /// <summary>
        /// Values waiting to be typed into the device, each a copy made by a public Change*Setup
        /// method. When a section's parser finds its pending field null, it abandons the section
        /// and asks for the menu again instead of answering prompts.
        /// </summary>
        private Server pendingServerConfiguration;
        private Expert pendingExpertConfiguration;
        private Security pendingSecurityConfiguration;
        private SerialPortChannel pendingSerialPortChannelConfiguration;

        /// <summary>
        /// LantronixStateType enumeration property.  Extends interface.
        /// </summary>
        [XmlIgnore]
        public LantronixStateType LantronixState
        {
            get { return this.lantronixState; }
            set
            {
                // The change event and traces fire only when the value actually differs, so
                // setting the current state again is silent.
                if (this.lantronixState != value)
                {
                    // The getter still returns the old state at this point, so entering setup_mode
                    // logs the state being left before the trace below logs the new one.
                    if (value == LantronixStateType.setup_mode)
                        Debugging.TRACE_EVENT(TraceEventType.Critical, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                EndpointDescription + ": " + className + "::" + "LantronixState" + ".set: " + LantronixState.ToString());

                    this.lantronixState = value;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    EndpointDescription + ": " + className + "::" + "LantronixState" + ".set: " + LantronixState.ToString());
                    OnPropertyChanged("LantronixState");
                }
            }
        }


        /// <summary>
        /// LantronixVersionType enumeration property.  Extends interface.
        /// </summary>
        [XmlIgnore]
        public LantronixVersionType LantronixVersion
        {
            get { return this.lantronixVersion; }
            protected set
            {
                // Only this class and derived classes set the version. parseSetupModeResponse sets
                // it from the banner it finds, and InitializeProperties resets it to unknown.
                if (this.lantronixVersion != value)
                {
                    this.lantronixVersion = value;
                    OnPropertyChanged("LantronixVersion");
                }
            }
        }

        /// <summary>
        /// 'Username' XML property.
        /// </summary>
        [XmlElement("Username", IsNullable = true)]
        public string LoginUsername
        {
            get { return this.loginUsername; }
            set
            {
                // Plain string comparison, so null and empty count as different values and each
                // raises its own change event.
                if (loginUsername != value)
                {
                    loginUsername = value;
                    OnPropertyChanged("LoginUsername");
                }
            }
        }

        /// <summary>
        /// 'Password' XML property.
        /// </summary>
        [XmlElement("Password", IsNullable = true)]
        public string LoginPassword
        {
            get { return this.loginPassword; }
            set
            {
                if (loginPassword != value)
                {
                    loginPassword = value;
                    OnPropertyChanged("LoginPassword");
                }
            }
        }

        [XmlIgnore]
        public AddressConfigurationType DhcpConfiguration
        {
            get
            {
                // Server is normally never null after InitializeProperties. The null branches
                // still give callers unknown or an empty string instead of an exception.
                if (Server == null)
                    return AddressConfigurationType.unknown;
                else
                    return Server.DhcpConfiguration;
            }
        }

        [XmlIgnore]
        public string SubnetMask
        {
            get
            {
                if (Server == null)
                    return string.Empty;
                else
                    return Server.Netmask;
            }
        }

        [XmlIgnore]
        public Setup Setup
        {
            get { return this.setup; }
            protected set
            {
                // Equals is called on the current field, so the field must already hold an object.
                // InitializeProperties assigns all four configuration objects directly before any
                // setter is used.
                if (this.setup.Equals(value) == false)
                {
                    this.setup = value;
                    OnPropertyChanged("Setup");
                }
            }
        }

        [XmlIgnore]
        public Server Server
        {
            get { return this.server; }
            protected set
            {
                if (this.server.Equals(value) == false)
                {
                    this.server = value;
                    OnPropertyChanged("Server");
                }
            }
        }

        [XmlIgnore]
        public Expert Expert
        {
            get { return this.expert; }
            protected set
            {
                if (this.expert.Equals(value) == false)
                {
                    this.expert = value;
                    OnPropertyChanged("Expert");
                }
            }
        }

        [XmlIgnore]
        public Security Security
        {
            get { return this.security; }
            protected set
            {
                if (this.security.Equals(value) == false)
                {
                    this.security = value;
                    OnPropertyChanged("Security");
                }
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<SerialPortChannel> SerialPortChannel
        {
            // AsReadOnly wraps the list that exists at call time. OpenConnection replaces the
            // list, so a wrapper taken before a reconnect keeps showing the old channel objects.
            get { return this.serialPortChannel.AsReadOnly(); }
        }

        public LantronixDevice()
        {
            string modName = "::LantronixDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);
        }

        public override void LoadOptionSettings()
        {
            string modName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            try
            {
                // A name that is already set is kept; only a missing one is taken from the
                // DataManager defaults.
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                // A description still equal to the built-in DEFAULT_DEVICE_DESCRIPTION is treated
                // as unset, so the configured default replaces it. Any other custom text is kept.
                if (string.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }

                // These three values are overwritten every time, replacing anything loaded
                // earlier. InitializeProperties calls this method last, so these defaults win over
                // its own constant defaults.
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
                LoginPassword = DataManager.Instance.SettingDefaultPassword;
                LoginUsername = DataManager.Instance.SettingDefaultUserName;
            }
            catch (Exception ex)
            {
                // The exception is traced and swallowed. Assignments made before the failing one
                // stay in effect.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            string modName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Adds only the trace. The text comes entirely from the base class.
            return base.ToString();
        }

        public void ChangeServerSetup(string ipAddress, string gateway, string subnet)
        {
            string modName = "::ChangeServerSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // The copy starts from the last parsed Server, so every field except the three changed
            // here is sent back with the value the device last reported.
            Server server = new Server(Server);
            server.Gateway = gateway;
            server.IpAddress = ipAddress;
            server.Netmask = subnet;

            ChangeServerSetup(server);
        }

        public void ChangeServerSetup(Server serverSetup)
        {
            string modName = "::ChangeServerSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // The menu accepts a section choice only at its main prompt. In any other state the
            // request is dropped and any leftover pending server values are discarded.
            if (LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                pendingServerConfiguration = null;
                return;
            }

            if (serverSetup == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "null serverSetup");
                pendingServerConfiguration = null;
                return;
            }

            if (string.IsNullOrEmpty(serverSetup.IpAddress))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "null or empty IP address.");
                // An empty or malformed address is replaced here, and the command is still sent
                // with the rest of the configuration.
                serverSetup.IpAddress = "0.0.0.0";
            }
            else
            {
                // Only the number of dot-separated parts is checked, not their contents. For
                // example, "1.2.3" splits into 3 parts and is replaced, while any four parts pass
                // and are typed in as they are.
                string[] ipAddress = serverSetup.IpAddress.Split('.');
                if (ipAddress.Length != 4)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "invalid IP address format: " + serverSetup.IpAddress);
                    serverSetup.IpAddress = "0.0.0.0";
                }
            }

            // Storing a copy means edits the caller makes to serverSetup after this call do not
            // change what parseServerResponse later types.
            pendingServerConfiguration = new Server(serverSetup);
            // The protected overload checks setup_mode again, then sets server_setup and sends the
            // menu digit. When it has done so, the replies are routed to parseServerResponse.
            ChangeServerSetup();
            // If the state is not server_setup after the call, the section was not entered. The
            // pending values are dropped so they cannot be applied later by mistake.
            if (LantronixState != LantronixStateType.server_setup)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                    className + modName + ": " + "LantronixState != LantronixStateType.server_setup");
                pendingServerConfiguration = null;
                return;
            }
        }

        public void ChangeChannelSetup(int channelNumber, string baudRate, int portNumber)
        {
            string modName = "::ChangeChannelSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Checked before indexing the list, so a bad number raises ArgumentOutOfRangeException
            // here rather than an index error.
            if ((channelNumber < 1) || (channelNumber > 2))
            {
                throw new ArgumentOutOfRangeException(className + modName);
            }

            // The copy starts from the last parsed channel. For example, channelNumber 2 reads
            // index 1, and only baud rate and port number change.
            SerialPortChannel channelSetup = new SerialPortChannel(SerialPortChannel[channelNumber - 1]);
            channelSetup.Baudrate = baudRate;
            channelSetup.Port = portNumber;

            ChangeChannelSetup(channelNumber, channelSetup);
        }

        public void ChangeChannelSetup(int channelNumber, SerialPortChannel serialPortChannelSetup)
        {
            string modName = "::ChangeChannelSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Same rule as the other sections: no setup_mode, no change. The pending channel
            // values are cleared.
            if (LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                pendingSerialPortChannelConfiguration = null;
                return;
            }

            if (serialPortChannelSetup == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "null serialPortChannelSetup");
                pendingServerConfiguration = null;
                return;
            }

            // Checked after the state and null guards, so an out-of-range channel throws only when
            // the device is in setup_mode and a setup object was given.
            if ((channelNumber < 1) || (channelNumber > 2))
            {
                throw new ArgumentOutOfRangeException(className + modName);
            }

            // Copy taken so later caller edits do not affect the values typed at each channel
            // prompt.
            pendingSerialPortChannelConfiguration = new SerialPortChannel(serialPortChannelSetup);
            // Sends the channel number as the menu digit. If the state did not become
            // channel_setup, the pending copy is dropped below.
            ChangeChannelSetup(channelNumber);
            if (LantronixState != LantronixStateType.channel_setup)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.waiting_for_channel_setup");
                pendingSerialPortChannelConfiguration = null;
                return;
            }
        }

        public void ChangeExpertSetup(int tcpKeepAlive, bool disableMonitorModeAtBootup, int httpPortNumber)
        {
            string modName = "::ChangeExpertSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Starts from the last parsed Expert, so ARP cache timeout and the other fields keep
            // their device values.
            Expert expert = new Expert(Expert);
            expert.HttpPortNumber = httpPortNumber;
            // Stored as an enabled flag, the opposite of the argument. For example,
            // disableMonitorModeAtBootup true stores false.
            expert.MonitorModeAtBootupEnabled = !disableMonitorModeAtBootup;
            // Kept as text. The 0–65 range check happens only when the keepalive prompt is
            // answered in parseExpertResponse.
            expert.TcpKeepalive = tcpKeepAlive.ToString();

            ChangeExpertSetup(expert);
        }

        public void ChangeExpertSetup(Expert expertSetup)
        {
            string modName = "::ChangeExpertSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Expert changes also start only from the main menu prompt.
            if (LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                pendingExpertConfiguration = null;
                return;
            }

            if (expertSetup == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "null expertSetup");
                pendingServerConfiguration = null;
                return;
            }

            // Copy stored so caller edits after this call cannot change the typed values.
            pendingExpertConfiguration = new Expert(expertSetup);
            // Enters the expert section if still in setup_mode. A state other than expert_setup
            // afterwards means it did not start, and the pending copy is dropped.
            ChangeExpertSetup();
            if (LantronixState != LantronixStateType.expert_setup)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.expert_setup");
                pendingExpertConfiguration = null;
                return;
            }

        }

        public void ChangeSecuritySetup(bool echoEnabled, bool enhancedPasswordEnabled, bool telnetSetupEnabled, bool webServerEnabled)
        {
            string modName = "::ChangeSecuritySetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Starts from the last parsed Security, so SNMP, community name, TFTP and Port 77FEh
            // keep their device values; only the four flags given here change.
            Security security = new Security(Security);
            security.EchoEnabled = echoEnabled;
            security.EnhancedPasswordEnabled = enhancedPasswordEnabled;
            security.TelnetSetupEnabled = telnetSetupEnabled;
            security.WebServerEnabled = webServerEnabled;

            ChangeSecuritySetup(security);
        }

        public void ChangeSecuritySetup(Security securitySetup)
        {
            string modName = "::ChangeSecuritySetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Security changes also require the main menu prompt.
            if (LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                pendingSecurityConfiguration = null;
                return;
            }

            if (securitySetup == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "null securitySetup");
                pendingServerConfiguration = null;
                return;
            }

            // Copy stored so parseSecurityResponse types exactly these values.
            pendingSecurityConfiguration = new Security(securitySetup);
            // Enters the security section if still in setup_mode. Any state other than
            // security_setup afterwards drops the pending copy.
            ChangeSecuritySetup();
            if (LantronixState != LantronixStateType.security_setup)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_INVALID_PARAMETER_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.security_setup");
                pendingSecurityConfiguration = null;
                return;
            }
        }

        public void RestoreFactoryDefaults()
        {
            string modName = "::RestoreFactoryDefaults";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Like the other menu actions, this only runs at the main menu prompt.
            if (LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                return;
            }

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            // waiting_to_press_enter makes the next "Your choice ?" send Enter again. The menu
            // that follows is then parsed anew, so the reset values show up in the configuration
            // properties.
            LantronixState = LantronixStateType.waiting_to_press_enter;
            WriteTerminalData("7");

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData(PRESS_ENTER);
        }

        public void ExitWithoutSaving()
        {
            string modName = "::ExitWithoutSaving";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Only meaningful at the main menu prompt.
            if (LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                return;
            }

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            // In this state ProcessReceivedTerminalData waits for "exiting without save !" and
            // then closes the connection itself.
            LantronixState = LantronixStateType.exit_without_saving;
            WriteTerminalData("8");

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData(PRESS_ENTER);
        }

        public void SaveAndExit()
        {
            string modName = "::SaveAndExit";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Saving is only offered from the main menu prompt.
            if (LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                return;
            }

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);

            // In this state ProcessReceivedTerminalData waits for "Parameters stored ..." and then
            // closes the connection with reason "save and exit".
            LantronixState = LantronixStateType.save_and_exit;
            WriteTerminalData("9");

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData(PRESS_ENTER);
        }

        public override void WriteXml(XmlWriter writer)
        {
            string modName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // write the base properties
            base.WriteXml(writer);

            // Written after the base properties. ParseXml reads the same element names, and
            // anything it does not recognise goes to the base parser.
            WriteString(writer, XML_LoginUsername, LoginUsername);
            WriteString(writer, XML_LoginPassword, LoginPassword);
        }

        protected override void InitializeProperties()
        {
            string modName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Set before the base initialisation runs. LoadOptionSettings at the end of this
            // method replaces it with the configured default.
            this.StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            // Marks this device as the Lantronix entry of SerialPortServerTypes for the base
            // class.
            this.InterfaceDeviceType = SerialPortServerTypes.Lantronix.ToString();

            // get the default settings
            if (string.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // Passed through the properties, so change events fire. LoadOptionSettings below
            // overwrites both again.
            LoginUsername = DEFAULT_LOGIN_USERNAME;
            LoginPassword = DEFAULT_LOGIN_PASSWORD;

            // Fields are assigned directly, without change events, because the property setters
            // call Equals on the current field and would fail while it is still null.
            setup = new Setup();
            server = new Server();
            expert = new Expert();
            security = new Security();
            serialPortChannel = new List<SerialPortChannel>(2);
            serialPortChannel.Add(new SerialPortChannel());
            serialPortChannel.Add(new SerialPortChannel());

            receivedData = new StringBuilder();
            // Assigned to the field directly so no trace or change event is raised during
            // construction.
            lantronixState = LantronixStateType.waiting_to_press_enter;

            pendingServerConfiguration = null;
            pendingExpertConfiguration = null;
            pendingSecurityConfiguration = null;
            pendingSerialPortChannelConfiguration = null;

            // Reset through the property, so a change event fires if a version was known before.
            LantronixVersion = LantronixVersionType.unknown;

            // Runs last, so the DataManager defaults win over the constant defaults set above.
            LoadOptionSettings();
        }

        protected override void OpenConnection()
        {
            string modName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // With StartupComplete false, ProcessReceivedTerminalData only looks for the startup
            // prompt until it appears.
            StartupComplete = false;
            LantronixState = LantronixStateType.waiting_to_press_enter;
            // Every section sub-state goes back to its first prompt, so a section left half-way in
            // a previous session starts over.
            serverResponseState = ServerResponseStateType.waiting_for_ip_address;
            securityResponseState = SecurityResponseStateType.waiting_for_disable_snmp;
            expertResponseState = ExpertResponseStateType.waiting_for_tcp_keepalive_time;
            channelResponseState = ChannelResponseStateType.waiting_for_baudrate;

            // Replaced through the properties, so subscribers hear of a change unless the old
            // object already equals a new empty one.
            Setup = new Setup();
            Server = new Server();
            Expert = new Expert();
            Security = new Security();
            // A fresh two-entry list, announced with its own change event because the list has no
            // setter.
            serialPortChannel = new List<SerialPortChannel>(2);
            serialPortChannel.Add(new SerialPortChannel());
            serialPortChannel.Add(new SerialPortChannel());
            OnPropertyChanged("SerialPortChannel");
            receivedData.Clear();

            pendingServerConfiguration = null;
            pendingExpertConfiguration = null;
            pendingSecurityConfiguration = null;
            pendingSerialPortChannelConfiguration = null;

            // The base call comes last, so the cleared state and buffer are in place before
            // whatever the base connection starts.
            base.OpenConnection();
        }

        protected override void CloseConnection(string reason)
        {
            string modName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // The base closes first; the dialogue state is reset afterwards. This method is also
            // called from ProcessReceivedTerminalData when the device confirms an exit.
            base.CloseConnection(reason);

            LantronixState = LantronixStateType.waiting_to_press_enter;
            serverResponseState = ServerResponseStateType.waiting_for_ip_address;
            securityResponseState = SecurityResponseStateType.waiting_for_disable_snmp;
            expertResponseState = ExpertResponseStateType.waiting_for_tcp_keepalive_time;
            channelResponseState = ChannelResponseStateType.waiting_for_baudrate;

            pendingExpertConfiguration = null;
            pendingSecurityConfiguration = null;
            pendingSerialPortChannelConfiguration = null;
            pendingServerConfiguration = null;

            // Guarded because the buffer exists only after InitializeProperties has run.
            if (receivedData != null)
                receivedData.Clear();
        }

        protected void ChangeServerSetup()
        {
            string modName = "::ChangeServerSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            if (this.LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                return;
            }

            // The state is set before anything is written, so the first reply from the section is
            // already routed to parseServerResponse.
            this.LantronixState = LantronixStateType.server_setup;

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData("0");

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData(PRESS_ENTER);
        }

        protected void ChangeChannelSetup(int channelNumber)
        {
            string modName = "::ChangeChannelSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            if (this.LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                return;
            }

            // Unlike the public overloads, a bad channel here is only traced, and the state stays
            // setup_mode.
            if ((channelNumber < 1) || (channelNumber > 2))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "invalid channel number: " + channelNumber.ToString());
                return;
            }

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            this.LantronixState = LantronixStateType.channel_setup;
            // The channel number itself is the menu digit. For example, channel 1 sends "1" and
            // then Enter.
            WriteTerminalData(channelNumber.ToString());

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData(PRESS_ENTER);
        }

        protected void ChangeExpertSetup()
        {
            string modName = "::ChangeExpertSetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            if (this.LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                return;
            }

            // Waits, switches to expert_setup, then sends menu digit "5" and Enter.
            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            this.LantronixState = LantronixStateType.expert_setup;
            WriteTerminalData("5");

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData(PRESS_ENTER);
        }

        protected void ChangeSecuritySetup()
        {
            string modName = "::ChangeSecuritySetup";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            if (this.LantronixState != LantronixStateType.setup_mode)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)IoTraceEvents.IO_DEVICE_LIBRARY_PROGRAMMING_ERROR_MSG,
                            className + modName + ": " + "LantronixState != LantronixStateType.setup_mode");
                return;
            }

            // Sends menu digit "6", then switches to security_setup and confirms with Enter.
            WriteTerminalData("6");
            this.LantronixState = LantronixStateType.security_setup;

            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
            WriteTerminalData(PRESS_ENTER);
        }

        protected override void ProcessReceivedTerminalData(string terminalData)
        {
            string modName = "::ProcessReceivedTerminalData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // The new text is appended, and every check below looks at the whole accumulated
            // buffer, not just this chunk.
            receivedData.Append(terminalData);
            string content = receivedData.ToString();

            // Until the startup prompt is seen, only that prompt and the time-out marker are
            // looked for.
            if (StartupComplete == false)
            {
                // Seeing the startup prompt answers it with Enter and moves straight to
                // waiting_for_your_choice. The buffer is kept, so the banner is still in it when
                // the menu listing arrives.
                if (content.Contains("Press Enter for Setup Mode"))
                {
                    StartupComplete = true;
                    LantronixState = LantronixStateType.waiting_for_your_choice;
                    WriteTerminalData(PRESS_ENTER);
                }

                // Only traced. The buffer keeps growing, and startup still completes if the prompt
                // shows up later.
                if (content.Contains("?!?"))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_TIMEOUT_MSG,
                        className + modName + ": " +
                        "time-out: " + content);
                }
            }
            else
            {
                switch (this.LantronixState)
                {
                    // After a section or reset ends, the first "Your choice ?" is answered with
                    // Enter. This makes the device print the full menu again for the next state.
                    case LantronixStateType.waiting_to_press_enter:
                        {
                            if (content.Contains("Your choice ?"))
                            {
                                LantronixState = LantronixStateType.waiting_for_your_choice;
                                OnTerminalDataReceived(content);
                                receivedData.Clear();
                                WriteTerminalData(PRESS_ENTER);
                            }
                        }
                        break;
                    case LantronixStateType.waiting_for_your_choice:
                        {
                            // The full menu listing ends with "Your choice ?". It is parsed into
                            // the configuration properties, and after a one-second pause the
                            // device counts as idle in setup_mode.
                            if (content.Contains("Your choice ?"))
                            {
                                parseSetupModeResponse(content);
                                OnTerminalDataReceived(content);
                                System.Threading.Thread.Sleep(1000);
                                LantronixState = LantronixStateType.setup_mode;
                                receivedData.Clear();
                            }
                        }
                        break;
                    // Inside a section, each chunk goes to that section's parser, which decides
                    // which prompt it is waiting for.
                    case LantronixStateType.channel_setup:
                        {
                            parseChannelResponse(content);
                        }
                        break;

                    case LantronixStateType.expert_setup:
                        {
                            parseExpertResponse(content);
                        }
                        break;
                    case LantronixStateType.security_setup:
                        {
                            parseSecurityResponse(content);
                        }
                        break;
                    case LantronixStateType.server_setup:
                        {
                            parseServerResponse(content);
                        }
                        break;
                    // Idle: nothing is sent. The text stays in receivedData and becomes part of
                    // the next match once a section starts.
                    case LantronixStateType.setup_mode:
                        {
                        }
                        break;

                    case LantronixStateType.exit_without_saving:
                        {
                            // The connection closes only once the confirmation text has arrived.
                            // Until then the state stays exit_without_saving.
                            if (content.Contains("exiting without save !"))
                            {
                                OnTerminalDataReceived(content);
                                CloseConnection("exiting without save");
                            }
                        }
                        break;
                    case LantronixStateType.save_and_exit:
                        {
                            // As with exiting, closing waits for the device to confirm that
                            // parameters were stored.
                            if (content.Contains("Parameters stored ..."))
                            {
                                OnTerminalDataReceived(content);
                                CloseConnection("save and exit");
                            }
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// The base handling always runs. Only an idle device in setup_mode is then asked to
        /// reprint its menu, so the configuration is re-parsed on each timer tick.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string modName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_TIMEOUT_MSG,
                            className + modName);

            base.HandleStatusTimerElapsed(e);

            if (this.LantronixState != LantronixStateType.setup_mode)
            {
                return;
            }

            // back to the login prompt...
            LantronixState = LantronixStateType.waiting_for_your_choice;
            WriteTerminalData(PRESS_ENTER);
        }

        protected override void ParseXml(XmlReader reader)
        {
            string modName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Only the two login elements are handled here. Every other element name goes to the
            // base parser.
            switch (reader.Name)
            {
                case XML_LoginUsername:     // User Name
                    {
                        LoginUsername = GetXmlText(reader);
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)IoTraceEvents.IO_DEVICE_LIBRARY_SERIALIZABLE_PROPERTIES,
                        className + modName + ": " + reader.Name + ": " + LoginUsername);
                    }
                    break;

                case XML_LoginPassword:     // Login Password
                    {
                        LoginPassword = GetXmlText(reader);
                        // The password is read like the username, but the trace shows a fixed mask
                        // instead of the value.
                        Debugging.TRACE_EVENT(TraceEventType.Information, (int)IoTraceEvents.IO_DEVICE_LIBRARY_SERIALIZABLE_PROPERTIES,
                        className + modName + ": " + reader.Name + ": " + "********");
                    }
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string modName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Hashtable.Add throws if the key is already present, so the base call must not store
            // "Username" or "Password" itself.
            base.ToHashtable(hashtable);

            hashtable.Add(XML_LoginUsername, LoginUsername);
            hashtable.Add(XML_LoginPassword, LoginPassword);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string modName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // The key is cast to string, so a non-string key throws InvalidCastException. A null
            // value casts to a null string.
            string name = (string)entry.Key;

            switch (name)
            {
                case XML_LoginUsername:
                    LoginUsername = (string)entry.Value;
                    break;

                case XML_LoginPassword:
                    LoginPassword = (string)entry.Value;
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        private void parseSetupModeResponse(string data)
        {
            string modName = "::parseSetupModeResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Each section search begins where the previous one matched, so the sections are found
            // in listing order.
            int startIndex = 0;

            // Which banner is found sets LantronixVersion. The parsers use that version to choose
            // the prompt order. If neither banner appears, the version and Setup stay as they were
            // and all searches start at 0.
            string uds200String = "\r\n*** Lantronix Universal Device Server ***\r\n";
            int index = data.IndexOf(uds200String, startIndex);
            if (index >= 0)
            {
                LantronixVersion = LantronixVersionType.UDS200;
                startIndex = index;

                Setup s = new Setup();
                s.UpdateProperties(data);
                Setup = s;
            }
            else
            {
                uds200String = "*** Lantronix UDS2100 Device Server ***\r\n";
                index = data.IndexOf(uds200String, startIndex);
                if (index >= 0)
                {
                    LantronixVersion = LantronixVersionType.UDS2100;
                    startIndex = index;

                    Setup s = new Setup();
                    s.UpdateProperties(data);
                    Setup = s;
                }
            }

            // These checks use index > 0, unlike the banner checks, so a header at position 0 is
            // ignored.
            uds200String = "\n\n*** basic parameters \n\r";
            index = data.IndexOf(uds200String, startIndex);
            if (index > 0)
            {
                startIndex = index;

                Server s = new Server();
                // Server, Security and Expert each get the text from their header to the end of
                // the buffer, not just their own section.
                s.UpdateProperties(data.Substring(index));
                Server = s;
            }

            uds200String = "\n*** Security\r";
            index = data.IndexOf(uds200String, startIndex);
            if (index > 0)
            {
                startIndex = index;

                Security s = new Security();
                s.UpdateProperties(data.Substring(index));
                Security = s;
            }

            uds200String = "\n*** Channel 1\n\r";
            index = data.IndexOf(uds200String, startIndex);
            if (index > 0)
            {
                startIndex = index;
                // The channel 1 text starts just after its header. The header is 16 characters
                // long, so a header found at 300 gives text starting at 316.
                index += uds200String.Length;

                uds200String = "\n*** Channel 2\n\r";
                // Channel 2 is searched from the channel 1 header onward, and channel 1's text
                // runs up to, but not including, the channel 2 header.
                int index2 = data.IndexOf(uds200String, startIndex);
                if (index2 > 0)
                {
                    bool configChanged = false;
                    startIndex = index2;

                    SerialPortChannel s = new SerialPortChannel();
                    s.UpdateProperties(data.Substring(index, index2 - index));
                    // A channel entry is replaced only when the parsed one differs, and one flag
                    // records whether either channel changed.
                    if (this.serialPortChannel[0].Equals(s) == false)
                    {
                        this.serialPortChannel[0] = s;
                        configChanged = true;
                    }

                    // Channel 2's text runs from just after its header up to the Expert header.
                    // Without an Expert header, channel 2 is left unchanged.
                    index = index2 + uds200String.Length;
                    uds200String = "\n*** Expert\r";
                    index2 = data.IndexOf(uds200String, startIndex);
                    if (index2 > 0)
                    {
                        startIndex = index2;

                        SerialPortChannel x = new SerialPortChannel();
                        x.UpdateProperties(data.Substring(index, index2 - index));
                        if (this.serialPortChannel[1].Equals(x) == false)
                        {
                            this.serialPortChannel[1] = x;
                            configChanged = true;
                        }
                    }

                    // One change event covers both channels.
                    if (configChanged == true)
                    {
                        OnPropertyChanged("SerialPortChannel");
                    }
                }
            }

            // After the channel block, startIndex already points at the Expert header, so this
            // search finds it again at the same position.
            uds200String = "\n*** Expert\r";
            index = data.IndexOf(uds200String, startIndex);
            if (index > 0)
            {
                startIndex = index;

                Expert s = new Expert();
                s.UpdateProperties(data.Substring(index));
                Expert = s;
            }
        }

        private void parseChannelResponse(string data)
        {
            string modName = "::parseChannelResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // Without pending values the section is left without typing anything. The sub-state is
            // reset, and Enter is sent so the menu is listed and parsed again.
            if (pendingSerialPortChannelConfiguration == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                className + modName);

                channelResponseState = ChannelResponseStateType.waiting_for_baudrate;
                LantronixState = LantronixStateType.waiting_for_your_choice;
                WriteTerminalData(PRESS_ENTER);
                receivedData.Clear();
                return;
            }

            // Each case waits for its prompt text in the accumulated buffer. On a match it
            // advances the sub-state, raises the received text, clears the buffer and types the
            // answer; without a match it does nothing, and more text is awaited.
            switch (this.channelResponseState)
            {
                case ChannelResponseStateType.waiting_for_baudrate:
                    // The sub-state is advanced before any write, so a fast reply to this answer
                    // is matched against the next prompt.
                    if (data.Contains("Baudrate ("))
                    {
                        channelResponseState = ChannelResponseStateType.waiting_for_if_mode;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.Baudrate);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_if_mode:
                    if (data.Contains("I/F Mode ("))
                    {
                        channelResponseState = ChannelResponseStateType.waiting_for_flow;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.IfMode);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_flow:
                    if (data.Contains("Flow ("))
                    {
                        channelResponseState = ChannelResponseStateType.waiting_port_no;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.Flow);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_port_no:
                    if (data.Contains("Port No ("))
                    {
                        channelResponseState = ChannelResponseStateType.waiting_connect_mode;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.Port.ToString());
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_connect_mode:
                    if (data.Contains("ConnectMode ("))
                    {
                        // Only the UDS2100 version is expected to show the two modem-related
                        // prompts after ConnectMode. Other versions go straight to the
                        // auto-increment prompt.
                        if (this.LantronixVersion == LantronixVersionType.UDS2100)
                        {
                            channelResponseState = ChannelResponseStateType.waiting_send_3pluses_in_modem_mode;
                        }
                        else // not supported
                        {
                            channelResponseState = ChannelResponseStateType.waiting_auto_increment_source_port;
                        }
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.ConnectMode);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_send_3pluses_in_modem_mode:
                    // Answered with a bare Enter; no value from the pending configuration is typed
                    // here.
                    if (data.Contains("Send '+++' in Modem Mode  ("))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "Send '+++' in Modem Mode not supported");       // not supported

                        channelResponseState = ChannelResponseStateType.waiting_show_ip_addr_after_ring;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_show_ip_addr_after_ring:
                    // Also answered with a bare Enter, then the auto-increment prompt is expected.
                    if (data.Contains("Show IP addr after 'RING'  ("))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                                className + modName + ": " +
                                                "Show IP addr after 'RING' not supported");       // not supported

                        channelResponseState = ChannelResponseStateType.waiting_auto_increment_source_port;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_auto_increment_source_port:
                    // Answered with a single "y" or "n" and no Enter.
                    if (data.Contains("Auto increment source port  ("))
                    {
                        channelResponseState = ChannelResponseStateType.waiting_for_remote_ip_address;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        if (pendingSerialPortChannelConfiguration.AutoIncrementSourcePort == true)
                        {
                            WriteTerminalData("y");
                        }
                        else
                        {
                            WriteTerminalData("n");
                        }
                    }
                    break;
                case ChannelResponseStateType.waiting_for_remote_ip_address:
                    if (data.Contains("Remote IP Address : ("))
                    {
                        this.channelResponseState = ChannelResponseStateType.waiting_for_remote_port;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        if (string.IsNullOrEmpty(pendingSerialPortChannelConfiguration.RemoteIpAdr))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                            className + modName + ": " +
                            "invalid IP address format: " + pendingSerialPortChannelConfiguration.RemoteIpAdr);
                            pendingSerialPortChannelConfiguration.RemoteIpAdr = "0.0.0.0";
                        }

                        // Any address that does not split into four parts is typed as four zeros.
                        // For example, a value with three dot-separated parts becomes "0", "0",
                        // "0", "0".
                        string[] ipAddress = pendingSerialPortChannelConfiguration.RemoteIpAdr.Split('.');
                        if (ipAddress.Length != 4)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                            className + modName + ": " +
                            "invalid IP address format: " + pendingSerialPortChannelConfiguration.RemoteIpAdr);
                            ipAddress = new string[] { "0", "0", "0", "0" };
                        }

                        // Each part is typed as its own field followed by Enter, four times in
                        // all.
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[0]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[1]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[2]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[3]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_remote_port:
                    if (data.Contains("Remote Port  ("))
                    {
                        this.channelResponseState = ChannelResponseStateType.waiting_for_dis_conn_mode;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.RemotePort);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_dis_conn_mode:
                    if (data.Contains("DisConnMode ("))
                    {
                        this.channelResponseState = ChannelResponseStateType.waiting_for_flush_mode;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.DisconnMode);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_flush_mode:
                    if (data.Contains("FlushMode   ("))
                    {
                        this.channelResponseState = ChannelResponseStateType.waiting_for_dis_conn_time;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.Flush);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_dis_conn_time:
                    if (data.Contains("DisConnTime ("))
                    {
                        this.channelResponseState = ChannelResponseStateType.waiting_for_send_char_1;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        // The disconnect time is split at ':' into two fields. For example,
                        // "00:30" types "00", Enter, "30", Enter. Anything that does not give
                        // exactly two parts turns into two empty fields.
                        string[] p = pendingSerialPortChannelConfiguration.DisconnTime.Split(':');
                        if (p.Length != 2)
                        {
                            p = new string[] { "", "" };
                        }

                        // An empty field types nothing, but the Enter after it is still sent.
                        if (string.IsNullOrEmpty(p[0]) == false)
                        {
                            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                            WriteTerminalData(p[0]);
                        }

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);

                        if (string.IsNullOrEmpty(p[1]) == false)
                        {
                            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                            WriteTerminalData(p[1]);
                        }

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_send_char_1:
                    if (data.Contains("SendChar 1  ("))
                    {
                        this.channelResponseState = ChannelResponseStateType.waiting_for_send_char_2;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.SendChar1);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ChannelResponseStateType.waiting_for_send_char_2:
                    // The last channel prompt. The sub-state is reset for the next session, and
                    // LantronixState becomes waiting_to_press_enter, so the following "Your choice
                    // ?" leads to a fresh menu parse.
                    if (data.Contains("SendChar 2  ("))
                    {
                        this.channelResponseState = ChannelResponseStateType.waiting_for_baudrate;
                        LantronixState = LantronixStateType.waiting_to_press_enter;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(pendingSerialPortChannelConfiguration.SendChar2);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;

                // Traced only; the buffer is not cleared.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                    className + modName);
                    break;
            }
        }

        private void parseExpertResponse(string data)
        {
            string modName = "::parseExpertResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // No pending expert values: the section is abandoned as in the other parsers, and the
            // menu is requested again.
            if (pendingExpertConfiguration == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                className + modName);

                expertResponseState = ExpertResponseStateType.waiting_for_tcp_keepalive_time;
                LantronixState = LantronixStateType.waiting_for_your_choice;
                WriteTerminalData(PRESS_ENTER);
                receivedData.Clear();
                return;
            }

            switch (this.expertResponseState)
            {
                case ExpertResponseStateType.waiting_for_tcp_keepalive_time:
                    if (data.Contains("TCP Keepalive time in s (1s - 65s; 0s=disable):  ("))
                    {
                        this.expertResponseState = ExpertResponseStateType.waiting_for_arp_cache_timeout;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        int number;
                        // Anything that is not a whole number from 0 to 65 is replaced in the
                        // pending copy before typing. For example, "70" becomes "45".
                        bool valid = Int32.TryParse(pendingExpertConfiguration.TcpKeepalive, out number);
                        if ((valid == false) || (number < 0) || (number > 65))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                            className + modName + ": " +
                            "invalid TCP keepalive: " + pendingExpertConfiguration.TcpKeepalive);
                            pendingExpertConfiguration.TcpKeepalive = "45";
                        }

                        WriteTerminalData(pendingExpertConfiguration.TcpKeepalive);

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ExpertResponseStateType.waiting_for_arp_cache_timeout:
                    if (data.Contains("ARP Cache timeout in s (1s - 600s) :  ("))
                    {
                        // Only the UDS2100 version is expected to ask for CPU performance next.
                        // Other versions go to the monitor-mode prompt.
                        if (this.LantronixVersion == LantronixVersionType.UDS2100)
                        {
                            this.expertResponseState = ExpertResponseStateType.waiting_for_cpu_performance;
                        }
                        else // not supported
                        {
                            this.expertResponseState = ExpertResponseStateType.waiting_for_disable_monitor_mode_at_bootup;
                        }
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        int number;
                        // The range here is 1 to 600, so "0" or non-numeric text is replaced with
                        // "600".
                        bool valid = Int32.TryParse(pendingExpertConfiguration.ArpCacheTimeout, out number);
                        if ((valid == false) || (number < 1) || (number > 600))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                            className + modName + ": " +
                            "invalid Arp Cache Timeout: " + pendingExpertConfiguration.ArpCacheTimeout);
                            pendingExpertConfiguration.ArpCacheTimeout = "600";
                        }

                        WriteTerminalData(pendingExpertConfiguration.ArpCacheTimeout);

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ExpertResponseStateType.waiting_for_cpu_performance:
                    // Answered with a bare Enter; no pending value is sent.
                    if (data.Contains("CPU performance (0=Regular, 1=Low, 2=High):  ("))       // not supported
                    {
                        this.expertResponseState = ExpertResponseStateType.waiting_for_disable_monitor_mode_at_bootup;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "CPU performance not supported");
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ExpertResponseStateType.waiting_for_disable_monitor_mode_at_bootup:
                    if (data.Contains("Disable Monitor Mode @ bootup ("))
                    {
                        this.expertResponseState = ExpertResponseStateType.waiting_for_http_port_number;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        // The prompt asks whether to disable monitor mode, so enabled answers "n".
                        // ChangeExpertSetup(int, bool, int) stores the inverse of its
                        // disableMonitorModeAtBootup argument in MonitorModeAtBootupEnabled, so
                        // true there produces "y".
                        if (pendingExpertConfiguration.MonitorModeAtBootupEnabled == true)
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            WriteTerminalData("y");
                        }
                    }
                    break;
                case ExpertResponseStateType.waiting_for_http_port_number:
                    if (data.Contains("HTTP Port Number :  ("))
                    {
                        // For versions other than UDS2100, the HTTP port is the last expert
                        // prompt, so the sub-state resets and LantronixState becomes
                        // waiting_to_press_enter here.
                        if (this.LantronixVersion == LantronixVersionType.UDS2100)
                        {
                            this.expertResponseState = ExpertResponseStateType.waiting_for_mtu_size;
                        }
                        else    // not supported
                        {
                            this.expertResponseState = ExpertResponseStateType.waiting_for_tcp_keepalive_time;
                            LantronixState = LantronixStateType.waiting_to_press_enter;
                        }
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        // Values outside 0 to 65535 are replaced with 80 in the pending copy. For
                        // example, 70000 is typed as "80".
                        if ((pendingExpertConfiguration.HttpPortNumber < 0) || (pendingExpertConfiguration.HttpPortNumber > UInt16.MaxValue))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                           className + modName + ": " +
                           "invalid Http Port Number: " + pendingExpertConfiguration.HttpPortNumber.ToString());
                            pendingExpertConfiguration.HttpPortNumber = 80;
                        }

                        WriteTerminalData(pendingExpertConfiguration.HttpPortNumber.ToString());

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;

                case ExpertResponseStateType.waiting_for_mtu_size:
                    // The remaining UDS2100 expert prompts, down to the Ethernet connection type,
                    // are each answered with a bare Enter.
                    if (data.Contains("MTU Size (512 - 1400):  ("))     // not supported
                    {
                        this.expertResponseState = ExpertResponseStateType.waiting_for_tcp_retransmission_timeout;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "MTU Size not supported");
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ExpertResponseStateType.waiting_for_tcp_retransmission_timeout:
                    if (data.Contains("TCP Re-transmission Timeout (500 - 4000) (ms):  ("))     // not supported
                    {
                        this.expertResponseState = ExpertResponseStateType.waiting_for_enable_alternate_mac;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "TCP Re-transmission Timeout not supported");
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ExpertResponseStateType.waiting_for_enable_alternate_mac:
                    if (data.Contains("Enable alternate MAC ("))      // not supported
                    {
                        this.expertResponseState = ExpertResponseStateType.waiting_for_ethernet_connection_type;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "Enable alternate MAC not supported");
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ExpertResponseStateType.waiting_for_ethernet_connection_type:
                    // The last UDS2100 expert prompt. The sub-state resets, and
                    // waiting_to_press_enter makes the next "Your choice ?" lead to a menu
                    // re-parse.
                    if (data.Contains("Ethernet connection type:  ("))      // not supported
                    {
                        this.expertResponseState = ExpertResponseStateType.waiting_for_tcp_keepalive_time;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "Ethernet connection type not supported");

                        LantronixState = LantronixStateType.waiting_to_press_enter;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;

                // Traced only; the buffer keeps its content.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                    className + modName);
                    break;
            }
        }

        private void parseSecurityResponse(string data)
        {
            string modName = "::parseSecurityResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // No pending security values: the section is abandoned and the menu is requested
            // again.
            if (pendingSecurityConfiguration == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                className + modName);

                securityResponseState = SecurityResponseStateType.waiting_for_disable_snmp;
                LantronixState = LantronixStateType.waiting_for_your_choice;
                WriteTerminalData(PRESS_ENTER);
                receivedData.Clear();
                return;
            }

            switch (this.securityResponseState)
            {
                case SecurityResponseStateType.waiting_for_disable_snmp:
                    if (data.Contains("Disable SNMP ("))
                    {
                        this.securityResponseState = SecurityResponseStateType.waiting_for_snmp_community_name;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        // The "Disable ..." prompts take the opposite of an enabled flag: enabled
                        // true answers "n" and false answers "y". A single character is sent with
                        // no Enter.
                        if (pendingSecurityConfiguration.SnmpEnabled == true)
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            WriteTerminalData("y");
                        }
                    }
                    break;
                case SecurityResponseStateType.waiting_for_snmp_community_name:
                    if (data.Contains("SNMP Community Name ("))
                    {
                        this.securityResponseState = SecurityResponseStateType.waiting_for_disable_telnet_setup;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        // The community name is typed as it is, followed by Enter.
                        WriteTerminalData(pendingSecurityConfiguration.SnmpCommunityName);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case SecurityResponseStateType.waiting_for_disable_telnet_setup:
                    if (data.Contains("Disable Telnet Setup ("))
                    {
                        this.securityResponseState = SecurityResponseStateType.waiting_for_tftp_firmware_update;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        if (pendingSecurityConfiguration.TelnetSetupEnabled == true)
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            WriteTerminalData("y");
                        }
                    }
                    break;
                case SecurityResponseStateType.waiting_for_tftp_firmware_update:
                    if (data.Contains("Disable TFTP Firmware Update ("))
                    {
                        this.securityResponseState = SecurityResponseStateType.waiting_for_disable_port_77feh;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        if (pendingSecurityConfiguration.TftpDownloadEnabled == true)
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            WriteTerminalData("y");
                        }
                    }
                    break;
                case SecurityResponseStateType.waiting_for_disable_port_77feh:
                    if (data.Contains("Disable Port 77FEh ("))
                    {
                        this.securityResponseState = SecurityResponseStateType.waiting_for_disable_web_server;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        if (pendingSecurityConfiguration.Port77FEhEnabled == true)
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            WriteTerminalData("y");
                        }
                    }
                    break;
                case SecurityResponseStateType.waiting_for_disable_web_server:
                    if (data.Contains("Disable Web Server ("))
                    {
                        // Only the UDS2100 version is expected to show the Web Setup prompt next.
                        // Other versions go to the ECHO ports prompt.
                        if (this.LantronixVersion == LantronixVersionType.UDS2100)
                        {
                            this.securityResponseState = SecurityResponseStateType.waiting_for_disable_web_setup;
                        }
                        else    // not needed
                        {
                            this.securityResponseState = SecurityResponseStateType.waiting_for_disable_echo_ports;
                        }
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        if (pendingSecurityConfiguration.WebServerEnabled == true)
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            WriteTerminalData("y");
                        }
                    }
                    break;

                case SecurityResponseStateType.waiting_for_disable_web_setup:
                    // Answered with a bare Enter.
                    if (data.Contains("Disable Web Setup ("))       // not supported
                    {
                        this.securityResponseState = SecurityResponseStateType.waiting_for_disable_echo_ports;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "Disable Web Setup not supported");
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case SecurityResponseStateType.waiting_for_disable_echo_ports:
                    if (data.Contains("Disable ECHO ports ("))
                    {
                        this.securityResponseState = SecurityResponseStateType.waiting_for_enable_enhanced_password;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        // Same inversion as the other "Disable ..." prompts: echo enabled answers
                        // "n".
                        if (pendingSecurityConfiguration.EchoEnabled == true)
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            WriteTerminalData("y");
                        }
                    }
                    break;
                case SecurityResponseStateType.waiting_for_enable_enhanced_password:
                    if (data.Contains("Enable Enhanced Password ("))
                    {
                        // The last security prompt. The sub-state resets, and LantronixState
                        // becomes waiting_to_press_enter, so the next "Your choice ?" leads to a
                        // menu re-parse.
                        this.securityResponseState = SecurityResponseStateType.waiting_for_disable_snmp;
                        LantronixState = LantronixStateType.waiting_to_press_enter;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        if (pendingSecurityConfiguration.EnhancedPasswordEnabled == true)
                        {
                            WriteTerminalData("y");     // this setting is opposite the snmp, telnet, tftp ... uggh
                        }
                        else
                        {
                            WriteTerminalData("n");
                        }
                    }
                    break;

                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                    className + modName);
                    break;
            }
        }

        private void parseServerResponse(string data)
        {
            string modName = "::parseServerResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                    className + modName);

            // No pending server values: the section is abandoned and the menu is requested again.
            if (pendingServerConfiguration == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                className + modName);

                serverResponseState = ServerResponseStateType.waiting_for_ip_address;
                LantronixState = LantronixStateType.waiting_for_your_choice;
                WriteTerminalData(PRESS_ENTER);
                receivedData.Clear();
                return;
            }

            switch (this.serverResponseState)
            {
                case ServerResponseStateType.waiting_for_ip_address:
                    // The match looks for "IP Address :" only, without the opening parenthesis the
                    // other prompts use.
                    if (data.Contains("IP Address :"))
                    {
                        this.serverResponseState = ServerResponseStateType.waiting_for_gateway;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        // The public ChangeServerSetup has already replaced an empty address. A
                        // wrongly shaped one is still typed as four zeros here.
                        string[] ipAddress = pendingServerConfiguration.IpAddress.Split('.');
                        if (ipAddress.Length != 4)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                            className + modName + ": " +
                            "invalid IP address format: " + pendingServerConfiguration.IpAddress);
                            ipAddress = new string[] { "0", "0", "0", "0" };
                        }

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[0]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[1]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[2]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(ipAddress[3]);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ServerResponseStateType.waiting_for_gateway:
                    if (data.Contains("Set Gateway IP Address ("))
                    {
                        this.serverResponseState = ServerResponseStateType.waiting_for_netmask;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        // An empty gateway answers "n" to setting one. A gateway that does not
                        // split into four parts is traced and also answers "n".
                        if (string.IsNullOrEmpty(pendingServerConfiguration.Gateway))
                        {
                            WriteTerminalData("n");
                        }
                        else
                        {
                            string[] gateway = pendingServerConfiguration.Gateway.Split('.');

                            if (gateway.Length != 4)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                                className + modName + ": " +
                                "invalid gateway address format: " + pendingServerConfiguration.Gateway);
                                WriteTerminalData("n");
                            }
                            else
                            {
                                // "y" is sent without Enter, then each of the four gateway parts
                                // is typed with its own Enter.
                                WriteTerminalData("y");

                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(gateway[0]);
                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(PRESS_ENTER);

                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(gateway[1]);
                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(PRESS_ENTER);

                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(gateway[2]);
                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(PRESS_ENTER);

                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(gateway[3]);
                                Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                                WriteTerminalData(PRESS_ENTER);
                            }
                        }
                    }
                    break;
                case ServerResponseStateType.waiting_for_netmask:
                    if (data.Contains("Netmask: Number of Bits for Host Part (0=default) "))
                    {
                        // Only the UDS2100 version is expected to ask for a DNS server before the
                        // password prompt.
                        if (this.LantronixVersion == LantronixVersionType.UDS2100)
                        {
                            this.serverResponseState = ServerResponseStateType.waiting_for_dns_server;
                        }
                        else    // not supported
                        {
                            this.serverResponseState = ServerResponseStateType.waiting_for_telnet_config_password;
                        }
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);

                        // number of host bits for the given netmask
                        string netmask = "0";
                        switch (pendingServerConfiguration.Netmask)
                        {
                            case "255.0.0.0":
                                netmask = "24";
                                break;
                            case "255.255.0.0":
                                netmask = "16";
                                break;
                            case "255.255.255.0":
                                netmask = "8";
                                break;
                            default:
                                netmask = "0";
                                break;
                        }
                        WriteTerminalData(netmask);
                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;

                case ServerResponseStateType.waiting_for_dns_server:
                    // Answered with a bare Enter, then the password prompt is expected.
                    if (data.Contains("Set DNS Server IP addr  ("))     // not supported
                    {
                        this.serverResponseState = ServerResponseStateType.waiting_for_telnet_config_password;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "DNS Server IP addr not supported");
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ServerResponseStateType.waiting_for_telnet_config_password:
                    // Either prompt wording is accepted. This is the last server prompt, so the
                    // sub-state resets and LantronixState becomes waiting_to_press_enter.
                    if (data.Contains("Change telnet config password (") ||
                        data.Contains("Change Telnet/Web Manager password ("))
                    {
                        this.serverResponseState = ServerResponseStateType.waiting_for_ip_address;
                        LantronixState = LantronixStateType.waiting_to_press_enter;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        // The password is changed only when the pending one differs from the last
                        // parsed Server value. "y" is followed by the new password and Enter; an
                        // unchanged one answers "n".
                        if (pendingServerConfiguration.TelnetConfigPassword != Server.TelnetConfigPassword)
                        {
                            WriteTerminalData("y");
                            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                            WriteTerminalData(pendingServerConfiguration.TelnetConfigPassword);
                            Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                            WriteTerminalData(PRESS_ENTER);
                        }
                        else
                        {
                            WriteTerminalData("n");
                        }
                    }
                    break;
                case ServerResponseStateType.waiting_for_dhcp_device_name:

                    if (data.Contains("Change DHCP device name ("))     // not supported
                    {
                        this.serverResponseState = ServerResponseStateType.waiting_for_telnet_config_password;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "Change DHCP device name not supported");
                        OnTerminalDataReceived(data);
                        receivedData.Clear();

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;
                case ServerResponseStateType.waiting_for_dhcp_fqdn:
                    if (data.Contains("Enable DHCP FQDN option :  ("))      // not supported
                    {
                        this.serverResponseState = ServerResponseStateType.waiting_for_ip_address;
                        OnTerminalDataReceived(data);
                        receivedData.Clear();
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                        className + modName + ": " +
                        "Enable DHCP FQDN option not supported");

                        Thread.Sleep(DEFAULT_RESPONSE_DELAY);
                        LantronixState = LantronixStateType.waiting_to_press_enter;
                        WriteTerminalData(PRESS_ENTER);
                    }
                    break;

                // Traced only; the buffer keeps its content.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)IoTraceEvents.IO_DEVICE_LIBRARY_GENERAL_MSG,
                    className + modName);
                    break;
            }
        }

        /// <summary>
        /// Members follow the device's channel prompt order. The UDS2100 version adds the two
        /// modem-related prompts between ConnectMode and auto increment, while the other versions
        /// skip them.
        /// </summary>
        enum ChannelResponseStateType
        {
            waiting_for_baudrate = 0,
            waiting_for_if_mode,
            waiting_for_flow,
            waiting_port_no,
            waiting_connect_mode,
            waiting_auto_increment_source_port,
            waiting_send_3pluses_in_modem_mode,
            waiting_show_ip_addr_after_ring,
            waiting_for_remote_ip_address,
            waiting_for_remote_port,
            waiting_for_dis_conn_mode,
            waiting_for_flush_mode,
            waiting_for_dis_conn_time,
            waiting_for_send_char_1,
            waiting_for_send_char_2
        }

        /// <summary>
        /// Members follow the expert prompt order. The UDS2100 version adds the CPU performance
        /// prompt and the four prompts after the HTTP port, while the other versions end at the
        /// HTTP port.
        /// </summary>
        enum ExpertResponseStateType
        {
            waiting_for_tcp_keepalive_time = 0,
            waiting_for_arp_cache_timeout,
            waiting_for_cpu_performance,
            waiting_for_disable_monitor_mode_at_bootup,
            waiting_for_http_port_number,
            waiting_for_mtu_size,
            waiting_for_tcp_retransmission_timeout,
            waiting_for_enable_alternate_mac,
            waiting_for_ethernet_connection_type
        }

        /// <summary>
        /// Members follow the security prompt order. Disable Web Setup is expected only on the
        /// UDS2100 version.
        /// </summary>
        enum SecurityResponseStateType
        {
            waiting_for_disable_snmp = 0,
            waiting_for_snmp_community_name,
            waiting_for_disable_telnet_setup,
            waiting_for_tftp_firmware_update,
            waiting_for_disable_port_77feh,
            waiting_for_disable_web_server,
            waiting_for_disable_web_setup,
            waiting_for_disable_echo_ports,
            waiting_for_enable_enhanced_password
        }

        /// <summary>
        /// Members follow the server prompt order. The DNS prompt is expected only on the UDS2100
        /// version.
        /// </summary>
        enum ServerResponseStateType
        {
            waiting_for_ip_address = 0,
            waiting_for_gateway,
            waiting_for_netmask,
            waiting_for_dns_server,
            waiting_for_telnet_config_password,
            waiting_for_dhcp_device_name,
            waiting_for_dhcp_fqdn
        }

    }
}
