/*
 * Sends HIPERFACE requests to an encoder and turns each decoded reply into property values that
 * raise PropertyChanged when they change. Each request method builds a command object, stamps it
 * with the current Address and puts it on the base class transmit queue. ProcessReceivedMessage
 * later receives the sent command with its raw reply attached and picks a decoder by the command
 * byte that was sent. At setup, InitializeProperties resets every value and sets Address to 255.
 * StartupQuery then queues type-label, serial-number, memory-area and analogue requests, and the
 * analogue reply sets StartupComplete. After that, each status timer tick queues one position
 * read, and Address is shared between the reply handler that writes it and the request methods
 * that read it.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using PanTiltLibrary.Protocol;
using PanTiltLibrary.Protocol.HIPERFACE;
using PanTiltLibrary.Protocol.HIPERFACE.Commands;
using PanTiltLibrary.Protocol.HIPERFACE.Responses;
using HiperfaceCommands = PanTiltLibrary.Protocol.HIPERFACE.Commands;
using HiperfaceResponses = PanTiltLibrary.Protocol.HIPERFACE.Responses;

using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml.Serialization;

namespace PanTiltLibrary.Devices.MotorEncoders
{
    #region HiperfaceDevice class

    /// <summary>
    /// Base class for a HIPERFACE encoder: it queues the protocol commands and maps each reply onto
    /// properties that raise change notifications.
    /// </summary>
    [ComVisible(false)]
    public abstract class HiperfaceDevice :
        ControlInterfaceDevice,
        IMotorEncoderDevice
    {
        #region Constants

        /// <summary>
        /// Prefix for every trace message in this class, joined to each method's own name such as
        /// "::ReadPosition".
        /// </summary>
        private const string className = "HiperfaceMotorEncoderDevice";

        /// <summary>
        /// Used in two places: InitializeProperties sets it when no description exists, and
        /// LoadOptionSettings compares against it to tell an untouched description from one a user
        /// has set.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "HIPERFACE motor encoder";

        /// <summary>
        /// Status polling period of 900, in the timer's units; LoadOptionSettings can replace it
        /// with a setting.
        /// </summary>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 900;

        #endregion

        #region Fields

        /// <summary>
        /// Fields are written only through the private setters so every change raises
        /// PropertyChanged.
        /// </summary>
        private uint position = 0;
        /// <summary>
        /// Counter and the fields below stay at their initial values until InitializeProperties
        /// resets them or a matching reply is decoded.
        /// </summary>
        private uint counter = 0;
        private byte encoderStatus = 0;
        private byte rs485Settings = 0;
        private byte encoderType = 0;
        private byte sizeOfEeprom = 0;
        private byte options = 0;
        /// <summary>
        /// The three string fields start as null, so resetting them to string.Empty in
        /// InitializeProperties counts as a change and raises PropertyChanged.
        /// </summary>
        private string serialNumber;
        private string firmwareVersion;
        private string firmwareDate;
        /// <summary>
        /// Starts at 0 as a field and is then set to 255 in InitializeProperties before any command
        /// is queued.
        /// </summary>
        private byte address;

        #endregion

        #region Properties

        /// <summary>
        /// Latest position reported by the encoder, written only by the READ_POSITION reply case;
        /// the status timer keeps it current through QueryStatus.
        /// </summary>
        public uint Position
        {
            get
            {
                return position;
            }
            private set
            {
                // Equal values are ignored so a poll that returns the same position raises no
                // event.
                if (position == value)
                    return;

                position = value;
                OnPropertyChanged("Position");
            }
        }

        /// <summary>
        /// Written only by the READ_COUNTER reply case, so it changes only after a caller has used
        /// ReadCounter; nothing in this class queues that request on its own.
        /// </summary>
        public uint Counter
        {
            get
            {
                return counter;
            }
            private set
            {
                if (counter == value)
                    return;

                counter = value;
                OnPropertyChanged("Counter");
            }
        }

        /// <summary>
        /// Written only by the READ_ENCODER_STATUS reply case, so it changes only after a caller
        /// has used ReadEncoderStatus.
        /// </summary>
        public byte EncoderStatus
        {
            get
            {
                return encoderStatus;
            }
            private set
            {
                if (encoderStatus == value)
                    return;

                encoderStatus = value;
                OnPropertyChanged("EncoderStatus");
            }
        }

        /// <summary>
        /// Filled from the type-label reply, in the same step as Address, EncoderType and
        /// SizeOfEeprom.
        /// </summary>
        public byte Rs485Settings
        {
            get
            {
                return rs485Settings;
            }
            private set
            {
                if (rs485Settings == value)
                    return;

                rs485Settings = value;
                OnPropertyChanged("Rs485Settings");
            }
        }

        /// <summary>
        /// Raw type byte copied from the type-label reply and not interpreted here.
        /// </summary>
        public byte EncoderType
        {
            get
            {
                return encoderType;
            }
            private set
            {
                if (encoderType == value)
                    return;

                encoderType = value;
                OnPropertyChanged("EncoderType");
            }
        }

        /// <summary>
        /// Comes from the type-label reply; the DetermineAvailableMemoryArea reply is parsed but
        /// does not change this value.
        /// </summary>
        public byte SizeOfEeprom
        {
            get
            {
                return sizeOfEeprom;
            }
            private set
            {
                if (sizeOfEeprom == value)
                    return;

                sizeOfEeprom = value;
                OnPropertyChanged("SizeOfEeprom");
            }
        }

        /// <summary>
        /// No reply case in ProcessReceivedMessage assigns this property; InitializeProperties is
        /// the only writer and sets it to 0.
        /// </summary>
        public byte Options
        {
            get
            {
                return options;
            }
            private set
            {
                if (options == value)
                    return;

                options = value;
                OnPropertyChanged("Options");
            }
        }

        /// <summary>
        /// Set together with FirmwareVersion and FirmwareDate from one serial-number reply.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            private set
            {
                // Strings are compared by value, so a reply that repeats the same text raises no
                // event.
                if (serialNumber == value)
                    return;

                serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            private set
            {
                if (firmwareVersion == value)
                    return;

                firmwareVersion = value;
                OnPropertyChanged("FirmwareVersion");
            }
        }

        public string FirmwareDate
        {
            get
            {
                return firmwareDate;
            }
            private set
            {
                if (firmwareDate == value)
                    return;

                firmwareDate = value;
                OnPropertyChanged("FirmwareDate");
            }
        }

        /// <summary>
        /// Device address copied into every command; it starts at 255 and is updated from the
        /// type-label reply.
        /// </summary>
        public byte Address
        {
            get
            {
                return address;
            }
            private set
            {
                if (address == value)
                    return;

                address = value;
                OnPropertyChanged("Address");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only traces; all device values are reset in InitializeProperties, not here.
        /// </summary>
        public HiperfaceDevice()
        {
            string MethodName = "::HiperfaceMotorEncoderDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the base loading first, then fills in name and description defaults, then takes
        /// timeout, retries and status interval from DataManager. The status interval replaces the
        /// DEFAULT_STATUS_TIMER_INTERVAL set in InitializeProperties.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string MethodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, DebugManager.TRACE_INTERNAL_INFORMATION, className + MethodName);

            try
            {
                base.LoadOptionSettings();

                // An empty or null name falls back to "Hiperface".
                if (String.IsNullOrEmpty(DeviceName) == true)
                {
                    DeviceName = "Hiperface";
                }

                // The shared description is replaced only when it is empty or still the built-in
                // default, so a user-set description is kept.
                if (String.IsNullOrEmpty(DeviceDescription) == true || DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultMotorEncoderDeviceDescription;
                }

                // Timeout, retries and status interval come from application settings; any failure
                // is traced and the earlier values remain.
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                // The three assignments run in order inside one try, so if reading the retry
                // setting throws, StatusTimerInterval is not updated either.
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, DebugManager.TRACE_INTERNAL_ERROR, className + MethodName + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <summary>
        /// Traces and returns the base text unchanged.
        /// </summary>
        public override string ToString()
        {
            string MethodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            return base.ToString();
        }

        /// <summary>
        /// A status poll reads only the position; counter and encoder status are read only on
        /// request.
        /// </summary>
        public void QueryStatus()
        {
            string MethodName = "::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            // Queues one request and returns; Position changes only later, when
            // ProcessReceivedMessage decodes the reply.
            ReadPosition();
        }

        #region Commands

        /// <summary>
        /// Each request method below follows the same steps: new command, current Address, transmit
        /// queue. None waits for the reply; its effect appears when ProcessReceivedMessage handles
        /// the matching command byte.
        /// </summary>
        public void ReadPosition()
        {
            string MethodName = "::ReadPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            // Each command takes the current Address when queued, so commands queued before the
            // type label arrives use 255.
            HiperfaceCommands.ReadPosition command = new HiperfaceCommands.ReadPosition();
            command.Address = Address;
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Its reply sets Counter.
        /// </summary>
        public void ReadCounter()
        {
            string MethodName = "::ReadCounter";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            HiperfaceCommands.ReadCounter command = new HiperfaceCommands.ReadCounter();
            command.Address = Address;
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Its reply sets EncoderStatus.
        /// </summary>
        public void ReadEncoderStatus()
        {
            string MethodName = "::ReadEncoderStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            HiperfaceCommands.ReadEncoderStatus command = new HiperfaceCommands.ReadEncoderStatus();
            command.Address = Address;
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Its reply sets Address, EncoderType, Rs485Settings and SizeOfEeprom, in that order.
        /// </summary>
        public void ReadOutTypeLabel()
        {
            string MethodName = "::ReadOutTypeLabel";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            HiperfaceCommands.ReadOutTypeLabel command = new HiperfaceCommands.ReadOutTypeLabel();
            command.Address = Address;
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Its reply sets FirmwareDate, FirmwareVersion and SerialNumber.
        /// </summary>
        public void ReadSerialNumberAndProgramVersion()
        {
            string MethodName = "::ReadSerialNumberAndProgramVersion";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            HiperfaceCommands.ReadSerialNumberAndProgramVersion command = new HiperfaceCommands.ReadSerialNumberAndProgramVersion();
            command.Address = Address;
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Its reply is parsed and then discarded; no property changes.
        /// </summary>
        public void DetermineAvailableMemoryArea()
        {
            string MethodName = "::DetermineAvailableMemoryArea";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            HiperfaceCommands.DetermineAvailableMemoryArea command = new HiperfaceCommands.DetermineAvailableMemoryArea();
            command.Address = Address;
            AddCommandToTransmitQueue(command);
        }

        /// <summary>
        /// Its reply values are not stored; its arrival is what sets StartupComplete.
        /// </summary>
        public void ReadAnalogueValue()
        {
            string MethodName = "::ReadAnalogueValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            HiperfaceCommands.ReadAnalogueValue command = new HiperfaceCommands.ReadAnalogueValue();
            command.Address = Address;
            AddCommandToTransmitQueue(command);
        }

        #endregion

        /// <summary>
        /// Setting up the status interval before the base initialiser lets the base see it during
        /// setup.
        /// </summary>
        protected override void InitializeProperties()
        {
            string MethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            // Runs after the status interval is set and before the HIPERFACE-specific values
            // below, so the values set below are the ones that apply.
            base.InitializeProperties();
            // The device type is the enum member's name as text.
            InterfaceDeviceType = MotorEncoderTypes.HIPERFACE.ToString();

            // Checked after the base call, so a description that is already there is kept.
            if (String.IsNullOrEmpty(DeviceDescription) == true)
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // Uses the base class default timeout; LoadOptionSettings later replaces it with the
            // application setting.
            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
            // Startup requests get 3 retries, separate from the normal retry count.
            ResponseTimeoutRetriesDuringStartup = 3;
            // Each reset goes through a setter, so an event fires only where the value really
            // changes. On a new object the numeric fields are already zero and raise nothing,
            // while the strings (null to empty) and Address (0 to 255) do raise events.
            Position = 0;
            Counter = 0;
            EncoderStatus = 0;
            Rs485Settings = 0;
            EncoderType = 0;
            SizeOfEeprom = 0;
            Options = 0;
            SerialNumber = string.Empty;
            FirmwareVersion = string.Empty;
            FirmwareDate = string.Empty;
            // Starts at 255 until the type-label reply supplies the real address.
            Address = 255;
        }

        /// <summary>
        /// Only traces and defers to the base; no device values are cleared, so Position, Address
        /// and the others keep their last values after the connection closes.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            string MethodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            base.CloseConnection(reason);
        }

        protected override void StartupQuery()
        {
            string MethodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            // The stopwatch is restarted before the pause so the startup time includes it.
            RestartStartupQueryStopwatch();

            // Short pause before the first request after the connection opens.
            System.Threading.Thread.Sleep(100);

            // The base startup runs first, and the HIPERFACE requests are queued after it.
            base.StartupQuery();

            // The type label is requested three times; each reply sets Address, so later commands
            // use the address reported by the device.
            ReadOutTypeLabel();
            // All requests in this method are queued in one pass, so each takes whatever Address
            // holds now; an address from a type-label reply affects only commands queued after
            // that reply has been processed.
            ReadOutTypeLabel();
            ReadOutTypeLabel();

            // Order matters: the analogue-value reply is the one that sets StartupComplete, so it
            // is queued last.
            ReadSerialNumberAndProgramVersion();
            // Its reply is parsed and discarded, so it affects only the number of replies that
            // come before the one that completes startup.
            DetermineAvailableMemoryArea();
            ReadAnalogueValue();
        }

        /// <summary>
        /// Traces and forwards to the base; ProcessReceivedMessage calls it with every parsed
        /// reply, including replies to user commands.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string MethodName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            base.OnDeviceMessageReceived(message);
        }

        /// <summary>
        /// Sent messages are only traced before being passed to the base.
        /// </summary>
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string MethodName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Receives the sent command with its raw Response attached. It checks the command is
        /// HIPERFACE and not an echo, wraps the reply, notifies listeners, and then, for non-user
        /// commands, decodes the reply by the sent command byte. Any exception from parsing or from
        /// a property change handler is traced here and not passed to the caller.
        /// </summary>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string MethodName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            try
            {
                HiperfaceCommand hiperfaceCommand = command as HiperfaceCommand;
                // Commands from any other protocol are traced as a warning and skipped without
                // touching the properties.
                if (hiperfaceCommand == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, DebugManager.TRACE_INTERNAL_WARNING, className + MethodName + ": not a HIPERFACE command.");
                    return;
                }

                // An echo of the sent command is not a reply and is dropped.
                if (hiperfaceCommand.ResponseIsEcho == true)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, DebugManager.TRACE_INTERNAL_INFORMATION, className + MethodName + ": echo received.");
                    return;
                }

                // A constructor never returns null, so this check never fires; parsing errors
                // reach the catch below instead.
                HiperfaceResponse hiperfaceResponse = new HiperfaceResponse(command.Response);
                if (hiperfaceResponse == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, DebugManager.TRACE_INTERNAL_WARNING, className + MethodName + ": not a HIPERFACE response.");
                    return;
                }

                // Listeners get every parsed reply before it is decoded, including replies to user
                // commands.
                OnDeviceMessageReceived(hiperfaceResponse);

                // Replies to user commands are only passed on and do not update the device
                // properties.
                if (hiperfaceCommand.IsUserCommand == true)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, DebugManager.TRACE_INTERNAL_INFORMATION, className + MethodName + ": custom command response received.");
                    return;
                }

                // Dispatch is on the command byte of the sent command, not on the reply bytes.
                switch (hiperfaceCommand.Command)
                {
                    // Cases that only break accept the reply without parsing it.
                    case (byte)RESPONSE_OPERATION.SETUP_COMMUNICATION_SPEED:
                        break;

                    // Several replies are parsed and then discarded; parsing still throws on a
                    // malformed reply, which the catch traces.
                    case (byte)RESPONSE_OPERATION.CHANGE_ACCESS_CODE:
                        HiperfaceResponses.ChangeAccessCode changeAccessCodeResponse = new HiperfaceResponses.ChangeAccessCode(hiperfaceResponse);
                        break;

                    case (byte)RESPONSE_OPERATION.CONFIGURE_SERIAL_MODE:
                        HiperfaceResponses.ConfigureSerialInterface configureSerialInterfaceResponse = new HiperfaceResponses.ConfigureSerialInterface(hiperfaceResponse);
                        break;

                    case (byte)RESPONSE_OPERATION.CREATE_DATA_FIELD:
                        HiperfaceResponses.CreateDataField createDataFieldResponse = new HiperfaceResponses.CreateDataField(hiperfaceResponse);
                        break;

                    // Accepted without parsing; this case does not change Address.
                    case (byte)RESPONSE_OPERATION.DETERMINE_ADDRESS:
                        break;

                    case (byte)RESPONSE_OPERATION.DETERMINE_AVAILABLE_MEMORY_AREA:
                        HiperfaceResponses.DetermineAvailableMemoryArea determineAvailableMemoryAreaResponse = new HiperfaceResponses.DetermineAvailableMemoryArea(hiperfaceResponse);
                        break;

                    case (byte)RESPONSE_OPERATION.DETERMINE_STATUS_OF_A_DATA_FIELD:
                        HiperfaceResponses.DetermineStatusOfaDataField determineStatusOfaDataFieldResponse = new HiperfaceResponses.DetermineStatusOfaDataField(hiperfaceResponse);
                        break;

                    case (byte)RESPONSE_OPERATION.SELECT_MULTIPLE_FEEDBACK_SYSTEM_ADDRESS_MODE:
                        break;

                    case (byte)RESPONSE_OPERATION.SELECT_DIRECT_ADDRESS_MODE:
                        break;

                    case (byte)RESPONSE_OPERATION.READ_ANALOGUE_VALUE:
                        // Parsing still runs first, so a malformed analogue reply throws before
                        // StartupComplete is set and startup stays incomplete.
                        HiperfaceResponses.ReadAnalogueValue readAnalogueValueResponse = new HiperfaceResponses.ReadAnalogueValue(hiperfaceResponse);
                        // The last startup request has been answered, so startup is marked
                        // complete.
                        StartupComplete = true;
                        break;

                    case (byte)RESPONSE_OPERATION.READ_COUNTER:
                        HiperfaceResponses.ReadCounter readCounterResponse = new HiperfaceResponses.ReadCounter(hiperfaceResponse);
                        // The setter ignores an unchanged value, so repeated reads of the same
                        // count raise one event at most.
                        Counter = readCounterResponse.Counter;
                        break;

                    case (byte)RESPONSE_OPERATION.READ_DATA:
                        // Parsed and discarded; the data read is not stored by this class.
                        HiperfaceResponses.ReadData readData = new HiperfaceResponses.ReadData(hiperfaceResponse);
                        break;

                    case (byte)RESPONSE_OPERATION.READ_ENCODER_STATUS:
                        HiperfaceResponses.ReadEncoderStatus readEncoderStatusResponse = new HiperfaceResponses.ReadEncoderStatus(hiperfaceResponse);
                        EncoderStatus = readEncoderStatusResponse.EncoderStatus;
                        break;

                    case (byte)RESPONSE_OPERATION.READ_OUT_TYPE_LABEL:
                        HiperfaceResponses.ReadOutTypeLabel readOutTypeLabelResponse = new HiperfaceResponses.ReadOutTypeLabel(hiperfaceResponse);
                        // Address is updated from the reply, so every command queued after this
                        // one is sent to the reported address.
                        Address = readOutTypeLabelResponse.Address;
                        // All four values come from the one parsed reply; each one that differs
                        // raises its own PropertyChanged, in the order of these assignments.
                        EncoderType = readOutTypeLabelResponse.EncoderType;
                        Rs485Settings = readOutTypeLabelResponse.Rs485Settings;
                        SizeOfEeprom = readOutTypeLabelResponse.SizeOfEeprom;
                        break;

                    case (byte)RESPONSE_OPERATION.READ_POSITION:
                        HiperfaceResponses.ReadPosition readPositionResponse = new HiperfaceResponses.ReadPosition(hiperfaceResponse);
                        // With a status interval of 900 and a stationary encoder, ticks keep
                        // arriving but no Position event fires after the first change.
                        Position = readPositionResponse.Position;
                        break;

                    case (byte)RESPONSE_OPERATION.READ_SERIAL_NUMBER_AND_PROGRAM_VERSION:
                        HiperfaceResponses.ReadSerialNumberAndProgramVersion readSerialNumberAndProgramVersionResponse = new HiperfaceResponses.ReadSerialNumberAndProgramVersion(hiperfaceResponse);
                        // The three strings are assigned one after another, so a listener on
                        // FirmwareDate may see the old FirmwareVersion and SerialNumber.
                        FirmwareDate = readSerialNumberAndProgramVersionResponse.FirmwareDate;
                        FirmwareVersion = readSerialNumberAndProgramVersionResponse.FirmwareVersion;
                        SerialNumber = readSerialNumberAndProgramVersionResponse.SerialNumber;
                        break;

                    case (byte)RESPONSE_OPERATION.READ_SELECTED_MEMORY_AREA:
                        break;

                    case (byte)RESPONSE_OPERATION.READ_VALUE_FROM_MOTOR_TYPE_DISPLAY:
                        break;

                    case (byte)RESPONSE_OPERATION.STORE_DATA:
                        HiperfaceResponses.StoreData storeDataResponse = new HiperfaceResponses.StoreData(hiperfaceResponse);
                        break;

                    // Unknown command bytes are traced and ignored, not treated as errors.
                    default:
                        // The full response text goes into the trace so an unhandled command byte
                        // can be identified.
                        string details = ": samCommand response not handled - " + hiperfaceResponse.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, DebugManager.TRACE_INTERNAL_INFORMATION, className + MethodName + details);
                        break;
                }
            }
            catch (Exception e)
            {
                // Whatever is thrown, properties already assigned in the current case keep their
                // new values.
                string details = ": Exception caught - " + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, DebugManager.TRACE_INTERNAL_ERROR, className + MethodName + details);
            }
        }

        /// <summary>
        /// Bytes that arrive outside a request and reply pair are left to the base, and its return
        /// value is passed back unchanged.
        /// </summary>
        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string MethodName = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
        }

        /// <summary>
        /// Every status tick queues one position read.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string MethodName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            // Each tick queues one position read, whatever the state of earlier requests.
            QueryStatus();
        }
        #endregion
    }

    #endregion
}
