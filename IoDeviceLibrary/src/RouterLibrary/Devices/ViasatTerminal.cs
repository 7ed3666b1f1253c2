/*
 * Models a satellite terminal that is driven by AT commands, and keeps the values the terminal
 * reports in properties that raise change notifications. Each request method builds one command
 * object and hands it to the inherited transmit queue. Each reply comes back through
 * ProcessReceivedMessage, which switches on the command body and parses the payload into one or
 * more properties. Startup runs as a chain: StartupQuery clears the cached state and queues a
 * facility unlock, the +CLCK reply queues the identity and configuration queries plus one status
 * round, and the _VWIFI reply sets StartupComplete. After that, the 2000 ms status timer calls
 * HandleStatusTimerElapsed, which queues seven polling queries on each tick.
 */
#region Using Directives

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Utilities;
using RouterLibrary.Protocol.Viasat;
using RouterLibrary.Protocol.Viasat.Commands;

using System;
using System.Collections;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Timers;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

#endregion

namespace RouterLibrary.Devices
{
    /// <summary>
    /// The type is hidden from COM and maps to an XML element named ViasatTerminal. Every property
    /// declared in this class carries XmlIgnore, so XmlSerializer writes none of the terminal's
    /// reported values; they are rebuilt from replies after each StartupQuery.
    /// </summary>
    [ComVisibleAttribute(false)]
    [XmlRoot("ViasatTerminal")]
    public class ViasatTerminal : ControlInterfaceDevice, ISatelliteTerminal
    {

        #region Constant Definitions

        /// <summary>
        /// Prefix for every trace line written here. Each method appends its own name, so Reboot
        /// traces "ViasatTerminal::Reboot".
        /// </summary>
        private const string className = "ViasatTerminal";


        /// <summary>
        /// InitializeProperties always writes this text to InterfaceDeviceType, but writes it to
        /// DeviceDescription only when no description is set yet.
        /// </summary>
        public const string VIASAT_DEVICE_DESCRIPTION
                                = "Viasat Terminal";

        /// <summary>
        /// Reset interval in milliseconds, which InitializeProperties assigns to
        /// DeviceResetTimerInterval. It is public, so code outside the class can read the same
        /// value.
        /// </summary>
        public const int VIASAT_RESET_INTERVAL = 60000;

        /// <summary>
        /// Status poll period in milliseconds. InitializeProperties sets it before the base call,
        /// and LoadOptionSettings sets it again after base.LoadOptionSettings. Whatever the base
        /// load puts in StatusTimerInterval is therefore replaced by 2000.0.
        /// </summary>
        protected const double VIASAT_STATUS_TIMER_INTERVAL = 2000.0;

        #endregion


        #region Attribute Property Declarations

        /// <summary>
        /// Reads pass straight to the base class. Nothing in this class sets PowerState to true;
        /// the resets in InitializeProperties and StartupQuery write false through base.PowerState.
        /// </summary>
        [XmlIgnore]
        public override bool PowerState
        {
            get { return base.PowerState;  }
            set
            {
                // The value is written to the base only on a change, so setting the same state
                // again does nothing.
                if (PowerState != value)
                {
                    base.PowerState = value;
                }
            }
        }

        /// <summary>
        /// Holds the second token of the _VATCMDVERS reply. Like the other scalar properties here,
        /// its setter compares with the stored value and calls OnPropertyChanged with the property
        /// name only when the value differs, so repeated identical replies notify nobody. The
        /// setter is protected, so outside code can only read it.
        /// </summary>
        [XmlIgnore]
        public string AtCommandInterfaceVersion
        {
            get { return atCommandInterfaceVersion; }
            protected set
            {
                if (atCommandInterfaceVersion != value)
                {
                    atCommandInterfaceVersion = value;
                    OnPropertyChanged("AtCommandInterfaceVersion");
                }
            }
        }
        private string atCommandInterfaceVersion;

        /// <summary>
        /// Holds the raw +CBC payload without parsing. The resets write the backing field directly,
        /// so clearing it to empty raises no notification, even when a charge was shown before.
        /// </summary>
        [XmlIgnore]
        public string BatteryCharge
        {
            get { return batteryCharge; }
            protected set
            {
                if (batteryCharge != value)
                {
                    batteryCharge = value;
                    OnPropertyChanged("BatteryCharge");
                }
            }
        }
        private string batteryCharge;

        private string dhcpServer;

        /// <summary>
        /// Set from the Unblock flag of the DisableRfInterface command whose _VRFKILL reply
        /// arrived, not from any text in that reply. It therefore changes only after the terminal
        /// answers a SetWifiInterfaceDisableState call without an error.
        /// </summary>
        [XmlIgnore]
        protected bool WifiRfInterface
        {
            get { return wifiRfInterface; }
            set
            {
                if (WifiRfInterface != value)
                {
                    wifiRfInterface = value;
                    OnPropertyChanged("WifiRfInterface");
                }
            }
        }
        private bool wifiRfInterface;

        /// <summary>
        /// Holds the Unlock flag of the FacilityLock command that received the +CLCK reply; no
        /// reply text is read. After the startup call SetFacilityLock(true), a successful reply
        /// leaves this property true.
        /// </summary>
        [XmlIgnore]
        public bool FacilityLock
        {
            get { return facilityLock; }
            protected set
            {
                if (FacilityLock != value)
                {
                    facilityLock = value;
                    OnPropertyChanged("FacilityLock");
                }
            }
        }
        private bool facilityLock;

