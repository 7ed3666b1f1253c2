/*
 * Drives a WebRelay device with one relay and one digital input, using Modbus over a TCP socket.
 * InitializeProperties creates a socket control and applies network defaults. It then loads option
 * settings and sizes the I/O lists to one relay and one digital input, with every other kind
 * empty. Each status-timer tick queues a two-coil read. ProcessModbusResponse maps coil 0 to the
 * relay and coil 1 to the input, and notifies Relays or DigitalInputs when a value changes or
 * before the first complete read. Relay writes are mirrored into relay state once the write is
 * answered.
 */
using System;
using System.Diagnostics;
using System.Xml;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;
using IoDeviceLibrary.Protocol.Modbus.Responses;


namespace IoDeviceLibrary.Devices {
	using TRACE = Debugging;
	using TraceLevel = TraceEventType;
	using ModbusCommands = IoDeviceLibrary.Protocol.Modbus.Commands;
	using ModbusResponses = IoDeviceLibrary.Protocol.Modbus.Responses;

	/// <summary>
	/// The XML root name matches className, which InitializeProperties assigns to
	/// ReadXmlEndElementName.
	/// </summary>
	[System.Xml.Serialization.XmlRoot("WebRelayNetworkDevice"), System.Runtime.InteropServices.ComVisible(false)]
	public class WebRelayNetworkDevice : ModbusIoNetworkDevice, IBarionetIoNetworkDevice {
		#region constants ...
		/// <summary>
		/// Prefixes every trace message from this class and also serves as the XML end element
		/// name.
		/// </summary>
		public const string className = "WebRelayNetworkDevice";

		/// <summary>
		/// Besides being the initial description, this text is compared in LoadOptionSettings to
		/// detect a name or description that was never customized.
		/// </summary>
		public const string DEFAULT_DEVICE_DESCRIPTION = "WebRelay i/o device";

		/// <summary>
		/// Lengths of the relay and digital-input lists; ProcessModbusResponse reads and writes
		/// only element 0 of each.
		/// </summary>
		protected const int MAX_RELAY_COUNT = 1;
		protected const int MAX_DIGITAL_INPUT_COUNT = 1;
		#endregion constants ...


		#region constructors ...
		/// <summary>
		/// Only traces construction; InitializeProperties does the setup.
		/// </summary>
		public WebRelayNetworkDevice() {
			string errorModuleName = "::WebRelayNetworkDevice";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);
		}
		#endregion constructors ...


		#region IIoDevice methods ...
		/// <summary>
		/// Base settings load first. DeviceName becomes the configured WebRelay name only when it
		/// is empty or still holds a generic default, so a name the user chose is kept.
		/// DeviceDescription is reset the same way, to the configured Modbus I/O description.
		/// WebPagePort is always overwritten, replacing the 80 set in InitializeProperties.
		/// Exceptions are traced and swallowed.
		/// </summary>
		public override void LoadOptionSettings() {
			string errorModuleName = "::LoadOptionSettings";
			TRACE.TRACE_EVENT(TraceLevel.Information, (UInt32)Debugging.TraceLevel.DATA_COMMUNICATION, className + errorModuleName);

			try {
				base.LoadOptionSettings();

				if (String.IsNullOrEmpty(DeviceName) || DeviceName == DEFAULT_DEVICE_DESCRIPTION || DeviceName == DataManager.Instance.SettingDefaultModbusIoDeviceName)
					DeviceName = DataManager.Instance.SettingDefaultWebRelayDeviceName;

				if (String.IsNullOrEmpty(DeviceDescription) || DeviceDescription == DEFAULT_DEVICE_DESCRIPTION || DeviceDescription == DataManager.Instance.SettingDefaultModbusIoDeviceDescription)
					DeviceDescription = DataManager.Instance.SettingDefaultModbusIoDeviceDescription;

				WebPagePort = DataManager.Instance.SettingDefaultModbusIoDeviceWebPagePort;

			} catch (Exception ex) {
				TRACE.TRACE_EVENT(TraceLevel.Error, (UInt32)TraceLevel.Error, className + errorModuleName + ": Error loading option settings: " + ex.ToString());
			}
		}


		/// <summary>
		/// Shortcut for relay number 1, the device's only relay.
		/// </summary>
		public void SetRelay(bool value) {
			string errorModuleName = "::SetRelay";
			TRACE.TRACE_EVENT(TraceLevel.Information, (UInt32)Debugging.TraceLevel.DATA_COMMUNICATION, className + errorModuleName);

			SetRelay(1, value);
		}


