/*
 * Provides the shared behaviour of a Modbus input/output device on top of the control-interface
 * device base. It keeps arrays of analog, digital, IR, relay and temperature values, applies
 * defaults and option settings, queues coil writes and periodic register reads, and routes
 * replies. InitializeProperties sets timer and retry defaults and lets LoadOptionSettings replace
 * them from DataManager. It then leaves every value array empty and the protocol at RTU, and
 * derived classes size the arrays with the protected Initialize methods. Outgoing work goes
 * through AddCommandToTransmitQueue, and replies come back through ProcessReceivedMessage into
 * ProcessModbusResponse, where a successful holding-register read sets StartupComplete.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// The root element name matches className, which InitializeProperties also assigns to
    /// ReadXmlEndElementName.
    /// </summary>
    [XmlRoot("ModbusIoDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class ModbusIoDevice : CommonLibrary.Devices.ControlInterfaceDevice, IModbusIoDevice
    {
        #region private constants
        /// <summary>
        /// Prefix for every trace message in this class, and the value InitializeProperties gives
        /// to ReadXmlEndElementName.
        /// </summary>
        private const string className = "ModbusIoDevice";
        #endregion

        #region public constants
        /// <summary>
        /// LoadOptionSettings treats a description equal to this text as unset and replaces it with
        /// the configured default description.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "Modbus i/o device";
        #endregion

        #region protected constants
        /// <summary>
        /// Assigned before base.InitializeProperties runs; LoadOptionSettings later overwrites it
        /// with the configured status interval.
        /// </summary>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 5000;  // milliseconds

        protected const int MAX_RELAY_COUNT = 0;
        protected const int MAX_DIGITAL_INPUT_COUNT = 0;
        protected const int MAX_DIGITAL_OUTUT_COUNT = 0;
        protected const int MAX_ANALOG_INPUT_COUNT = 0;
        protected const int MAX_ANALOG_OUTPUT_COUNT = 0;
        protected const int MAX_IR_SENSOR_COUNT = 0;
        protected const int MAX_TEMPERATURE_SENSOR_COUNT = 0;
        #endregion

        #region private fields
        /// <summary>
        /// Serves as the XML element name, the hashtable key and the property-changed name, so all
        /// three stay equal to the property name ModbusProtocol.
        /// </summary>
        private const string XML_ModbusProtocol = "ModbusProtocol";

        /// <summary>
        /// Value arrays are null until the matching Initialize method runs, and
        /// InitializeProperties sets each to length zero. digitalInputs and relays are protected,
        /// so derived classes can write them directly.
        /// </summary>
        private int[] analogInputs;
        protected bool[] digitalInputs;
        private int[] analogOutputs;
        private bool[] digitalOutputs;
        private int[] irOutputs;
        protected bool[] relays;
        private int[] temperatureSensors;

        private bool fastStart;
        private ModbusProtocolType modbusProtocol;
        #endregion

        #region public properties
        /// <summary>
        /// Each collection property wraps the live array without copying, so later writes into the
        /// array are seen through a collection already handed out. A null array gives null here,
        /// while the matching Count property gives 0.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<int> AnalogInputs
        {
            get
            {
                if (analogInputs == null)
                {
                    return null;
                }
                return Array.AsReadOnly(analogInputs);
            }
        }

        [XmlIgnore]
        public int AnalogInputCount
        {
            get
            {
                if (analogInputs == null)
                {
                    return 0;
                }
                return analogInputs.Length;
            }
        }
        [XmlIgnore]
        public ReadOnlyCollection<bool> DigitalInputs
        {
            get
            {
                if (digitalInputs == null)
                {
                    return null;
                }
                return Array.AsReadOnly(digitalInputs);
            }
        }

        [XmlIgnore]
        public int DigitalInputCount
        {
            get
            {
                if (digitalInputs == null)
                {
                    return 0;
                }
                return digitalInputs.Length;
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<int> AnalogOutputs
        {
            get
            {
                if (analogOutputs == null)
                {
                    return null;
                }
                return Array.AsReadOnly(analogOutputs);
            }
        }

        [XmlIgnore]
        public int AnalogOutputCount
        {
            get
            {
                if (analogOutputs == null)
                {
                    return 0;
                }
                return analogOutputs.Length;
            }
        }
        [XmlIgnore]
        public ReadOnlyCollection<bool> DigitalOutputs
        {
            get
            {
                if (digitalOutputs == null)
                {
                    return null;
                }
                return Array.AsReadOnly(digitalOutputs);
            }
        }

        [XmlIgnore]
        public int DigitalOutputCount
        {
            get
            {
                if (digitalOutputs == null)
                {
                    return 0;
                }
                return digitalOutputs.Length;
            }
        }
        [XmlIgnore]
        public ReadOnlyCollection<int> IrOutputs
        {
            get
            {
                if (irOutputs == null)
                {
                    return null;
                }
                return Array.AsReadOnly(irOutputs);
            }
        }

        [XmlIgnore]
        public int IrOutputCount
        {
            get
            {
                if (irOutputs == null)
                {
                    return 0;
                }
                return irOutputs.Length;
            }
        }
        /// <summary>
        /// SetRelay does not write the relays array, so this collection shows only what code
        /// assigns into the array.
        /// </summary>
        [XmlIgnore]
        public ReadOnlyCollection<bool> Relays
        {
            get
            {
                if (relays == null)
                {
                    return null;
                }
                return Array.AsReadOnly(relays);
            }
        }

        [XmlIgnore]
        public int RelayCount
        {
            get
            {
                if (relays == null)
                {
                    return 0;
                }
                return relays.Length;
            }
        }
        [XmlIgnore]
        public ReadOnlyCollection<int> TemperatureSensors
        {
            get
            {
                if (temperatureSensors == null)
                {
                    return null;
                }
                return Array.AsReadOnly(temperatureSensors);
            }
        }

        [XmlIgnore]
        public int TemperatureSensorCount
        {
            get
            {
                if (temperatureSensors == null)
                {
                    return 0;
                }
                return temperatureSensors.Length;
            }
        }
        /// <summary>
        /// Raises PropertyChanged only on an actual change; InitializeProperties resets it to
        /// false.
        /// </summary>
        [XmlIgnore]
        public bool FastStart
        {
            get { return fastStart; }
            set
            {
                if (fastStart != value)
                {
                    fastStart = value;
                    OnPropertyChanged("FastStart");
                }
            }
        }

        /// <summary>
        /// The setter notifies under XML_ModbusProtocol, which equals the property name. WriteXml
        /// and ToHashtable store the value as its integer.
        /// </summary>
        [XmlElement("ModbusProtocol", IsNullable = false)]
        public ModbusProtocolType ModbusProtocol
        {
            get { return modbusProtocol; }
            set
            {
                if (modbusProtocol != value)
                {
                    modbusProtocol = value;
                    OnPropertyChanged(XML_ModbusProtocol);
                }
            }
        }
        #endregion

        #region public constructors
        /// <summary>
        /// The constructor itself only traces entry.
        /// </summary>
        public ModbusIoDevice() : base()
        {
            string modName = "::ModbusIoDevice()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
        }
        #endregion

        #region public methods
        public override void LoadOptionSettings()
        {
            string modName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventCode.Start, className + modName);

            try
            {
                // Base settings load first so the name and description checks below see their
                // result.
                base.LoadOptionSettings();

                // The name is replaced only when empty, so a name that is already set is kept.
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultModbusIoDeviceName;
                }
                if (string.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultModbusIoDeviceDescription;
                }
                // These three are always overwritten, replacing the values InitializeProperties
                // set just before calling this method.
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultModbusResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. Settings assigned before the exception keep
                // their new values, and the rest keep their old ones.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)EventCode.Exception, className + modName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Callers pass a 1-based output number; it is not checked against DigitalOutputCount here.
        /// The final argument is the same 1 that every command built in this class passes.
        /// </summary>
        public virtual void SetDigitalOutput(int outputNumber, bool value)
        {
            string modName = "::SetDigitalOutput";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventCode.Start, className + modName);

            // The output command is only queued here. The stored digitalOutputs values are not
            // changed when the command is queued.
            // Outputs are numbered from 1 and coils from 0, so output 1 writes coil 0.
            AddCommandToTransmitQueue(new WriteSingleCoil(outputNumber - 1, value, ModbusProtocol, 1));
        }

        /// <summary>
        /// Same queuing as SetDigitalOutput, with the relay number mapped to a coil in the same
        /// way.
        /// </summary>
        public virtual void SetRelay(int relayNumber, bool value)
        {
            string modName = "::SetRelay";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventCode.Start, className + modName);

            // The relay command is only queued. The relays array does not change at this point.
            // Relays are numbered from 1 and coils from 0, so relay 1 writes coil 0.
            AddCommandToTransmitQueue(new WriteSingleCoil(relayNumber - 1, value, ModbusProtocol, 1));
        }

        /// <summary>
        /// Base fields are written first, then the protocol as integer text, which ParseXml reads
        /// back with int.Parse.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string modName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Xml, className + modName);

            base.WriteXml(writer);

            WriteString(writer, XML_ModbusProtocol, ((int)ModbusProtocol).ToString());
        }
        #endregion

        #region protected methods
        /// <summary>
        /// The order matters: defaults are set first, then LoadOptionSettings overrides them with
        /// configured values. After that, the arrays are emptied and the protocol is fixed to RTU.
        /// </summary>
        protected override void InitializeProperties()
        {
            string modName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);

            // Set before the base runs so the interval is in place while the base initialises;
            // LoadOptionSettings replaces it afterwards.
            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // LoadOptionSettings overwrites ResponseTimeoutRetries but not the startup retry
            // count, so the startup count stays 3.
            ResponseTimeoutRetriesDuringStartup = 3;
            ResponseTimeoutRetries = 3;
            FastStart = false;

            // Runs after the defaults above so configured values win. DeviceDescription still
            // equals DEFAULT_DEVICE_DESCRIPTION here, so it is replaced.
            LoadOptionSettings();

            ReadXmlEndElementName = className;

            // Arrays start empty rather than null, so the collection properties return empty
            // collections and the counts return 0 until a derived class sizes them.
            InitializeAnalogInputs(0);
            InitializeDigitalInputs(0);
            InitializeAnalogOutputs(0);
            InitializeDigitalOutputs(0);
            InitializeIrOutputs(0);
            InitializeRelays(0);
            InitializeTemperatureSensors(0);

            // Set after LoadOptionSettings, which does not touch the protocol; ParseXml or
            // FromHashtable may change it later.
            ModbusProtocol = ModbusProtocolType.MODBUS_RTU;
        }
        /// <summary>
        /// Each Initialize method replaces the array with a new default-valued one of the given
        /// length and drops earlier values. A negative count throws OverflowException.
        /// </summary>
        protected void InitializeAnalogInputs(int count)
        {
            string modName = "::InitializeAnalogInputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
            analogInputs = new int[count];
        }

        protected void InitializeDigitalInputs(int count)
        {
            string modName = "::InitializeDigitalInputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
            digitalInputs = new bool[count];
        }

        protected void InitializeAnalogOutputs(int count)
        {
            string modName = "::InitializeAnalogOutputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
            analogOutputs = new int[count];
        }

        protected void InitializeDigitalOutputs(int count)
        {
            string modName = "::InitializeDigitalOutputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
            digitalOutputs = new bool[count];
        }

        protected void InitializeIrOutputs(int count)
        {
            string modName = "::InitializeIrOutputs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
            irOutputs = new int[count];
        }

        /// <summary>
        /// After sizing, every relay reads false until a value is written into the array.
        /// </summary>
        protected void InitializeRelays(int count)
        {
            string modName = "::InitializeRelays";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
            relays = new bool[count];
        }

        protected void InitializeTemperatureSensors(int count)
        {
            string modName = "::InitializeTemperatureSensors";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);
            temperatureSensors = new int[count];
        }

        /// <summary>
        /// Takes a completed command, publishes its reply, and for non-user commands passes it on
        /// for Modbus-specific handling.
        /// </summary>
        protected override void ProcessReceivedMessage(CommonLibrary.Protocol.IDeviceCommand command)
        {
            string modName = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);

            // The message-received notification fires for every reply, user commands included,
            // before any filtering.
            OnDeviceMessageReceived(command.Response);

            ModbusCommand modbusCommand = command as ModbusCommand;

            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)EventCode.ErrorBlock, className + modName + ": modbusCommand == null");
                return;
            }

            // if this was a user command
            // simply return as the command was completed.  No further
            // processing is needed.
            if (command.IsUserCommand)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventCode.InfoBlock, className + modName + ": custom user command response received.");
                return;
            }

            // Reached only for non-user commands: the reply clears the reset flag before it is
            // dispatched.
            DeviceResetInProgress = false;
            // modbusCommand is null when the command is not a ModbusCommand; ProcessModbusResponse
            // logs and returns in that case.
            ProcessModbusResponse(modbusCommand);
        }

        /// <summary>
        /// Replies pass three guards in order: null command, null response, then the error flag.
        /// Error replies are logged with their exception code and go no further.
        /// </summary>
        internal virtual void ProcessModbusResponse(ModbusCommand command)
        {
            string modName = "::ProcessModbusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);

            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)EventCode.ErrorBlock, className + modName + ": command == null");
                return;
            }

            if (command.Response == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)EventCode.ErrorBlock, className + modName + ": command.Response == null");
                return;
            }

            if (command.Error)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)EventCode.ErrorBlock, className + modName + ": Error received in response to " + command.Message + " command: " + command.ExcepionCode.ToString());
                return;
            }

            // Dispatch is by function code, and only the holding-register case changes device
            // state here.
            switch (command.FunctionCode)
            {
                case ModbusCommandCodes.BASE_READ_COILS:
                    ReadCoils readCoilsCommand = command as ReadCoils;
                    IoDeviceLibrary.Protocol.Modbus.Responses.ReadCoils readCoilsResponse = command.Response as IoDeviceLibrary.Protocol.Modbus.Responses.ReadCoils;
                    break;

                case ModbusCommandCodes.BASE_READ_DISCRETE_INPUTS:
                    ReadDiscreteInputs readDiscreteInputsCommand = command as ReadDiscreteInputs;
                    IoDeviceLibrary.Protocol.Modbus.Responses.ReadDiscreteInputs readDiscreteInputsResponse = command.Response as IoDeviceLibrary.Protocol.Modbus.Responses.ReadDiscreteInputs;
                    break;

                case ModbusCommandCodes.BASE_READ_MULTIPLE_HOLDING_REGISTERS:
                    ReadMultipleHoldingRegisters readmultipleHoldingRegistersCommand = command as ReadMultipleHoldingRegisters;
                    IoDeviceLibrary.Protocol.Modbus.Responses.ReadMultipleHoldingRegisters readMultipleHoldingRegistersResponse = command.Response as IoDeviceLibrary.Protocol.Modbus.Responses.ReadMultipleHoldingRegisters;
                    // The status timer queues holding-register reads, so the first successful
                    // status poll marks startup as complete.
                    StartupComplete = true;
                    break;

                case ModbusCommandCodes.BASE_READ_INPUT_REGISTERS:
                    ReadInputRegisters readInputRegistersCommand = command as ReadInputRegisters;
                    IoDeviceLibrary.Protocol.Modbus.Responses.ReadInputRegisters readInputRegistersResponse = command.Response as IoDeviceLibrary.Protocol.Modbus.Responses.ReadInputRegisters;
                    break;

                case ModbusCommandCodes.BASE_WRITE_SINGLE_COIL:
                    WriteSingleCoil writeSingleCoilCommand = command as WriteSingleCoil;
                    IoDeviceLibrary.Protocol.Modbus.Responses.WriteSingleCoil writeSingleCoilResponse = command.Response as IoDeviceLibrary.Protocol.Modbus.Responses.WriteSingleCoil;
                    break;

                case ModbusCommandCodes.BASE_ENCAPSULATED_INTERFACE_TRANSPORT:
                    EncapsulatedInterfaceTransport argonCommand = command as EncapsulatedInterfaceTransport;
                    break;

                default:
                    // Any other function code is logged as unknown and otherwise ignored.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)EventCode.ErrorBlock, className + modName + ": unknown command");
                    break;
            }
        }

        /// <summary>
        /// Parses the bytes from startIndex up to but not including stopIndex as an RTU reply,
        /// whatever ModbusProtocol is set to. For example, startIndex 4 and stopIndex 12 give a
        /// length of 8.
        /// </summary>
        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string modName = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);

            IoDeviceLibrary.Protocol.Modbus.Responses.ModbusResponse modbusResponse = new IoDeviceLibrary.Protocol.Modbus.Responses.ModbusResponse(dataBuffer, startIndex, stopIndex - startIndex, ModbusProtocolType.MODBUS_RTU);

            // An empty parsed message returns 0 without calling the base; otherwise the base
            // handles the same range.
            if (modbusResponse == null || string.IsNullOrEmpty(modbusResponse.Message))
            {
                return 0;
            }

            return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
        }

        /// <summary>
        /// Each tick queues four one-register holding reads at addresses 24, 28, 27 and 29, in that
        /// order, using the configured protocol. Their replies arrive through
        /// ProcessModbusResponse.
        /// </summary>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string modName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);

            ReadMultipleHoldingRegisters readTemperatures = new ReadMultipleHoldingRegisters(24, 1, ModbusProtocol, 1);
            AddCommandToTransmitQueue(readTemperatures);

            readTemperatures = new ReadMultipleHoldingRegisters(28, 1, ModbusProtocol, 1);
            AddCommandToTransmitQueue(readTemperatures);

            readTemperatures = new ReadMultipleHoldingRegisters(27, 1, ModbusProtocol, 1);
            AddCommandToTransmitQueue(readTemperatures);

            readTemperatures = new ReadMultipleHoldingRegisters(29, 1, ModbusProtocol, 1);
            AddCommandToTransmitQueue(readTemperatures);
        }

        /// <summary>
        /// Adds a trace entry and defers to the base; ProcessReceivedMessage calls this with each
        /// reply.
        /// </summary>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string modName = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);

            base.OnDeviceMessageReceived(message);
        }

        /// <summary>
        /// Adds a trace entry and defers to the base.
        /// </summary>
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string modName = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Beg, className + modName);

            base.OnDeviceMessageSent(message);
        }
        #endregion

        #region protected virtual methods
        /// <summary>
        /// Handles only the ModbusProtocol element and passes every other element to the base.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string modName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Xml, className + modName);

            string value = string.Empty;

            switch (reader.Name)
            {
                case XML_ModbusProtocol:
                    value = GetXmlText(reader);
                    // The text must be an integer, as WriteXml writes it, or int.Parse throws
                    // FormatException. An integer with no named enum member is still stored.
                    ModbusProtocol = (ModbusProtocolType)int.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventCode.Xml, className + modName + ": " + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        /// <summary>
        /// The protocol is stored as a boxed int under XML_ModbusProtocol. Hashtable.Add throws
        /// ArgumentException if that key is already present.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string modName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Xml, className + modName);

            base.ToHashtable(hashtable);

            hashtable.Add(XML_ModbusProtocol, (int)ModbusProtocol);
        }

        /// <summary>
        /// Handles the ModbusProtocol key and passes every other entry to the base.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string modName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventCode.Xml, className + modName);

            string key = (string)entry.Key;

            switch (key)
            {
                case XML_ModbusProtocol:
                    // The entry value must be a boxed double, because unboxing any other boxed
                    // type to double throws InvalidCastException. The double is then converted to
                    // the enum with any fraction dropped, so 1.0 gives the member with value 1.
                    ModbusProtocol = (ModbusProtocolType)(double)entry.Value;
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion
    }
}