        /// <summary>
        /// Refreshed from the _VGPS payload on every status tick. The Equals method of
        /// GpsLocationInformationType decides whether a new reading counts as a change and notifies
        /// listeners.
        /// </summary>
        [XmlIgnore]
        public GpsLocationInformationType GpsLocationInformation
        {
            get { return gpsLocationInformation; }
            protected set
            {
                // A null backing field is replaced with an empty instance first, so the Equals
                // comparison below has an instance to call. A copy of the value is stored, so
                // later changes to the caller's object do not alter this property.
                if (gpsLocationInformation == null)
                {
                    gpsLocationInformation = new GpsLocationInformationType();
                }

                if (gpsLocationInformation.Equals(value) == false)
                {
                    gpsLocationInformation = new GpsLocationInformationType(value);
                    OnPropertyChanged("GpsLocationInformation");
                }
            }
        }
        private GpsLocationInformationType gpsLocationInformation;

        /// <summary>
        /// Holds the raw +CLAC payload. It is queried once during startup and is not polled
        /// afterwards.
        /// </summary>
        [XmlIgnore]
        public string AvailableAtCommands
        {
            get { return availableAtCommands; }
            protected set
            {
                if (availableAtCommands != value)
                {
                    availableAtCommands = value;
                    OnPropertyChanged("AvailableAtCommands");
                }
            }
        }
        private string availableAtCommands;

        /// <summary>
        /// Set from the second comma field of the +CREG reply, cast to the enum. The setter is
        /// public, so outside code can overwrite the value until the next poll replaces it.
        /// </summary>
        [XmlIgnore]
        public NetworkRegistrationStateType NetworkRegistrationState
        {
            get { return networkRegistrationState; }
            set
            {
                if (networkRegistrationState != value)
                {
                    networkRegistrationState = value;
                    OnPropertyChanged("NetworkRegistrationState");
                }
            }
        }
        private NetworkRegistrationStateType networkRegistrationState;

        /// <summary>
        /// Set from the number after the space in the first +CREG field; for "+CREG: 2,1" this is
        /// 2. The value is refreshed on each status tick.
        /// </summary>
        [XmlIgnore]
        public NetworkRegistrationModeType NetworkRegistrationMode
        {
            get { return networkRegistrationMode; }
            set
            {
                if (networkRegistrationMode != value)
                {
                    networkRegistrationMode = value;
                    OnPropertyChanged("NetworkRegistrationMode");
                }
            }
        }
        private NetworkRegistrationModeType networkRegistrationMode;

        /// <summary>
        /// First comma field of the _VSQ reply, polled on every tick.
        /// </summary>
        [XmlIgnore]
        public int RxChain
        {
            get { return rxChain; }
            set
            {
                if (rxChain != value)
                {
                    rxChain = value;
                    OnPropertyChanged("RxChain");
                }
            }
        }
        private int rxChain;

        /// <summary>
        /// Second comma field of the _VSQ reply. A field that is not an integer keeps the previous
        /// value.
        /// </summary>
        [XmlIgnore]
        public int ReceiveSignalQuality
        {
            get { return receiveSignalQuality; }
            set
            {
                if (receiveSignalQuality != value)
                {
                    receiveSignalQuality = value;
                    OnPropertyChanged("ReceiveSignalQuality");
                }
            }
        }
        private int receiveSignalQuality;

        /// <summary>
        /// Third comma field of the _VSQ reply, kept as text. It is written whenever three fields
        /// are present, even if the two numeric fields failed to parse.
        /// </summary>
        [XmlIgnore]
        public string RxBeamConfiguration
        {
            get { return rxBeamConfiguration; }
            set
            {
                if (rxBeamConfiguration != value)
                {
                    rxBeamConfiguration = value;
                    OnPropertyChanged("RxBeamConfiguration");
                }
            }
        }
        private string rxBeamConfiguration;

        /// <summary>
        /// Holds the raw +CGMI payload. This property and the model, revision and serial number
        /// properties are filled from +CLCK-triggered startup queries that are queued before
        /// StartupComplete is set. StartupQuery clears them.
        /// </summary>
        [XmlIgnore]
        public string ManufacturerIdentification
        {
            get { return manufacturerIdentification; }
            set
            {
                if (manufacturerIdentification != value)
                {
                    manufacturerIdentification = value;
                    OnPropertyChanged("ManufacturerIdentification");
                }
            }
        }
        private string manufacturerIdentification;

        /// <summary>
        /// Holds the raw +CGMM payload, filled during startup only.
        /// </summary>
        [XmlIgnore]
        public string ModelIdentification
        {
            get { return modelIdentification; }
            set
            {
                if (modelIdentification != value)
                {
                    modelIdentification = value;
                    OnPropertyChanged("ModelIdentification");
                }
            }
        }
        private string modelIdentification;

        /// <summary>
        /// Declared as a double, but the +CSQ handler only ever stores a parsed int, so the value
        /// is a whole number such as 20.0. The != in the setter is an exact floating-point
        /// comparison.
        /// </summary>
        [XmlIgnore]
        public double ReceivedSignalStrength
        {
            get { return receivedSignalStrength; }
            set
            {
                if (receivedSignalStrength != value)
                {
                    receivedSignalStrength = value;
                    OnPropertyChanged("ReceivedSignalStrength");
                }
            }
        }
        private double receivedSignalStrength;

        /// <summary>
        /// Holds the raw +CGMR payload, filled during startup only.
        /// </summary>
        [XmlIgnore]
        public string RevisionIdentification
        {
            get { return revisionIdentification; }
            set
            {
                if (revisionIdentification != value)
                {
                    revisionIdentification = value;
                    OnPropertyChanged("RevisionIdentification");
                }
            }
        }
        private string revisionIdentification;

        /// <summary>
        /// Holds the raw +CGSN payload, filled during startup only.
        /// </summary>
        [XmlIgnore]
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                if (serialNumber != value)
                {
                    serialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }
        }
        private string serialNumber;

        /// <summary>
        /// Set only from a _VGPSMODE reply payload. None of the startup or polling steps in this
        /// class queues SetGpsOperatingMode.
        /// </summary>
        [XmlIgnore]
        protected string GpsOperatingMode
        {
            get { return gpsOperatingMode; }
            set
            {
                if (gpsOperatingMode != value)
                {
                    gpsOperatingMode = value;
                    OnPropertyChanged("GpsOperatingMode");
                }
            }
        }
        private string gpsOperatingMode;

