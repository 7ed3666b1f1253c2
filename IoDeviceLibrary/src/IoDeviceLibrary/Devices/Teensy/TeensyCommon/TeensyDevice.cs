/*
 * Models a Teensy-based control board reached over a serial control port. Public methods queue
 * protocol commands, and ProcessReceivedMessage dispatches each reply by its response type,
 * writing the results into a string-keyed property dictionary. Writes to the dictionary-backed
 * properties go through UpdatePropertyValue, which logs the change, raises a change notification
 * and then calls ProcessCalculatedProperties, so the fault flags are recomputed from connection
 * state, input voltage, firmware and SD card state. Losing the connection or a valid input voltage
 * clears board state. Gaining a valid voltage sets the clock, schedules diagnostics and requests
 * status. The Sync methods share one AutoResetEvent, which the reply handler sets when a matching
 * reply arrives.
 */
namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon {
    using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Threading;

    using Apb = IoDeviceLibrary.Devices.Teensy.Apb;
    using Debugging = CommonLibrary.Debugging;
    using StatusCommand = IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon.StatusCommand;
    using TeensyCommand = IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon.TeensyCommand;
    using IsInitCommand = IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon.IsInitCommand;
    using VersionCommand = IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon.VersionCommand;
    using RtcGetCommand = IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon.RtcGetCommand;
    using RtcSetCommand = IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon.RtcSetCommand;
    using ErrorResponse = IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.ErrorResponse;
    using IsInitResponse = IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.IsInitResponse;
    using VersionResponse = IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.VersionResponse;
    using LogGetResponse = IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.LogGetResponse;
    using RtcGetResponse = IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon.RtcGetResponse;
    using ControlInterfaceDevice = CommonLibrary.Devices.ControlInterfaceDevice;
    using InterfaceSerial = CommonLibrary.IO.InterfaceSerial;
    using ConnectionStateType = CommonLibrary.Devices.ConnectionStateType;
    using static IoDeviceLibrary.Devices.Teensy.Apb.Enums;
    using IoDeviceLibrary.Devices.Teensy.Utils.TyCmdUtils;
    using CommonLibrary.Utilities;
    using IoDeviceLibrary.Devices.Teensy.BoardComponents;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Status;
    using ProtoResponse = IoDeviceLibrary.Protocol.Teensy.Responses;
    using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
    using CommonLibrary.Protocol;
    using System.ServiceModel.Channels;
    using IoDeviceLibrary.Devices.Teensy.Shared;

    [ComVisible(false)]
    public class TeensyDevice : ControlInterfaceDevice {
        /// <summary>
        /// Prefix for every trace message written by this class's methods.
        /// </summary>
        private const string className = "TeensyDevice";
        #region PROPERTIES
        public const string DEFAULT_DEVICE_DESCRIPTION = "Teensy Board";
        public const string DEFAULT_DEVICE_NAME = "TEENSY";
        public const int STATUS_LOG_INTERVAL = 0;

        protected string portName;
        private DateTime? lastTimeStatusLogged = null;
        private bool runDiagnosticsOnConnect;
        /// <summary>
        /// Filled by parseHardwareVersion from the version reply's PCA string, and put back to
        /// UNKNOWN on disconnect and during initialization.
        /// </summary>
        public Enums.HardwareVersionType HardwareVersion {
            get { return properties.GetValueOrDefault<Enums.HardwareVersionType>("HardwareVersion"); }
            set { UpdatePropertyValue("HardwareVersion", value); }
        }

        /// <summary>
        /// True from the start of RunDiagnostics until an SdCardTestResponse arrives, whether that
        /// test passes or fails.
        /// </summary>
        public bool DiagnosticsActive {
            get { return properties.GetValueOrDefault<bool>("DiagnosticsActive"); }
            protected set { UpdatePropertyValue("DiagnosticsActive", value); }
        }
        /// <summary>
        /// Stamped on each status timer tick, when the query is queued rather than when the reply
        /// comes back. It is a plain auto-property, so it raises no change event.
        /// </summary>
        public DateTime? LastStatusCheck { get; protected set; }

        /// <summary>
        /// Name of the serial port the board is on (empty while none is set).
        /// </summary>
        public string PortName {
            get { return portName ?? string.Empty; }
        }
        public string FaultDescription {
            get { return properties.GetValueOrDefault<string>("FaultDescription"); }
            protected set { UpdatePropertyValue("FaultDescription", value); }
        }
        /// <summary>
        /// Gives subclasses access to the child components that ProcessReceivedMessage offers
        /// unclaimed replies to.
        /// </summary>
        protected Dictionary<String, BoardComponent> ChildBoards { get { return childBoards; } }
        /// <summary>
        /// Compared case-insensitively with the board name in each VersionResponse. Unless a
        /// subclass overrides it, or the board itself reports "unknown", every version reply closes
        /// the connection as the wrong board.
        /// </summary>
        public virtual string DeviceType {
            get { return "unknown"; }
        }
        /// <summary>
        /// Lowercased device type, sent as the prefix of the version command.
        /// </summary>
        private string CommandPrefix { get { return DeviceType.ToLower(); } }
        public virtual TeensyVersionInfo VersionInfo {
            get { return properties.GetValueOrDefault<TeensyVersionInfo>("VersionInfo"); }
            protected set { UpdatePropertyValue("VersionInfo", value); }
        }

        public bool SdCardPresent {
            get { return properties.GetValueOrDefault<bool>("SdCardPresent"); }
            set { UpdatePropertyValue("SdCardPresent", value); }
        }

        public string SdCardTestDetails {
            get { return properties.GetValueOrDefault<string>("SdCardTestDetails"); }
            set { UpdatePropertyValue("SdCardTestDetails", value); }
        }
        public Enums.TeensySdCardTestResultParameter SdCardTestResult {
            get { return properties.GetValueOrDefault<Enums.TeensySdCardTestResultParameter>("SdCardTestResult"); }
            set { UpdatePropertyValue("SdCardTestResult", value); }
        }

        /// <summary>
        /// The order matters here. Disconnect handling runs while the base still reports the old
        /// state. The dictionary copy is written with doNotRaiseEvent, and the recompute inside
        /// UpdatePropertyValue still reads the old base value. Only the explicit
        /// ProcessCalculatedProperties call after the base is set sees the new state.
        /// </summary>
        public override ConnectionStateType ConnectionState {
            get { return base.ConnectionState; }
            protected set {
                ConnectionStateType oldValue = base.ConnectionState;
                bool connectionStateChanged = !(oldValue == value);
                // Only a move away from Connected clears board state. For example, going from
                // Not_Connected to Cannot_Connect does not call handleBoardDisconnected.
                if(oldValue == ConnectionStateType.Connected && value != ConnectionStateType.Connected) {
                    handleBoardDisconnected();
                }
                UpdatePropertyValue("ConnectionState", value, false, true);
                base.ConnectionState = value;
                if(connectionStateChanged) {
                    ProcessCalculatedProperties("ConnectionState");
                }
            }
        }

        /// <summary>
        /// Exposes the backing dictionary to other code in this assembly.
        /// </summary>
        internal PropertyDictionary Properties => properties;
        /// <summary>
        /// Read-only. It changes only when a LogGetResponse reply is processed.
        /// </summary>
        public Apb.Enums.TeensyLogLevelType LogLevel => properties.GetValueOrDefault<Apb.Enums.TeensyLogLevelType>("LogLevel");
        public virtual bool ValidVin {
            get { return properties.GetValueOrDefault<bool>("ValidVin"); }
            // The transition handlers run before the new value is stored. A stored true followed
            // by false calls handleValidVinLost. A value the dictionary reports as changed to
            // true, including the first set, calls handleValidVinDetected. After that,
            // UpdatePropertyValue stores the value and recomputes the faults.
            protected set {
                if(properties.ContainsKey("ValidVin") && properties.GetValueOrDefault<bool>("ValidVin") == true && value == false) {
                    handleValidVinLost();
                } else if(properties.PropertyChanged("ValidVin", value) && value == true) {
                    handleValidVinDetected();
                }
                UpdatePropertyValue("ValidVin", value);
            }
        }

        /// <summary>
        /// Taken from each IsInitResponse and reset to zero on disconnect and initialization.
        /// </summary>
        public Voltage VdcIn {
            get { return properties.GetValueOrDefault<Voltage>("VdcIn"); }
            protected set { UpdatePropertyValue("VdcIn", value); }
        }

        /// <summary>
        /// Non-fatal fault flag, written by ProcessCalculatedProperties (firmware update needed, SD
        /// card missing) and cleared by handleValidVinLost.
        /// </summary>
        public bool IsFaulted {
            get { return properties.GetValueOrDefault<bool>("IsFaulted"); }
            protected set {
                UpdatePropertyValue("IsFaulted", value);

            }
        }
        /// <summary>
        /// Fatal fault flag, set for a failed connection or an invalid input voltage.
        /// </summary>
        public bool IsFatallyFaulted {
            get { return properties.GetValueOrDefault<bool>("IsFatallyFaulted"); }
            protected set {
                UpdatePropertyValue("IsFatallyFaulted", value);
            }
        }
        /// <summary>
        /// Reset to zero on disconnect and on loss of valid input voltage.
        /// </summary>
        public int FirmwareUpdateAttempts {
            get { return properties.GetValueOrDefault<int>("FirmwareUpdateAttempts"); }
            set { UpdatePropertyValue("FirmwareUpdateAttempts", value); }
        }
        public String FirmwareRequiredVersion {
            get { return properties.GetValueOrDefault<String>("FirmwareRequiredVersion"); }
            set { UpdatePropertyValue("FirmwareRequiredVersion", value); }
        }
        public bool FirmwareUpdateRequired {
            get { return properties.GetValueOrDefault<bool>("FirmwareUpdateRequired"); }
            set { UpdatePropertyValue("FirmwareUpdateRequired", value); }
        }

        public bool FirmwareIsUpdating {
            get { return properties.GetValueOrDefault<bool>("FirmwareIsUpdating"); }
            set { UpdatePropertyValue("FirmwareIsUpdating", value); }
        }

        /// <summary>
        /// Written with forceRaiseEvent, so a new error that compares equal to the stored one still
        /// notifies listeners.
        /// </summary>
        public TeensyCommandError CommandError {
            get { return properties.GetValueOrDefault<TeensyCommandError>("CommandError"); }
            private set { UpdatePropertyValue("CommandError", value, true); }
        }

        /// <summary>
        /// Also forced, so each RtcGetResponse raises a change event even when the clock value
        /// repeats.
        /// </summary>
        public DateTime Rtc {
            get { return properties.GetValueOrDefault<DateTime>("Rtc"); }
            private set { UpdatePropertyValue("Rtc", value, true); }
        }
        #endregion PROPERTIES

        #region PROTECTED variables
        /// <summary>
        /// Backing store for the dictionary-based properties. Their getters return the type's
        /// default when a key has never been set.
        /// </summary>
        protected PropertyDictionary properties = new PropertyDictionary();
        /// <summary>
        /// Child components keyed by name. ProcessReceivedMessage offers them unclaimed replies in
        /// enumeration order.
        /// </summary>
        Dictionary<String, BoardComponent> childBoards = new Dictionary<string, BoardComponent>();
        #endregion PROTECTED variables

        #region CONSTRUCTORS
        public TeensyDevice() {
            String methodName = "::TeensyDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
        }
        #endregion CONSTRUCTORS

        #region UTILITY
        /// <summary>
        /// Maps the exact PCA string to a hardware version, and any unlisted string to UNKNOWN. It
        /// is called only after the reply's board name has matched DeviceType.
        /// </summary>
        private void parseHardwareVersion(TeensyVersionInfo versionInfo) {
            string methodName = "::parseHardwareType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            switch(versionInfo.Pca) {
                case "119330-02":
                    HardwareVersion = Enums.HardwareVersionType.MPB_1;
                    break;
                case "120703-02":
                    HardwareVersion = Enums.HardwareVersionType.MPB_2;
                    break;
                case "121250-02":
                    HardwareVersion = Enums.HardwareVersionType.MPB_3;
                    break;
                case "120060-02":
                    HardwareVersion = Enums.HardwareVersionType.PMB_3;
                    break;
                case "120550-02":
                    HardwareVersion = Enums.HardwareVersionType.PMB_4;
                    break;
                case "121260-02":
                    HardwareVersion = Enums.HardwareVersionType.PMB_5;
                    break;
                default:
                    HardwareVersion = Enums.HardwareVersionType.UNKNOWN;
                    break;
            }
        }

        /// <summary>
        /// The log line includes the serial port name when a control port exists. If the port is
        /// not an InterfaceSerial, the name concatenates as empty.
        /// </summary>
        protected virtual void logTeensyEvent(string eventDescription, TraceEventType eventType = TraceEventType.Warning) {
            if(ControlPort != null) Debugging.TRACE_EVENT(eventType, (int)eventType, DeviceName + "Device (" + (ControlPort as InterfaceSerial)?.PortName + ") -> " + eventDescription);
            else Debugging.TRACE_EVENT(eventType, (int)eventType, DeviceName + "Device -> " + eventDescription);
        }

        /// <summary>
        /// Fallback lookup for GetProperty on public instance properties. It returns null both when
        /// no such property exists and when its value is null.
        /// </summary>
        object getPropertyValueByReflection(string propertyName) {
            System.Reflection.PropertyInfo propInfo = this.GetType().GetProperty(propertyName);
            if(propInfo != null) {
                return propInfo.GetValue(this);
            } else {
                return null;
            }
        }

        /// <summary>
        /// Runs on the thread pool, so the caller (the ValidVin setter on the reply path) is not
        /// blocked by the wait or by diagnostics. A wait of zero skips the log line, and Sleep(0)
        /// only yields the thread.
        /// </summary>
        private void waitAndRunBoardDiagnosticsAsync(int waitMilliseconds = 0) {
            String methodName = "::ProcessCalculatedProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            Task RunDiagnosticsTask = Task.Run(() => {
                if(waitMilliseconds != 0) {
                    logTeensyEvent(String.Format("Waiting {0} milliseconds before running board diagnostics.", waitMilliseconds), TraceEventType.Information);
                }
                System.Threading.Thread.Sleep(waitMilliseconds);
                logTeensyEvent("Running board diagnostics", TraceEventType.Warning);
                RunDiagnostics(true);
            });
        }

        /// <summary>
        /// Replaces the version with the NullVersion placeholder. Called on disconnect and during
        /// initialization.
        /// </summary>
        protected virtual void resetVersionInfo() {
            VersionInfo = TeensyVersionInfo.NullVersion();
        }

        /// <summary>
        /// Casts the reply to VersionResponse and maps it. ProcessReceivedMessage calls it only for
        /// that response type, and subclasses can override it to build their own version info.
        /// </summary>
        protected virtual TeensyVersionInfo parseVersionResponse(IDeviceMessage commandResponse) {
            String methodName = "::processConcreteBoardVersionResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            return Mapper.FromResponse((VersionResponse)commandResponse);
        }

        #endregion UTILITY

        #region PROCESSING STUFF
        /// <summary>
        /// Shared by QueryStatusSync, QueryInputVoltageSync and QueryVersion(int). Each call
        /// replaces it and none clears it, so later matching replies keep setting the most recent
        /// event.
        /// </summary>
        AutoResetEvent syncCommandEvent = null;

        #region MANAGE STATE OF THE TEENSY BOARD AND FIRING EVENTS
        /// <summary>
        /// Clears board-derived state through the property setters. For example, if ValidVin was
        /// true, setting it false runs handleValidVinLost, which marks the board fatally faulted.
        /// The ConnectionState setter's final recompute then applies the new state: Cannot_Connect
        /// rewrites the description, while other non-connected states keep the flags.
        /// </summary>
        protected virtual void handleBoardDisconnected() {
            string methodName = "::handleBoardDisconnected";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            resetVersionInfo();
            ValidVin = false;
            SdCardPresent = false;
            FirmwareIsUpdating = false;
            FirmwareUpdateRequired = false;
            FirmwareUpdateAttempts = 0;
            FirmwareRequiredVersion = "";
            VdcIn = (Voltage)0.0;
            HardwareVersion = Enums.HardwareVersionType.UNKNOWN;
        }
        /// <summary>
        /// Sets the fatal flag and its description directly. The following store of ValidVin then
        /// recomputes, which for a connected board gives the same result.
        /// </summary>
        protected virtual void handleValidVinLost() {
            string methodName = "::handleValidVinLost";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            SdCardPresent = false;
            FirmwareIsUpdating = false;
            FirmwareUpdateRequired = false;
            FirmwareUpdateAttempts = 0;
            FirmwareRequiredVersion = "";
            IsFatallyFaulted = true;
            IsFaulted = false;
            FaultDescription = "Invalid input voltage";
        }
        /// <summary>
        /// Order of effects: the RTC set is queued first, the status query is queued immediately,
        /// and the diagnostics commands are queued only after the one-second delay on a background
        /// task.
        /// </summary>
        protected virtual void handleValidVinDetected() {
            string methodName = "::HandleValidVinDetected";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            SetRtc(DateTime.Now);
            waitAndRunBoardDiagnosticsAsync(1000);
            QueryStatus();
        }
        /// <summary>
        /// Derives dependent state after a property changes. Keys outside the two lists below do
        /// nothing, which also keeps the IsFaulted and IsFatallyFaulted writes at the end from
        /// recursing.
        /// </summary>
        protected virtual void ProcessCalculatedProperties(string propKey) {
            string methodName = "::ProcessCalculatedProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            // Clears the update-required flag when VersionInfo.Equals reports a match with the
            // required version string.
            if(propKey == "FirmwareRequiredVersion" || propKey == "VersionInfo") {
                if(VersionInfo.Equals(FirmwareRequiredVersion)) {
                    FirmwareUpdateRequired = false;
                }
            }
            if(propKey == "ConnectionState" ||
               propKey == "ValidVin" ||
               propKey == "FirmwareUpdateRequired" ||
               propKey == "VersionInfo" ||
               propKey == "SdCardPresent") {
                bool faultConditionArises = false, nonFatalFault = false;
                // Precedence: Cannot_Connect is fatal. When connected, bad input voltage is fatal,
                // then a firmware update or a missing SD card is non-fatal, first match wins.
                // Example: connected, valid Vin, no update needed, no SD card gives IsFaulted
                // true, IsFatallyFaulted false and "SD Card not present". With no fault found,
                // FaultDescription keeps its previous text.
                if(ConnectionState == ConnectionStateType.Cannot_Connect) {
                    faultConditionArises = true;
                    FaultDescription = "Unable to connect to device";
                } else if(ConnectionState == ConnectionStateType.Connected) {
                    if(!ValidVin) {
                        faultConditionArises = true;
                        FaultDescription = "Invalid input voltage";
                    } else if(FirmwareUpdateRequired) {
                        nonFatalFault = true;
                        FaultDescription = "Firmware update required";
                    } else if(!SdCardPresent) {
                        nonFatalFault = true;
                        FaultDescription = "SD Card not present";
                    }
                } else {
                    // Any other connection state carries the current flags forward unchanged.
                    nonFatalFault = IsFaulted;
                    faultConditionArises = IsFatallyFaulted;
                }
                IsFaulted = nonFatalFault;
                IsFatallyFaulted = faultConditionArises;
            }
        }

        #endregion

        #region SET PROPERTIES
        /// <summary>
        /// Central write path. It compares the new value with the stored one, logs and stores it if
        /// it changed, raises OnPropertyChanged unless doNotRaiseEvent is set, and recomputes
        /// dependent properties only on a real change. The first write of a key always counts as a
        /// change.
        /// </summary>
        internal virtual void UpdatePropertyValue<T>(string propKey, T propValue, bool forceRaiseEvent = false, bool doNotRaiseEvent = false) {
            bool noPreviousValue = false;
            bool valueChanged;
            T currentValue = default(T);

            // grab the previous value if it exists
            if(!properties.ContainsKey(propKey)) {
                valueChanged = true;
                noPreviousValue = true;
            } else {
                currentValue = properties.GetValue<T>(propKey);
                // do this to avoid rounding problems pushing the values to different numbers in ways they shouldn't.
                // i.e. don't send an event just because the digits in 8.712 became 8.7120 or some such
                if(propValue is double || propValue is float || propValue is decimal) {
                    // Compares at two decimals. Example: stored 8.712 and new 8.714 both round to
                    // 8.71, so nothing happens. Stored 8.714 and new 8.716 round to 8.71 and 8.72,
                    // so the change is applied. A value outside decimal range makes
                    // Convert.ToDecimal throw OverflowException.
                    valueChanged = Math.Round(Convert.ToDecimal(propValue), 2) != Math.Round(Convert.ToDecimal(currentValue), 2);
                } else {
                    valueChanged = !EqualityComparer<T>.Default.Equals(currentValue, propValue);
                }
            }

            if(valueChanged) {
                // Status objects are logged as compact JSON, and other values through ToString. A
                // null new value reaching the ToString calls throws NullReferenceException.
                var statusProperty = propValue as TeensyLibrary.Devices.TeensyCommon.TeensyStatusProperty;

                if(statusProperty != null) {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY,
                        DeviceName + "Device (" + (ControlPort as InterfaceSerial)?.PortName + ") StatusChanged -> " + Newtonsoft.Json.JsonConvert.SerializeObject(statusProperty, Newtonsoft.Json.Formatting.None));
                } else if(noPreviousValue) {
                    logTeensyEvent("Property '" + propKey + "' changed from [] to [" + propValue.ToString() + "]", TraceEventType.Verbose);
                } else {
                    logTeensyEvent(String.Format("Property '{0}' changed from [{1}] to [{2}]", propKey, currentValue, propValue.ToString()), TraceEventType.Verbose);
                }

                // The value is stored before the event is raised, so handlers read the new value.
                // doNotRaiseEvent suppresses only the event, not the recompute below.
                properties.AddOrUpdate<T>(propKey, propValue);
                if(!doNotRaiseEvent) {
                    OnPropertyChanged(propKey);
                }
            } else if(forceRaiseEvent) {
                // A forced event re-announces the unchanged value without storing it or
                // recomputing anything.
                logTeensyEvent(String.Format("Property '{0}' value remains [{1}], but forceRaiseEvent was requested.", propKey, currentValue), TraceEventType.Verbose);
                OnPropertyChanged(propKey);
            }
            if(valueChanged)
                ProcessCalculatedProperties(propKey);
        }
        /// <summary>
        /// The timer interval is set before base initialization and the description and timeout
        /// after it. The seeding below goes straight to UpdatePropertyValue, so setter side effects
        /// such as the ValidVin and ConnectionState handlers do not run.
        /// </summary>
        protected override void InitializeProperties() {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;
            base.InitializeProperties();
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // DO THIS SO THESE PROPERTIES TRIGGER PROCESS CALCULATED PROPERTIES ON FIRST SET IN INITIALIZATION
            // (CODE PREVIOUSLY EMBEDDED IN UPDATE PROPERTIES WAS THROWING EXCEPTIONS BECAUSE THERE WAS NO PRIOR VALUE SET,
            // AND THERE WAS NO WAY WITHIN THE CURRENT PROPERTIES HANDLING TO DETECT THAT IS WAS ONLY PART OF INITIALIZATION (I.E. NO PRIOR VALUE SET).
            this.UpdatePropertyValue("DiagnosticsActive", false);
            this.UpdatePropertyValue("FirmwareIsUpdating", false);
            this.UpdatePropertyValue("IsFaulted", false);
            this.UpdatePropertyValue("IsFatallyFaulted", false);
            this.UpdatePropertyValue("FirmwareUpdateRequired", false);
            this.UpdatePropertyValue("FirmwareUpdateAttempts", 0);
            // Seeds only the dictionary copy of the connection state. The base value is left
            // untouched.
            this.UpdatePropertyValue("ConnectionState", ConnectionStateType.Not_Connected);
            this.UpdatePropertyValue("VdcIn", (Voltage)0.0);
            resetVersionInfo();
            HardwareVersion = Enums.HardwareVersionType.UNKNOWN;
        }

        /// <summary>
        /// Adds only a trace entry before delegating to the base.
        /// </summary>
        protected override void CloseConnection(string reason) {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            base.CloseConnection(reason);
        }

        /// <summary>
        /// Drops any bytes already in the receive buffer before queueing the voltage and version
        /// queries. The later version reply marks startup complete.
        /// </summary>
        protected override void StartupQuery() {
            string methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            base.StartupQuery();
            ControlPort.ClearReceiveBuffer();
            QueryInputVoltage();
            QueryVersion();
        }
        #endregion
        #region DIAGNOSTICS
        /// <summary>
        /// Queues board-specific diagnostics, then an SD card disable, enable and test. The methods
        /// only queue commands, so DiagnosticsActive stays true until the test reply is handled.
        /// </summary>
        public void RunDiagnostics(bool isOnConnectAutoRun) {
            string methodName = "::RunBoardDiagnostics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            DiagnosticsActive = true;
            runBoardSpecificDiagnostics(isOnConnectAutoRun);
            logTeensyEvent("RunDiagnostics -> Disabling SdCard...", TraceEventType.Warning);
            DisableSdCard();
            logTeensyEvent("RunDiagnostics -> Re-enabling SdCard...", TraceEventType.Warning);
            EnableSdCard();
            logTeensyEvent("RunDiagnostics -> Running SDCard tests...", TraceEventType.Warning);
            RunSdCardTest();
        }
        /// <summary>
        /// Hook for subclasses. The base does nothing with the auto-run flag.
        /// </summary>
        protected virtual void runBoardSpecificDiagnostics(bool isOnConnectAutoRun) {
            string methodName = "::RunBoardSpecificDiagnostics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
        }
        #endregion
        #region COMMAND PROCESSING
        /// <summary>
        /// Reached from the fall-through branch of ProcessReceivedMessage once no child component
        /// claims the reply. A VersionResponse is caught by an earlier branch there, so the version
        /// handling here runs only when the method is called directly, and it does not check the
        /// board type.
        /// </summary>
        protected virtual void ProcessCommandResponse(TeensyCommand command) {
            string methodName = "::ProcessCommandResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            if(command.Response is ProtoResponse.TeensyCommon.VersionResponse) {
                TeensyVersionInfo versionInfo = Mapper.FromResponse((ProtoResponse.TeensyCommon.VersionResponse)command.Response);
                UpdatePropertyValue("VersionInfo", versionInfo);
                StartupComplete = true;
                QueryStatus();
            }
        }
        /// <summary>
        /// Dispatch order matters. Error replies come first, then a status command's CMD_NOT_FOUND,
        /// then any other non-OK code, and only then the typed replies. Listeners are notified
        /// before the null check, so they also see empty responses. Every exception is caught and
        /// logged, not rethrown.
        /// </summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command) {
            string methodName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            try {
                // A command that is not a TeensyCommand gives null here. The next line then
                // throws, and the catch below logs it.
                TeensyCommand theCommand = command as TeensyCommand;
                OnDeviceMessageReceived(theCommand.Response);
                if(command.Response == null) {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.ResultCodes.FUNCTION_FAILURE, className + methodName + ": empty response.");
                    return;
                }
                string debugstr = ": Received - " + theCommand.Response.Message;
                logTeensyEvent(className + methodName + debugstr, TraceEventType.Information);
                string responseText;
                if(command.Response is ErrorResponse) {
                    ErrorResponse response = (ErrorResponse)command.Response;
                    responseText = command.GetType().Name + " returned an error Response: " + response.ErrorDescription;
                    CommandError = new TeensyCommandError(response.ErrorDescription, response.Exception);
                    logTeensyEvent(responseText, TraceEventType.Warning);

                } else if(command is StatusCommand && ((TeensyResponse)command.Response).ErrorCode == ErrorCodeType.CMD_NOT_FOUND) {
                    // A status command the board does not recognise is taken to mean there is no
                    // valid input voltage. Setting ValidVin false then runs the voltage-lost
                    // handler if it was true.
                    CommandError = new TeensyCommandError("StatusCommand returned CMD_NOT_FOUND. Assuming invalid input voltage.", null);
                    responseText = "StatusCommand returned CMD_NOT_FOUND. Assuming invalid input voltage.";
                    logTeensyEvent(responseText, TraceEventType.Warning);
                    ValidVin = false;
                } else if(((TeensyResponse)command.Response).ErrorCode != ErrorCodeType.CMD_OK) {
                    // A non-OK code skips all the typed branches below, including their sync-event
                    // signalling, so a waiting Sync call times out.
                    CommandError = new TeensyCommandError("Teensy board returned an error code: " + ((TeensyResponse)command.Response).ErrorCode, null);
                    responseText = "Teensy board returned an error code: " + ((TeensyResponse)command.Response).ErrorCode;
                    logTeensyEvent(responseText, TraceEventType.Warning);

                } else if(command.Response is IsInitResponse) {
                    // ValidVin is assigned first, so its transition handlers run before VdcIn is
                    // stored. On a false-to-true change, the detected handler queues a status
                    // query and this branch queues another.
                    ValidVin = (((IsInitResponse)command.Response).IsValid);
                    VdcIn = (Voltage)(((IsInitResponse)command.Response).Voltage);
                    if(ValidVin) {
                        QueryStatus();

                    }
                    // Signalled only when the reply belongs to an IsInitCommand.
                    if(syncCommandEvent != null && command is IsInitCommand)
                        syncCommandEvent.Set();
                } else if(command.Response is VersionResponse) {
                    // The version is stored before the board check, so it is updated even when the
                    // board turns out to be the wrong type.
                    TeensyVersionInfo versionInfo = parseVersionResponse(command.Response);
                    VersionInfo = versionInfo;

                    // disconnect automatically if we find that we've connected to the wrong teensy type.
                    if(DeviceType.ToLower() == versionInfo.Board.ToLower()) {
                        // StartupComplete is set and logged only the first time.
                        if(!StartupComplete) {
                            responseText = "VersionResponse received, board startup is now complete. Board version = " + versionInfo.Version;
                            logTeensyEvent(responseText, TraceEventType.Warning);
                            StartupComplete = true;
                        }
                        parseHardwareVersion(versionInfo);
                    } else {
                        Close("Connected to the wrong Teensy (intended: " + DeviceType + ", actual: " + versionInfo.Board + ").");
                    } // if version is wrong
                    if(syncCommandEvent != null && command is VersionCommand)
                        syncCommandEvent.Set();
                } else if(command.Response is LogGetResponse) {
                    // Maps the reply's log level parameter to the library enum before storing it.
                    Apb.Enums.TeensyLogLevelType logLevel = Mapper.FromCommandParameter(((LogGetResponse)command.Response).LogLevel);
                    UpdatePropertyValue("LogLevel", logLevel);
                } else if(command.Response is RtcGetResponse) {
                    // Uses the forced-event setter, so repeated clock readings still notify.
                    Rtc = ((RtcGetResponse)command.Response).RtcValue;
                } else if(command.Response is SdCardStatusResponse) {
                    // The SD card status reply sets SdCardPresent, which feeds the non-fatal fault
                    // check.
                    SdCardPresent = ((SdCardStatusResponse)command.Response).SdCardOk;
                } else if(command.Response is SdCardTestResponse) {
                    // Any result other than NO_ERROR is logged with the detail JSON. In both
                    // outcomes this reply ends the diagnostics sequence.
                    Enums.TeensySdCardTestResultParameter testResult = Mapper.FromResponse(((SdCardTestResponse)command.Response).TestError);
                    string testDetails = ((SdCardTestResponse)command.Response).TestDetailJson;
                    if(testResult != Enums.TeensySdCardTestResultParameter.NO_ERROR) {
                        responseText = "SD Card test FAILED. Result:" + testResult.ToString() + ", Detail:" + Environment.NewLine + testDetails;
                        logTeensyEvent(responseText, TraceEventType.Warning);
                    } else {
                        responseText = "SD Card test finished successfully";
                        logTeensyEvent(responseText, TraceEventType.Warning);
                    }
                    responseText = "Diagnostics sequence finished. Setting DiagnosticsActive to FALSE";
                    logTeensyEvent(responseText, TraceEventType.Warning);
                    DiagnosticsActive = false;
                } else {
                    // Sync waiters are released only for status, input-voltage and version
                    // commands. Responses reaching this fall-through branch are signalled here;
                    // IsInitResponse and VersionResponse are signalled in their typed branches above.
                    if(syncCommandEvent != null) {
                        if(command is StatusCommand || command is IsInitCommand || command is VersionCommand)
                            syncCommandEvent.Set();
                    }

                    // Let subdevices process the message first
                    foreach(KeyValuePair<String, BoardComponent> subDevice in childBoards) {
                        // The first child component that returns true consumes the reply, and
                        // ProcessCommandResponse is not called for it.
                        if(subDevice.Value.ProcessCommandResponse((TeensyCommand)command))
                            return;
                    }

                    ProcessCommandResponse(theCommand);
                }
            } catch(Exception ex) {
                // The exception is written twice: as a device warning and as an error trace.
                string responseText = ": Exception caught - " + ex.ToString();
                logTeensyEvent(className + methodName + responseText, TraceEventType.Warning);
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + responseText);
            }
        }
        #endregion

        #region STATUS
        /// <summary>
        /// Polls status while the input voltage is valid. Otherwise it keeps re-checking the
        /// voltage until an IsInitResponse reports it valid.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e) {
            string methodName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            if(ValidVin) QueryStatus();
            else QueryInputVoltage();
            LastStatusCheck = DateTime.Now;
        }
        #endregion STATUS
        #endregion PROCESSING STUFF


        #region ATTRIBUTES

        /// <summary>
        /// Only sends the new level. The LogLevel property changes only after a QueryLogLevel
        /// reply.
        /// </summary>
        public void SetLogLevel(TeensyLogLevelType logLevel) {
            string methodName = "::SetLogLevel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new Protocol.Teensy.Commands.TeensyCommon.LogSetCommand(Mapper.ToCommandParameter(logLevel)));
        }

        /// <summary>
        /// The reply is handled in the LogGetResponse branch, which updates LogLevel.
        /// </summary>
        public void QueryLogLevel() {
            string methodName = "::QueryLogLevel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new LogGetCommand());
        }
        #endregion ATTRIBUTES

        #region COMMANDS
        /// <summary>
        /// Sends IsInitCommand. Its reply sets ValidVin and VdcIn and may release
        /// QueryInputVoltageSync.
        /// </summary>
        public virtual void QueryInputVoltage() {
            string methodName = "::QueryBoardInfo";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            Protocol.Teensy.Commands.TeensyCommon.IsInitCommand boardInfoCommand = new Protocol.Teensy.Commands.TeensyCommon.IsInitCommand();
            AddCommandToTransmitQueue(boardInfoCommand);
        }
        /// <summary>
        /// Does nothing in this class. The timer, the voltage handlers and the version path call
        /// it, so a subclass must override it for status to be requested.
        /// </summary>
        public virtual void QueryStatus() {
        }
        /// <summary>
        /// Returns true if a status reply sets the event within the timeout. A timeout of -1 waits
        /// indefinitely, and other negative values throw ArgumentOutOfRangeException.
        /// </summary>
        public bool QueryStatusSync(int commandTimeout) {
            syncCommandEvent = new AutoResetEvent(false);
            QueryStatus();
            if(syncCommandEvent.WaitOne(TimeSpan.FromMilliseconds(commandTimeout)))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Same pattern for the input-voltage query. It returns true only if an error-free
        /// IsInitResponse arrives in time.
        /// </summary>
        public bool QueryInputVoltageSync(int commandTimeout) {
            syncCommandEvent = new AutoResetEvent(false);
            QueryInputVoltage();
            if(syncCommandEvent.WaitOne(TimeSpan.FromMilliseconds(commandTimeout)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Soft reset sent as a protocol command over the open connection.
        /// </summary>
        public virtual void ResetBoard() {
            string methodName = "::QueryBoardInfo";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            logTeensyEvent("Sending board reset command...", TraceEventType.Verbose);
            Protocol.Teensy.Commands.TeensyCommon.ResetCommand resetCommand = new Protocol.Teensy.Commands.TeensyCommon.ResetCommand();
            AddCommandToTransmitQueue(resetCommand);
        }

        /// <summary>
        /// Closes the connection before calling TyCmd on the port name, then reopens it in finally,
        /// so the port is reopened even when the reset throws. The exception is rethrown after it
        /// is logged and the connection is reopened.
        /// </summary>
        public virtual void HardResetBoard() {
            string methodName = "::HardResetBoard";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            logTeensyEvent("HardResetBoard -> Closing Teensy connection before reset", TraceEventType.Warning);
            CloseConnection("hard-reset requested");
            logTeensyEvent("HardResetBoard -> Hard-resetting teensy board using TyCmd...", TraceEventType.Warning);
            try {
                TyCmdBoardReset boardReset = new TyCmdBoardReset();
                boardReset.ResetBoard(((InterfaceSerial)ControlPort).PortName);
                logTeensyEvent("HardResetBoard -> hard reset success", TraceEventType.Warning);
            } catch(Exception e) {
                logTeensyEvent("HardResetBoard -> hard reset failed: [" + e.Message + "]", TraceEventType.Error);
                throw;
            } finally {
                logTeensyEvent("HardResetBoard -> re-opening connection", TraceEventType.Warning);
                OpenConnection();
            }


        }

        /// <summary>
        /// The version reply validates the board type and completes startup.
        /// </summary>
        public virtual void QueryVersion() {
            string methodName = "::QueryVersion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            VersionCommand versionCommand = new VersionCommand(CommandPrefix);
            AddCommandToTransmitQueue(versionCommand);
        }

        /// <summary>
        /// Returns true once an error-free version reply has been processed. This holds even for a
        /// wrong board, since the close happens before the event is set.
        /// </summary>
        public bool QueryVersion(int commandTimeout) {
            syncCommandEvent = new AutoResetEvent(false);
            QueryVersion();
            if(syncCommandEvent.WaitOne(TimeSpan.FromMilliseconds(commandTimeout)))
                return true;
            else
                return false;
        }
        /// <summary>
        /// RunDiagnostics queues this right after the disable command.
        /// </summary>
        public virtual void EnableSdCard() {
            string methodName = "::EnableSdCard";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new SdCardEnableCommand());
        }
        /// <summary>
        /// The reply updates SdCardPresent.
        /// </summary>
        public virtual void QuerySdCardStatus() {
            string methodName = "::QuerySdCardStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new SdCardStatusCommand());
        }
        public virtual void DisableSdCard() {
            string methodName = "::DisableSdCard";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new SdCardDisableCommand());
        }
        /// <summary>
        /// The reply logs the result and clears DiagnosticsActive.
        /// </summary>
        public virtual void RunSdCardTest() {
            string methodName = "::RunSdCardTest";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new SdCardTestCommand());
        }

        /// <summary>
        /// The reply updates Rtc with a forced change event.
        /// </summary>
        public void QueryRtc() {
            string methodName = "::QueryRtc";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new RtcGetCommand());
        }

        /// <summary>
        /// Also queued automatically when a valid input voltage is first detected.
        /// </summary>
        public void SetRtc(DateTime newValue) {
            string methodName = "::SetRtc";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.ResultCodes.FUNCTION_ENTRY, className + methodName);
            AddCommandToTransmitQueue(new RtcSetCommand(newValue));
        }
        #endregion COMMANDS

        /// <summary>
        /// Lets code elsewhere in this assembly queue commands on this device through the base
        /// queue.
        /// </summary>
        internal void AddCommandToTransmitQueue(IDeviceCommand deviceCommand) {
            base.AddCommandToTransmitQueue(deviceCommand);
        }

        #region EXTERNAL INTERFACE METHODS
        /// <summary>
        /// Looks in the property dictionary first, then in public instance properties by
        /// reflection. A null reflected value is treated as not found. The text passed to
        /// ArgumentOutOfRangeException becomes its parameter name.
        /// </summary>
        public object GetProperty(string propertyName)
        {


            if (properties.ContainsKey(propertyName))
                return properties.GetValue<object>(propertyName);
            else
            {
                object propValue = getPropertyValueByReflection(propertyName);
                if (propValue == null)
                    throw new ArgumentOutOfRangeException("Property " + propertyName + " not found.");
                else
                    return propValue;
            }
        }
        /// <summary>
        /// Typed form of GetProperty. The cast from the reflection result throws
        /// InvalidCastException when the value has another type.
        /// </summary>
        public T GetProperty<T>(string propertyName)
        {


            if (properties.ContainsKey(propertyName))
                return properties.GetValue<T>(propertyName);
            else
            {
                T propValue = (T)getPropertyValueByReflection(propertyName);
                if (propValue == null)
                    throw new ArgumentOutOfRangeException("Property " + propertyName + " not found.");
                else
                    return propValue;
            }
        }
        #endregion EXTERNAL INTERFACE METHODS
    }
}