		/// <summary>
		/// One request reads two coils starting at address 0. ProcessModbusResponse's Count == 2
		/// branch takes coil 0 as the relay and coil 1 as the digital input. The command is only
		/// queued, and state changes when the answer is processed.
		/// </summary>
		public void UpdateIoStates() {
			string errorModuleName = "::UpdateIoStates";
			TRACE.TRACE_EVENT(TraceLevel.Information, (UInt32)Debugging.TraceLevel.DATA_COMMUNICATION, className + errorModuleName);

			ModbusCommands.ReadCoils readRelaysCommand = new ModbusCommands.ReadCoils(0, 2, ModbusProtocolType.MODBUS_RTU, 1);
			AddCommandToTransmitQueue(readRelaysCommand);

		} // UpdateIoStates() ...
		#endregion IIoDevice methods ...


		#region base class overrides ...
		protected override void InitializeProperties() {
			string errorModuleName = "::InitializeProperties";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			// Base initialization runs first, so the assignments below override whatever the base
			// set.
			base.InitializeProperties();

			// A live socket control is reused; a missing or disposed one is replaced.
			if (InterfacePort == null || InterfacePort.Disposed)
				InterfacePort = new InterfaceSocketControl();


			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

			// Modbus traffic goes to DEFAULT_MODBUS_PORT over TCP. The web page port starts at 80
			// until LoadOptionSettings replaces it.
			RemotePort = DEFAULT_MODBUS_PORT;
			NetworkProtocol = NetworkProtocolType.TCP;
			WebPagePort = 80;
			MacAddress = String.Empty;
			
			ReadXmlEndElementName = className;

			// Runs after the defaults so that configured settings override them.
			LoadOptionSettings();


			#region id/control outputs ...
			// Every I/O kind other than relays and digital inputs is sized to zero.
			InitializeAnalogInputs(0);
			InitializeAnalogOutputs(0);
			InitializeDigitalOutputs(0);
			InitializeIrOutputs(0);
			InitializeTemperatureSensors(0);

			InitializeRelays(MAX_RELAY_COUNT);
			InitializeDigitalInputs(MAX_DIGITAL_INPUT_COUNT);
			#endregion id/control outputs ...
		} // InitializeProperties() ...