        /// <summary>
        /// IPAddress does not overload != or ==, so this check compares references. A newly parsed
        /// address object therefore raises a notification even when it holds the same address as
        /// before.
        /// </summary>
        [XmlIgnore]
        public IPAddress PdpAddress
        {
            get { return pdpAddress; }
            set
            {
                if (pdpAddress != value)
                {
                    pdpAddress = value;
                    OnPropertyChanged("PdpAddress");
                }
            }
        }
        private IPAddress pdpAddress;

        /// <summary>
        /// Rebuilt from the whole _VZSTAT message on every status tick.
        /// TerminalStatisticsType.Equals decides whether listeners are notified.
        /// </summary>
        [XmlIgnore]
        public TerminalStatisticsType TerminalStatistics
        {
            get { return terminalStatistics; }
            set
            {
                // The same pattern as GpsLocationInformation: a null field is replaced before
                // comparing, and a copy of the value is stored.
                if (terminalStatistics == null)
                {
                    terminalStatistics = new TerminalStatisticsType();
                }

                if (terminalStatistics.Equals(value) == false)
                {
                    terminalStatistics = new TerminalStatisticsType(value);
                    OnPropertyChanged("TerminalStatistics");
                }
            }
        }
        private TerminalStatisticsType terminalStatistics;

        /// <summary>
        /// A _VTEMP reading of exactly 1 sets this true; any other integer reading sets it false.
        /// </summary>
        [XmlIgnore]
        public bool OverTemperature
        {
            get { return overTemperature; }
            set
            {
                if (overTemperature != value)
                {
                    overTemperature = value;
                    OnPropertyChanged("OverTemperature");
                }
            }
        }
        private bool overTemperature;

        /// <summary>
        /// Changed only by a _VTEMP reading other than 1, so a reading of 1 leaves the last
        /// temperature in place. The resets write the field directly, so a return to 0 is neither
        /// traced nor notified.
        /// </summary>
        [XmlIgnore]
        public int Temperature
        {
            get { return temperature; }
            set
            {
                if (temperature != value)
                {
                    temperature = value;

                    // Temperature changes are traced at Critical level, so they show up even when
                    // verbose tracing is filtered out.
                    Debugging.TRACE_EVENT(TraceEventType.Critical,
                                          (int) Debugging.TraceEventId.InformationalEvent,
                                          "ViasatTerminalTemperature.set: " + value.ToString());

                    OnPropertyChanged("Temperature");
                }
            }
        }
        private int temperature;

        /// <summary>
        /// True unless the second token of the latest _VZTXS reply is exactly "Normal". After a
        /// reset it starts false until the first poll answers.
        /// </summary>
        [XmlIgnore]
        public bool TerminalTransmitInhibited
        {
            get { return terminalTransmitInhibited; }
            set
            {
                if (terminalTransmitInhibited != value)
                {
                    terminalTransmitInhibited = value;
                    OnPropertyChanged("TerminalTransmitInhibited");
                }
            }
        }
        private bool terminalTransmitInhibited;

        private string terminalVersionInformation;

        /// <summary>
        /// Filled from the _VWIFI payload. This query runs during startup and is not part of the
        /// status poll, so later Wi-Fi changes on the terminal are not picked up before the next
        /// StartupQuery.
        /// </summary>
        [XmlIgnore]
        public WifiConfigurationType WiFiConfiguration
        {
            get { return wiFiConfiguration; }
            set
            {
                // The reference check skips the work when the same instance is assigned again.
                // Otherwise a copy is stored only when the contents differ.
                if (object.ReferenceEquals(wiFiConfiguration, value) == false)
                {
                    if (wiFiConfiguration == null)
                    {
                        wiFiConfiguration = new WifiConfigurationType();
                    }

                    if (wiFiConfiguration.Equals(value) == false)
                    {
                        wiFiConfiguration = new WifiConfigurationType(value);
                        OnPropertyChanged("WiFiConfiguration");
                    }
                }
            }
        }
        private WifiConfigurationType wiFiConfiguration;

        #endregion


        #region Constructors and Destructors

        /// <summary>
        /// Sets no fields itself. The defaults come from InitializeProperties, and StartupQuery
        /// clears them again on each startup.
        /// </summary>
        public ViasatTerminal()
        {
            string methodName = "::ViasatTerminal()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Queues the text as the body of a user AtCommand, with an empty second argument. No
        /// property changes from the reply, so callers see it only through the
        /// OnDeviceMessageReceived call in ProcessReceivedMessage.
        /// </summary>
        public override bool SendCustomCommand(string text)
        {
            string methodName = "::SendCustomCommand";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            // The command is sent as a user command, so ProcessReceivedMessage forwards its reply
            // without parsing it into properties.
            AtCommand atCommand = new AtCommand(text, string.Empty, true);
            AddCommandToTransmitQueue(atCommand);

            // This returns the waiting state right after the command is queued, not the outcome of
            // the command.
            return atCommand.WaitingForResponse;
        }

        /// <summary>
        /// The three assignments run only if base.LoadOptionSettings returns normally. If it
        /// throws, or a DataManager read throws, the error is traced and the earlier values stay,
        /// for example the ResponseTimeoutTimerInterval default from InitializeProperties.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Information,
                                  (int) Debugging.TraceEventId.InformationalEvent,
                                  className + methodName);

            try
            {
                base.LoadOptionSettings();

                // The timeout and retries come from the shared settings, while the status interval
                // always goes back to 2000 ms.
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                StatusTimerInterval = VIASAT_STATUS_TIMER_INTERVAL;
            }
            catch (Exception ex)
            {
                // log an error here

                Debugging.TRACE_EVENT(TraceEventType.Error,
                                      (int) Debugging.TraceEventId.ErrorEvent,
                                      className + methodName
                                      + ": Error loading option settings: "
                                      + ex.ToString());
            }
        }


        /// <summary>
        /// Adds a trace line and returns the base text unchanged.
        /// </summary>
        public override string ToString()
        {
            string methodName = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            return base.ToString();
        }


        /// <summary>
        /// Queues one FacilityLock command and defaults to an unlock. The +CLCK handler checks only
        /// StartupComplete, so any reply to a call here before startup completes queues the full
        /// startup query set, including a call with unlock false. If two such replies come back
        /// before the _VWIFI reply, the set is queued twice.
        /// </summary>
        public void SetFacilityLock(bool unlock = true)
        {
            string methodName = "::SetFacilityLock";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            FacilityLock command = new FacilityLock(unlock);
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Queues the radio enable. WifiRfInterface follows only when the _VRFKILL reply arrives.
        /// </summary>
        public void EnableWifiInterface()
        {
            string methodName = "::EnableWifiInterface";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            SetWifiInterfaceDisableState(false);
        }

        /// <summary>
        /// Queues the radio disable. An error reply leaves WifiRfInterface as it was.
        /// </summary>
        public void DisableWifiInterface()
        {
            string methodName = "::DisableWifiInterface";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            SetWifiInterfaceDisableState(true);
        }

        /// <summary>
        /// Public form of RebootTheTerminal; both queue the same command type. When the _VREBOOT
        /// reply arrives, DeviceResetInProgress is set to true.
        /// </summary>
        public void Reboot()
        {
            string methodName = "::Reboot";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            RebootTheTerminal command = new RebootTheTerminal();
            AddCommandToTransmitQueue(command);
        }


        #endregion


        #region Protected Methods

        /// <summary>
        /// StatusTimerInterval is set before base.InitializeProperties, while InterfaceDeviceType,
        /// the response timeout and the reset interval are set after it, so those three replace
        /// anything the base call assigns. ResponseTimeoutTimerInterval gets the built-in default
        /// here, and LoadOptionSettings later replaces it with the shared setting if that method
        /// runs.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            // set status polling timer
            StatusTimerInterval = VIASAT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            // set base class members
            InterfaceDeviceType = VIASAT_DEVICE_DESCRIPTION;
            // A description from loaded settings is kept; the default is used only when none is
            // set.
            if (string.IsNullOrEmpty(DeviceDescription) == true)
            {
                DeviceDescription = VIASAT_DEVICE_DESCRIPTION;
            }

            // set response timer to the default
            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // After a reset, the device is given 60000 ms, which is 60 seconds.
            DeviceResetTimerInterval = VIASAT_RESET_INTERVAL;

            // On a new instance the backing strings are still null, so these two setter calls see
            // a change from null to empty and raise notifications. The fields written directly
            // below raise none.
            AtCommandInterfaceVersion = string.Empty;
            AvailableAtCommands = string.Empty;
            batteryCharge = string.Empty;
            dhcpServer = string.Empty;
            WifiRfInterface = false;
            facilityLock = false;
            gpsLocationInformation = new GpsLocationInformationType();
            NetworkRegistrationState = NetworkRegistrationStateType.Offline;
            NetworkRegistrationMode = NetworkRegistrationModeType.Off;
            rxChain = 0;
            receiveSignalQuality = 0;
            rxBeamConfiguration = string.Empty;
            manufacturerIdentification = string.Empty;
            modelIdentification = string.Empty;
            receivedSignalStrength = 0;
            revisionIdentification = string.Empty;
            serialNumber = string.Empty;
            gpsOperatingMode = string.Empty;
            // IPAddress.Any means that no PDP address has been reported yet.
            pdpAddress = IPAddress.Any;
            terminalStatistics = new TerminalStatisticsType();
            overTemperature = false;
            terminalVersionInformation = string.Empty;
            wiFiConfiguration = new WifiConfigurationType();
            // The base field is set directly to skip the override's change check.
            base.PowerState = false;
            temperature = 0;
        }


        /// <summary>
        /// Adds only a trace. The cached properties keep their values until StartupQuery clears
        /// them on the next startup.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            // perform base class close operations
            base.CloseConnection(reason);            
        }


        /// <summary>
        /// base.StartupQuery runs first, then the cached values are cleared, and then the unlock is
        /// queued. StartupComplete is not touched here, so the +CLCK reply queues the startup
        /// queries again only if StartupComplete is already false at that point.
        /// </summary>
        protected override void StartupQuery()
        {
            string methodName = "::StartupQuery";
    
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            // Runs before the resets below, so anything the base startup does still sees the old
            // cached values.
            base.StartupQuery();        

            // These are the same resets as in InitializeProperties, so no value from before a
            // reconnect survives. Most fields are written directly, so no change notification is
            // raised; AtCommandInterfaceVersion, AvailableAtCommands, WifiRfInterface and the
            // registration properties go through their setters and do notify.
            AtCommandInterfaceVersion = string.Empty;
            AvailableAtCommands = string.Empty;
            batteryCharge = string.Empty;
            dhcpServer = string.Empty;
            WifiRfInterface = false;
            facilityLock = false;
            gpsLocationInformation = new GpsLocationInformationType();
            NetworkRegistrationState = NetworkRegistrationStateType.Offline;
            NetworkRegistrationMode = NetworkRegistrationModeType.Off;
            rxChain = 0;
            receiveSignalQuality = 0;
            rxBeamConfiguration = string.Empty;
            manufacturerIdentification = string.Empty;
            modelIdentification = string.Empty;
            receivedSignalStrength = 0;
            revisionIdentification = string.Empty;
            serialNumber = string.Empty;
            gpsOperatingMode = string.Empty;
            pdpAddress = IPAddress.Any;
            terminalStatistics = new TerminalStatisticsType();
            overTemperature = false;
            terminalVersionInformation = string.Empty;
            wiFiConfiguration = new WifiConfigurationType();
            base.PowerState = false;
            temperature = 0;

            // Startup begins by unlocking the terminal. The +CLCK reply to this command drives the
            // rest of the startup queries in ProcessReceivedMessage.
            SetFacilityLock(true);
        }


        /// <summary>
        /// Each Request method below only builds one command and queues it; nothing waits for the
        /// reply, which ProcessReceivedMessage matches later by command body. This one is the first
        /// startup query, queued from a +CLCK reply that arrives before StartupComplete is set.
        /// </summary>
        protected void RequestAtCommandInterfaceVersion()
        {
            string methodName = "::RequestAtCommandInterfaceVersion";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            AtCommandInterfaceVersion command = new AtCommandInterfaceVersion();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Not called from the startup chain or the status poll in this class, so BatteryCharge
        /// stays empty unless another caller queues this request.
        /// </summary>
        protected void RequestBatteryCharge()
        {
            string methodName = "::RequestBatteryCharge";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            BatteryCharge command = new BatteryCharge();
            AddCommandToTransmitQueue(command);
        }

        
        /// <summary>
        /// Not called by startup or polling, and the _VDHCP reply is dropped without anything being
        /// stored.
        /// </summary>
        protected void RequestDhcpServer()
        {
            string methodName = "::RequestDhcpServer";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            DhcpServer command = new DhcpServer();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Trace lines from this method carry the name SetDisableRfInterface. When the _VRFKILL
        /// reply arrives, the handler reads the Unblock flag from this same command object.
        /// </summary>
        protected void SetWifiInterfaceDisableState(bool disable)
        {
            string methodName = "::SetDisableRfInterface";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            // The interface name "wifi" is fixed, so this method only ever switches the Wi-Fi
            // radio.
            DisableRfInterface command = new DisableRfInterface(disable, "wifi");
            AddCommandToTransmitQueue(command);
        }

        
        /// <summary>
        /// Queued on every status tick, first of the seven polls.
        /// </summary>
        protected void RequestGpsLocationInformation()
        {
            string methodName = "::RequestGpsLocationInformation";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            RouterLibrary.Protocol.Viasat.Commands.GpsLocationInformation command = new RouterLibrary.Protocol.Viasat.Commands.GpsLocationInformation();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Queued during startup only, second after the interface version query.
        /// </summary>
        protected void ListAvailableAtCommands()
        {
            string methodName = "::ListAvailableAtCommands";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            ListAvailableAtCommands command = new ListAvailableAtCommands();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Polled on each tick, second after the GPS query.
        /// </summary>
        protected void RequestNetworkRegistration()
        {
            string methodName = "::RequestNetworkRegistration";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            NetworkRegistration command = new NetworkRegistration();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Queues the same command type as Reboot, but is protected, and no path in this class
        /// calls it.
        /// </summary>
        protected void RebootTheTerminal()
        {
            string methodName = "::RebootTheTerminal";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int) Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            RebootTheTerminal command = new RebootTheTerminal();
            AddCommandToTransmitQueue(command);
        }

                
        /// <summary>
        /// Polled on each tick, third in order.
        /// </summary>
        protected void RequestReceiveSignalQuality()
        {
            string methodName = "::RequestReceiveSignalQuality";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            ReceiveSignalQuality command = new ReceiveSignalQuality();
            AddCommandToTransmitQueue(command);
        }

        
        /// <summary>
        /// Startup query, third after the version and command list queries.
        /// </summary>
        protected void RequestManufacturerIdentification()
        {
            string methodName = "::RequestManufacturerIdentification";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.RequestManufacturerIdentification command = new Protocol.Viasat.Commands.RequestManufacturerIdentification();
            AddCommandToTransmitQueue(command);
        }

        
        /// <summary>
        /// Startup query, queued right after the manufacturer query.
        /// </summary>
        protected void RequestModelIdentification()
        {
            string methodName = "::RequestModelIdentification";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.RequestModelIdentification command = new Protocol.Viasat.Commands.RequestModelIdentification();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Polled on each tick, fourth in order.
        /// </summary>
        protected void RequestReceivedSignalStrength()
        {
            string methodName = "::RequestReceivedSignalStrength";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.RequestReceivedSignalStrength command = new Protocol.Viasat.Commands.RequestReceivedSignalStrength();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Startup query, queued after the model query.
        /// </summary>
        protected void RequestRevisionIdentification()
        {
            string methodName = "::RequestRevisionIdentification";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.RequestRevisionIdentification command = new Protocol.Viasat.Commands.RequestRevisionIdentification();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Startup query, queued after the revision query.
        /// </summary>
        protected void RequestSerialNumber()
        {
            string methodName = "::RequestSerialNumber";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.RequestSerialNumber command = new Protocol.Viasat.Commands.RequestSerialNumber();
            AddCommandToTransmitQueue(command);
        }

        
        /// <summary>
        /// Takes no mode argument and is not called anywhere in this class; the command object
        /// alone determines what is sent.
        /// </summary>
        protected void SetGpsOperatingMode()
        {
            string methodName = "::SetGpsOperatingMode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.SetGpsOperatingMode command = new Protocol.Viasat.Commands.SetGpsOperatingMode();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Startup query that polling does not repeat, so PdpAddress refreshes only on the next
        /// startup.
        /// </summary>
        protected void ShowPdpAddress()
        {
            string methodName = "::ShowPdpAddress";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.ShowPdpAddress command = new Protocol.Viasat.Commands.ShowPdpAddress();
            AddCommandToTransmitQueue(command);
        }

        
        /// <summary>
        /// Polled on each tick, last of the seven.
        /// </summary>
        protected void RequestTerminalStatistics()
        {
            string methodName = "::RequestTerminalStatistics";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.TerminalStatistics command = new Protocol.Viasat.Commands.TerminalStatistics();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Polled on each tick, fifth in order.
        /// </summary>
        protected void RequestTerminalTemperatureState()
        {
            string methodName = "::RequestTerminalTemperatureState";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.TerminalTemperatureState command = new Protocol.Viasat.Commands.TerminalTemperatureState();
            AddCommandToTransmitQueue(command);
        }
        

        /// <summary>
        /// Polled on each tick, sixth in order.
        /// </summary>
        protected void RequestTerminalTransmitState()
        {
            string methodName = "::RequestTerminalTransmitState";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.TerminalTransmitState command = new Protocol.Viasat.Commands.TerminalTransmitState();
            AddCommandToTransmitQueue(command);
        }
        

        /// <summary>
        /// Startup query, queued just before the Wi-Fi configuration query.
        /// </summary>
        protected void RequestTerminalVersionInformation()
        {
            string methodName = "::RequestTerminalVersionInformation";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.TerminalVersionInformation command = new Protocol.Viasat.Commands.TerminalVersionInformation();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// Last startup query, and not part of polling.
        /// </summary>
        protected void RequestWiFiConfiguration()
        {
            string methodName = "::RequestWiFiConfiguration";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            Protocol.Viasat.Commands.WiFiConfiguration command = new Protocol.Viasat.Commands.WiFiConfiguration();
            AddCommandToTransmitQueue(command);
        }


        /// <summary>
        /// The steps run in a fixed order. A command that is not an AtCommand is traced and dropped
        /// without reaching listeners, and every AtCommand then has its Response raised. User
        /// commands, replies with no parsed AtResponse and error replies stop after that. The whole
        /// body sits in one try, so an exception from a cast, a split or a type constructor is
        /// traced and swallowed, and properties already written by that reply keep their new
        /// values.
        /// </summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string methodName = "::ProcessReceivedMessage";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            string msg = string.Empty;

            try
            {
                AtCommand atCommand = command as AtCommand;
                if (atCommand == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                                            (int)Debugging.TraceEventId.WarningEvent,
                                            className
                                            + methodName
                                            + ": atCommand == null");
                    return;
                }

                // Every AT response is raised to listeners before any filtering. This includes
                // user commands and error responses, which are not parsed further.
                OnDeviceMessageReceived(atCommand.Response);

                // Responses to custom user commands are only forwarded, never parsed into
                // properties. This keeps free-form replies from overwriting the terminal state.
                if (command.IsUserCommand == true)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                            (int)Debugging.TraceEventId.InformationalEvent,
                                            className
                                            + methodName
                                            + ": user command response received.");
                    return;
                }

                // This check comes after the listener call, so a reply without a parsed AtResponse
                // still reaches listeners.
                if (atCommand.AtResponse == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error,
                                            (int)Debugging.TraceEventId.ErrorEvent,
                                            className
                                            + methodName
                                            + ": atCommand.AtResponse == null");
                    return;
                }

                // msg is overwritten later by the default case and by the catch block; the value
                // set here serves only this trace line.
                msg = ": Received - " + atCommand.AtResponse.Message;
                Debugging.TRACE_EVENT(TraceEventType.Information,
                                        (int)Debugging.TraceEventId.InformationalEvent,
                                        className
                                        + methodName
                                        + msg);

                // Error responses are logged and dropped, so every property keeps its last good
                // value.
                if (atCommand.AtResponse.Error == true)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error,
                                            (int)Debugging.TraceEventId.ErrorEvent,
                                            className
                                            + methodName
                                            + ": atCommand.AtResponse.Error == true");
                    return;
                }

                // Dispatch is on the command body, that is the AT command name, not on the
                // response text.
                string body = atCommand.Body;
                // Cases that need a single value split the payload on spaces and read index 1, so
                // only the token after the first space is used. The raw-text cases store the
                // payload whole.
                switch (body)
                {
                    case "_VATCMDVERS":
                        // The version is taken as the second space-separated token. For example,
                        // "_VATCMDVERS: 1.2" gives "1.2". A reply with no space leaves the
                        // property unchanged.
                        string[] versionParts = atCommand.AtResponse.Payload.Split(' ');
                        if ((versionParts != null) && (versionParts.Length >= 2))
                        {
                            AtCommandInterfaceVersion = versionParts[1];
                        }
                        break;

                    // Stored whole, with no split.
                    case "+CBC":
                        BatteryCharge = atCommand.AtResponse.Payload;
                        break;

                    // The DHCP server reply is accepted but not stored; dhcpServer is only ever
                    // cleared.
                    case "_VDHCP":
                        break;

                    case "_VRFKILL":
                        // The cast assumes a _VRFKILL reply always comes back on a
                        // DisableRfInterface command. Any other command type gives null here, and
                        // the exception is caught and logged below.
                        DisableRfInterface disableRfInterface = atCommand as DisableRfInterface;
                        WifiRfInterface = disableRfInterface.Unblock;
                        break;
                        
                    // The facility lock response is the startup trigger: until StartupComplete is
                    // set, each +CLCK reply queues the identity and configuration queries and one
                    // round of status polls. Once startup is complete, only the FacilityLock
                    // property is updated.
                    case "+CLCK":
                        // The local variable shadows the FacilityLock property on the right-hand
                        // side. The assignment on the next line writes the property from the
                        // command's Unlock value.
                        FacilityLock facilityLock = atCommand as FacilityLock;
                        FacilityLock = facilityLock.Unlock;
                        // If startup is already complete, the reply only refreshes the lock state.
                        // This stops every later unlock from queuing the whole identity query set
                        // again.
                        if (StartupComplete == true) break;
                        // From here, nine queries are queued in a fixed order, and then the seven
                        // status polls.
                        RequestAtCommandInterfaceVersion();
                        ListAvailableAtCommands();
                        RequestManufacturerIdentification();
                        RequestModelIdentification();
                        RequestRevisionIdentification();
                        RequestSerialNumber();
                        ShowPdpAddress();
                        RequestTerminalVersionInformation();
                        // The WiFi configuration query is queued last among the startup queries
                        // because its _VWIFI reply is what sets StartupComplete. If it moved
                        // earlier, startup could be marked complete before the other identity
                        // replies are handled.
                        RequestWiFiConfiguration();
                        // A null argument runs one round of status polls right away instead of
                        // waiting a full 2000 ms timer interval. HandleStatusTimerElapsed does not
                        // read its argument.
                        HandleStatusTimerElapsed(null);
                        break;
                        
                    // The GpsLocationInformationType constructor parses the payload, and the
                    // setter then stores a second copy if it differs.
                    case "_VGPS":
                        GpsLocationInformation = new GpsLocationInformationType(atCommand.AtResponse.Payload);
                        break;

                    // Stored whole.
                    case "+CLAC":
                        AvailableAtCommands = atCommand.AtResponse.Payload;
                        break;
                        
                    case "+CREG":
                        // The payload is split on commas first, and then the first field is split
                        // on a space to get the mode. For example, "+CREG: 2,1" gives mode 2 and
                        // state 1. Each number is cast to its enum without a range check, and a
                        // field that does not parse leaves its property unchanged.
                        string[] creg = atCommand.AtResponse.Payload.Split(',');
                        // A payload without a comma, such as "+CREG: 2", fails this check and
                        // leaves both mode and state unchanged.
                        if ((creg != null) && (creg.Length >= 2))
                        {
                            // For "+CREG: 2,1", creg[0] is "+CREG: 2", so creg0 is ["+CREG:",
                            // "2"].
                            string[] creg0 = creg[0].Split(' ');
                            if ((creg0 == null) || (creg0.Length < 2))
                            {
                                break;
                            }

                            // Mode is written before state, so a listener for the state change
                            // already sees the new mode.
                            int n = 0;
                            if (int.TryParse(creg0[1], out n) == true)
                            {
                                NetworkRegistrationMode = (NetworkRegistrationModeType)n;
                            }


                            n = 0;
                            // creg[1] is parsed as it stands, and any further comma fields are
                            // ignored. int.TryParse also accepts leading and trailing spaces in
                            // the field.
                            if (int.TryParse(creg[1], out n) == true)
                            {
                                NetworkRegistrationState = (NetworkRegistrationStateType) n;
                            }
                        }
                        break;
                        
                    case "_VREBOOT":
                        // The reboot acknowledgement only marks that a reset is in progress. The
                        // base class handles the reset timing.
                        DeviceResetInProgress = true;
                        break;

                    case "_VSQ":
                        // The payload is split on a space and then on commas. For example, "_VSQ:
                        // 0,15,A" gives RxChain 0, ReceiveSignalQuality 15 and RxBeamConfiguration
                        // "A". Fewer than three comma fields leaves all three properties
                        // unchanged.
                        string[] vsq = atCommand.AtResponse.Payload.Split(' ');
                        // A payload with no space, or with fewer than three comma fields after the
                        // space, leaves all three values as they were.
                        if ((vsq != null) && (vsq.Length >= 2))
                        {
                            // For "_VSQ: 0,15,A" this gives ["0", "15", "A"]; a fourth field would
                            // be ignored.
                            string[] vsq1 = vsq[1].Split(',');
                            if ((vsq1 != null) && (vsq1.Length >= 3))
                            {
                                int n = 0;
                                if (int.TryParse(vsq1[0], out n) == true)
                                {
                                    RxChain = n;
                                }

                                n = 0;
                                if (int.TryParse(vsq1[1], out n) == true)
                                {
                                    ReceiveSignalQuality = n;
                                }


                                // Written even when one or both integer fields above failed to
                                // parse.
                                RxBeamConfiguration = vsq1[2];
                            }
                        }
                        break;
                        
                    // The four identity replies below store the payload whole. They come from
                    // startup queries and are not polled.
                    case "+CGMI":
                        ManufacturerIdentification = atCommand.AtResponse.Payload;
                        break;
                        
                    case "+CGMM":
                        ModelIdentification = atCommand.AtResponse.Payload;
                        break;
                        
                    case "+CSQ":
                        // Only the token after the first space is parsed, as an integer. For
                        // example, "+CSQ: 20" gives 20.0. A non-integer value leaves
                        // ReceivedSignalStrength unchanged.
                        string[] csq = atCommand.AtResponse.Payload.Split(' ');
                        if ((csq != null) && (csq.Length >= 2))
                        {
                            int n = 0;
                            if (int.TryParse(csq[1], out n) == false) break;
                            // The int widens to double here.
                            ReceivedSignalStrength = n;
                        }
                        break;
                        
                    case "+CGMR":
                        RevisionIdentification = atCommand.AtResponse.Payload;
                        break;
                        
                    case "+CGSN":
                        SerialNumber = atCommand.AtResponse.Payload;
                        break;
                        
                    case "_VGPSMODE":
                        GpsOperatingMode = atCommand.AtResponse.Payload;
                        break;
                        
                    case "+CGPADDR":
                        // The second space token is split on commas into a context id and an
                        // address text. For example, a reply of the form "+CGPADDR: 2,..." traces
                        // "unknown cid: 2" and stores nothing.
                        string[] cgpaddr = atCommand.AtResponse.Payload.Split(' ');
                        if ((cgpaddr == null) || (cgpaddr.Length < 2))
                        {
                            break;
                        }

                        // Fields after the address text are ignored.
                        string[] cgpaddr2 = cgpaddr[1].Split(',');
                        if ((cgpaddr2 == null) || (cgpaddr2.Length < 2))
                        {
                            break;
                        }

                        // A non-numeric id stops here without a trace.
                        int cid = 0;
                        if (int.TryParse(cgpaddr2[0], out cid) == false)
                        {
                            break;
                        }

                        // Only context id 1 updates PdpAddress.
                        if(cid != 1)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                            (int)Debugging.TraceEventId.WarningEvent,
                                            className
                                            + methodName
                                            + ": unknown cid: "
                                            + cid.ToString());
                            break;
                        }

                        // If the address text does not parse, PdpAddress keeps its previous value.
                        // It is not reset to Any.
                        IPAddress ipAddress = IPAddress.Any;
                        if (IPAddress.TryParse(cgpaddr2[1], out ipAddress) == false)
                        {
                            break;
                        }

                        // The parsed object is a new instance, so the reference check in the
                        // setter raises a notification even for a repeated address.
                        PdpAddress = ipAddress;
                        break;
                        
                    case "_VZSTAT":
                        // Unlike the other cases, this one parses the full response message rather
                        // than the payload.
                        TerminalStatistics = new RouterLibrary.Protocol.Viasat.TerminalStatisticsType(atCommand.Response.Message);
                        break;

                    case "_VTEMP":
                        // A reply with no space leaves both properties unchanged without a trace,
                        // while "_VTEMP: abc" traces "invalid temperature: abc".
                        string[] vTemp = atCommand.AtResponse.Payload.Split(' ');
                        if ((vTemp == null) || (vTemp.Length < 2))
                        {
                            break;
                        }

                        // The reading is parsed as an int, so a decimal reading such as "41.5"
                        // fails TryParse and is traced as invalid.
                        int temp = 0;
                        if (int.TryParse(vTemp[1], out temp) == false)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                            (int)Debugging.TraceEventId.WarningEvent,
                                            className
                                            + methodName
                                            + ": invalid temperature: "
                                            + vTemp[1]);
                            break;
                        }

                        // A reading of exactly 1 is taken as the over-temperature flag, not as a
                        // temperature. In that case Temperature keeps its previous value.
                        if (temp == 1)
                        {
                            OverTemperature = true;
                            break;
                        }

                        // Any other integer clears the flag and becomes the temperature. For
                        // example, "_VTEMP: 42" gives OverTemperature false and Temperature 42.
                        OverTemperature = false;
                        Temperature = temp;
                        break;

                    case "_VZTXS":
                        // Only the token after the first space is compared. "_VZTXS: Normal" gives
                        // false, and a reply with no space leaves the property unchanged.
                        string[] vTxS = atCommand.AtResponse.Payload.Split(' ');
                        if ((vTxS == null) || (vTxS.Length < 2))
                        {
                            break;
                        }

                        // Any transmit state text other than exactly "Normal", including different
                        // letter case, is treated as inhibited.
                        if (vTxS[1] == "Normal")
                        {
                            TerminalTransmitInhibited = false;
                        }
                        else
                        {
                            TerminalTransmitInhibited = true;
                        }
                        break;

                    case "_VVERS":
                        // A reply with no space leaves DeviceVersion unchanged.
                        // terminalVersionInformation is not written by this case.
                        string[] vVers = atCommand.AtResponse.Payload.Split(' ');
                        if ((vVers == null) || (vVers.Length < 2))
                        {
                            break;
                        }

                        // The second space-separated token of the _VVERS reply goes to
                        // DeviceVersion.
                        DeviceVersion = vVers[1];
                        break;

                    // Receiving the WiFi configuration marks startup complete. After that, later
                    // +CLCK replies no longer queue the startup queries again.
                    case "_VWIFI":
                        // WiFiConfiguration is assigned before StartupComplete is set, so a
                        // listener that reacts to the WiFiConfiguration change still sees startup
                        // as incomplete.
                        WiFiConfiguration = new WifiConfigurationType(atCommand.AtResponse.Payload);
                        // The check skips writing StartupComplete again once it is already true.
                        if (StartupComplete == false) StartupComplete = true;
                        break;

                    // Replies for commands without a case here, such as the GPS mode query, are
                    // logged as warnings.
                    default:
                        msg = ": Unknown response - " + atCommand.Response.Message;
                        Debugging.TRACE_EVENT(TraceEventType.Warning,
                                                (int)Debugging.TraceEventId.WarningEvent,
                                                className
                                                + methodName
                                                + msg);

                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the exception text is kept. The reply has already gone to listeners, so
                // nothing else reports the failure.
                msg = ": Exception caught - " + ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error,
                                        (int)Debugging.TraceEventId.ErrorEvent,
                                        className
                                        + methodName
                                        + msg);
            }
        }
        

        /// <summary>
        /// Each status tick queues seven queries. At the 2000 ms interval this is roughly 3.5
        /// commands per second added to the transmit queue, whether or not earlier replies have
        /// arrived.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string methodName = "::HandleStatusTimerElapsed";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            // Neither the unlock nor the Wi-Fi configuration query is among these, so polling on
            // its own never changes FacilityLock or StartupComplete.
            RequestGpsLocationInformation();
            RequestNetworkRegistration();
            RequestReceiveSignalQuality();
            RequestReceivedSignalStrength();
            RequestTerminalTemperatureState();
            RequestTerminalTransmitState();
            RequestTerminalStatistics();
        }

        /// <summary>
        /// The switch has only a default branch, so every XML element goes to the base parser. A
        /// case added above the default would take that element before the base sees it.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)Debugging.TraceEventId.VerboseEventId,
                                  className + methodName);

            string xmlNodeName = reader.Name;
            switch (xmlNodeName)
            {
                default:
                    base.ParseXml(reader);
                    break;
            }
        }


        /// <summary>
        /// Adds no entries of its own; the hashtable gets only what the base writes.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                    (int)Debugging.TraceEventId.VerboseEventId,
                                    className + methodName);

            // call base class implementation last
            base.ToHashtable(hashtable);
        }


        /// <summary>
        /// Reads no entries itself; every entry is passed to the base.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                    (int)Debugging.TraceEventId.VerboseEventId,
                                    className + methodName);

            // call base class implementation last
            base.FromHashtable(entry);
        }

        #endregion


        #region Private Methods
        #endregion
    }
}