		/// <summary>
		/// Each tick queues a fresh coil read; this polling keeps relay and input states current.
		/// </summary>
		protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e) {
			string errorModuleName = "::HandleStatusTimerElapsed";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			UpdateIoStates();

		} // HandleStatusTimerElapsed() ...
		#endregion base class overrides ...


		#region methods to process responses received from the control device ...
		/// <summary>
		/// Rejects, with a trace for each, a null command, a command flagged Error, a response that
		/// is missing or not a ModbusResponse, and a response flagged Error. Only after all four
		/// checks does it dispatch on the function code.
		/// </summary>
		internal override void ProcessModbusResponse(ModbusCommand command) {
			string errorModuleName = "::ProcessModbusResponse";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			if (command == null)
				TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": command == null"));

			else if (command.Error)
				TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": Error received in response to " + command.Message + " command: " + command.ExcepionCode.ToString()));

			else if (command.Response == null || !(command.Response is ModbusResponse))
				TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": command.Response == null"));

			else if (((ModbusResponse)command.Response).Error)
				TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": command.Response.Error == true: " + ((ModbusResponse)command.Response).ExcepionCode.ToString()));

			else switch (command.FunctionCode) {
					case ModbusCommand.READ_COILS_COMMAND: {
							ModbusCommands.ReadCoils readCoilsCommand = command as ModbusCommands.ReadCoils;
							if (readCoilsCommand == null) {
								TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": readCoilsCommand == null"));
								break;
							}
							ModbusResponses.ReadCoils readCoilsResponse = command.Response as ModbusResponses.ReadCoils;
							if (readCoilsResponse == null) {
								TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": readCoilsResponse == null"));
								break;
							}

							// A single-coil read updates one slot, chosen by start address.
							// Address 0 goes to the relay and address 1 to the input, so a
							// ReadCoils(1, 1) answer sets digitalInputs[0]. Any other address is
							// traced and StartupComplete is left unchanged.
							if (readCoilsCommand.Count == 1) {
								if (readCoilsCommand.StartAddress == 0) {
									// Until StartupComplete is set, the value is copied and
									// notified even when unchanged, so listeners receive an
									// initial state.
									if (relays[0] != readCoilsResponse.Values[0] || !StartupComplete) {
										relays[0] = readCoilsResponse.Values[0];

										OnPropertyChanged("Relays");
									}
								} else if (readCoilsCommand.StartAddress == 1) {
									if (digitalInputs[0] != readCoilsResponse.Values[0] || !StartupComplete) {
										digitalInputs[0] = readCoilsResponse.Values[0];

										OnPropertyChanged("DigitalInputs");
									}
								} else {
									TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": readCoilsCommand.StartAddress == ?"));
									break;
								}
							} else if (readCoilsCommand.Count == 2) {
								if (readCoilsCommand.StartAddress == 0) {
									if (relays[0] != readCoilsResponse.Values[0] || !StartupComplete) {
										relays[0] = readCoilsResponse.Values[0];

										OnPropertyChanged("Relays");
									}
									if (digitalInputs[0] != readCoilsResponse.Values[1] || !StartupComplete) {
										digitalInputs[0] = readCoilsResponse.Values[1];

										OnPropertyChanged("DigitalInputs");
									}
								} else {
									TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": readCoilsCommand.StartAddress == ?"));
									break;
								}
							} else {
								TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": readCoilsCommand.Count == ?"));
								break;
							}


							// Reached only after a recognized count and address pair, because
							// every rejected case breaks out above.
							StartupComplete = true;
						}
						break;
					case ModbusCommand.READ_DISCRETE_INPUTS_COMMAND: {
							ModbusCommands.ReadDiscreteInputs readDiscreteInputsCommand = command as ModbusCommands.ReadDiscreteInputs;
							if (readDiscreteInputsCommand == null) {
								TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": readDiscreteInputsCommand == null"));
								break;
							}
							ModbusResponses.ReadDiscreteInputs readDiscreteInputsResponse = command.Response as ModbusResponses.ReadDiscreteInputs;
							if (readDiscreteInputsResponse == null) {
								TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": readDiscreteInputsResponse == null"));
								break;
							}

							// Always targets digitalInputs[0] whatever the start address. Unlike
							// the coil path, it notifies only on change and never sets
							// StartupComplete.
							if (digitalInputs[0] != readDiscreteInputsResponse.Values[0]) {
								digitalInputs[0] = readDiscreteInputsResponse.Values[0];
								OnPropertyChanged("DigitalInputs");

							}
						}
						break;
					case ModbusCommand.WRITE_SINGLE_COIL_COMMAND: {
							ModbusCommands.WriteSingleCoil writeSingleCoilCommand = command as ModbusCommands.WriteSingleCoil;
							if (writeSingleCoilCommand == null) {
								TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": writeSingleCoilCommand == null"));
								break;
							}

							// Relay 0 takes the value from the command that was sent, not from the
							// response, and notifies only when it changes.
							if (relays[0] != writeSingleCoilCommand.Value) {
								relays[0] = writeSingleCoilCommand.Value;

								OnPropertyChanged("Relays");
							}
						}
						break;
					case ModbusCommand.READ_WRITE_MULTIPLE_REGISTERS_COMMAND: {
							ModbusCommands.ReadWriteMultipleRegisters readWriteMultipleHoldingRegistersCommand = command as ModbusCommands.ReadWriteMultipleRegisters;
							ModbusResponses.ReadWriteMultipleRegisters readWriteMultipleHoldingRegistersResponse = command.Response as ModbusResponses.ReadWriteMultipleRegisters;
						}
						break;
					// Register reads have no mapping on this device and are traced as unknown
					// commands.
					case ModbusCommand.READ_INPUT_REGISTERS_COMMAND:
					case ModbusCommand.READ_MULTIPLE_HOLDING_REGISTERS_COMMAND: {
							TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": unknown command"));
						}
						break;
					default:
						TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": unknown command"));
						break;
				} // switch...

		} // ProcessModbusResponse() ...
		#endregion methods to process responses received from the control device ...


		#region object comparison overrides ...
		/// <summary>
		/// Beyond the base comparison, both objects must be WebRelayNetworkDevice with equal
		/// RemoteIpAddress and RemotePort. WebPagePort and MacAddress are not compared here.
		/// </summary>
		protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b) {
			string errorModuleName = "::Equals";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			if (!base.Equals(a, b)) return false;


			WebRelayNetworkDevice network_a = a as WebRelayNetworkDevice;
			WebRelayNetworkDevice network_b = b as WebRelayNetworkDevice;
			if (network_a == null || network_b == null) return false;

			if (network_a.RemoteIpAddress != network_b.RemoteIpAddress) return false;
			if (network_a.RemotePort != network_b.RemotePort) return false;

			return true;
		} // Equals() ...
		#endregion object comparison overrides ...
	} // WebRelayNetworkDevice class ...
} // namespace IoDeviceLibrary.Devices ...
