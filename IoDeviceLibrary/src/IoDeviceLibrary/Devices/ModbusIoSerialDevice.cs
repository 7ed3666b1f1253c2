/*
 * Drives a Modbus RTU I/O device over a serial link. Each serial setting property forwards to
 * InterfacePort cast as an IInterfaceSerialControl. When the port is not a serial control, reads
 * return a fixed fallback and writes do nothing. InitializeProperties creates the serial control
 * if needed, applies the DEFAULT_ constants, and then loads option settings, so configured values
 * win over the defaults. SetRelay only queues a Write Single Coil command; answers arrive through
 * ProcessReceivedMessage, which dispatches on the Modbus function code. Serial setting changes
 * raised by the port are re-raised under the same names on this device.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;
using IoDeviceLibrary.Protocol.Modbus.Responses;


namespace IoDeviceLibrary.Devices {
	using TRACE = Debugging;
	using TraceLevel = TraceEventType;
	using ModbusCommands = IoDeviceLibrary.Protocol.Modbus.Commands;
	using ModbusResponses = IoDeviceLibrary.Protocol.Modbus.Responses;

	/// <summary>
	/// The XML root name is the same text as className, which InitializeProperties also assigns to
	/// ReadXmlEndElementName.
	/// </summary>
	[System.Xml.Serialization.XmlRoot("ModbusIoSerialDevice"), System.Runtime.InteropServices.ComVisible(false)]
	public sealed class ModbusIoSerialDevice : ModbusIoDevice, IModbusIoSerialDevice {
		#region constants ...
		/// <summary>
		/// Prefixes every trace message so each entry names this class and the method that wrote
		/// it.
		/// </summary>
		private const string className = "ModbusIoSerialDevice";

		/// <summary>
		/// Serial defaults applied by InitializeProperties: 19200 baud, 8 data bits, no parity, one
		/// stop bit and no flow control, i.e. 8N1.
		/// </summary>
		public const int DEFAULT_BAUD_RATE = 19200;
		public const int DEFAULT_DATA_BITS = 8;
		public const System.IO.Ports.Handshake DEFAULT_HANDSHAKE = System.IO.Ports.Handshake.None;
		public const System.IO.Ports.Parity DEFAULT_PARITY = System.IO.Ports.Parity.None;
		public const System.IO.Ports.StopBits DEFAULT_STOP_BITS = System.IO.Ports.StopBits.One;

		/// <summary>
		/// Assigned to ConnectTimeout in InitializeProperties, but LoadOptionSettings runs right
		/// after and replaces it with the configured socket time-out.
		/// </summary>
		public const int DEFAULT_CONNECT_TIMEOUT = 9000; // milliseconds

		public const int DEFAULT_SEND_BUFFER_SIZE = 1024; // bytes
		#endregion constants ...


		#region private variables ...
		#endregion private variables ...


		#region constructors ...
		#endregion constructors ...


		#region properties ...
		#endregion properties ...


		#region INetworkDevice/ICommunicationsDevice properties ...
		/// <summary>
		/// Null whenever InterfacePort is unset or is not a serial control, so every property below
		/// checks it instead of throwing.
		/// </summary>
		[XmlIgnore]
		private IInterfaceSerialControl SerialPort => InterfacePort as IInterfaceSerialControl;

		/// <summary>
		/// Reads -1 when there is no serial control, and writes are silently dropped, so a value
		/// set before the port exists is lost.
		/// </summary>
		[XmlIgnore]
		public int BaudRate {
			get {
				if (SerialPort == null) return -1;
				return SerialPort.BaudRate;
			}
			set {
				if (SerialPort == null) return;
				SerialPort.BaudRate = value;
			}
		}

		/// <summary>
		/// Follows the same -1 read and dropped-write rule as BaudRate; the value is passed
		/// straight to the serial control.
		/// </summary>
		[XmlIgnore]
		public int ConnectTimeout {
			get {
				if (SerialPort == null) return -1;
				return SerialPort.ConnectTimeout;
			}
			set {
				if (SerialPort == null) return;
				SerialPort.ConnectTimeout = value;
			}
		}

		/// <summary>
		/// Reads -1 without a serial control; no range check is made here, so any value goes to the
		/// port.
		/// </summary>
		[XmlIgnore]
		public int DataBits {
			get {
				if (SerialPort == null) return -1;
				return SerialPort.DataBits;
			}
			set {
				if (SerialPort == null) return;
				SerialPort.DataBits = value;
			}
		}

		/// <summary>
		/// Without a serial control this reads None, which cannot be told apart from a port that
		/// has no handshaking.
		/// </summary>
		[XmlIgnore]
		public System.IO.Ports.Handshake Handshake {
			get {
				if (SerialPort == null) return System.IO.Ports.Handshake.None;
				return SerialPort.Handshake;
			}
			set {
				if (SerialPort == null) return;
				SerialPort.Handshake = value;
			}
		}

		[XmlIgnore]
		public System.IO.Ports.Parity Parity {
			get {
				if (SerialPort == null) return System.IO.Ports.Parity.None;
				return SerialPort.Parity;
			}
			set {
				if (SerialPort == null) return;
				SerialPort.Parity = value;
			}
		}

		/// <summary>
		/// Reads an empty string when no serial control exists; ToString and Equals then see that
		/// empty name.
		/// </summary>
		[XmlIgnore]
		public string PortName {
			get {
				if (SerialPort == null) return String.Empty;
				return SerialPort.PortName;
			}
			set {
				if (SerialPort == null) return;
				SerialPort.PortName = value;
			}
		}

		/// <summary>
		/// Without a serial control this reads StopBits.None, not the StopBits.One default, so
		/// ToString shows None in that state.
		/// </summary>
		[XmlIgnore]
		public System.IO.Ports.StopBits StopBits {
			get {
				if (SerialPort == null) return System.IO.Ports.StopBits.None;
				return SerialPort.StopBits;
			}
			set {
				if (SerialPort == null) return;
				SerialPort.StopBits = value;
			}
		}
		#endregion INetworkDevice properties ...


		#region methods ...
		/// <summary>
		/// Only traces construction; no port is created or configured here.
		/// </summary>
		public ModbusIoSerialDevice() {
			string errorModuleName = "::ModbusIoSerialDevice";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);
		}

		/// <summary>
		/// Opens the serial control and tracks ConnectionState. It is set to Connecting before the
		/// attempt, Connected only if the port reports it is connected afterwards, and
		/// Cannot_Connect if the call throws, in which case the exception goes on to the caller.
		/// </summary>
		public void Connect(String portName, Int32 baudRate) {
			string errorModuleName = "::Connect(String, int)";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			// Requires a serial InterfacePort, and refuses to connect a port that is already
			// connected.
			if (SerialPort == null) throw new NullReferenceException(className + errorModuleName + ": SerialPort == null");
			if (SerialPort.Connected == true) throw new InvalidOperationException(className + errorModuleName + ": SerialPort.Connected == true");


			ConnectionState = ConnectionStateType.Connecting;

			// A null property name tells listeners that all properties may have changed, so
			// bindings refresh once the state is Connecting.
			OnPropertyChanged((string)null);

			try {
				SerialPort.Connect(portName, baudRate);
				// If Connect returns without error but the port is still not connected,
				// ConnectionState stays at Connecting.
				if (SerialPort.Connected)
					ConnectionState = ConnectionStateType.Connected;

			} catch (Exception ex) {
				ConnectionState = ConnectionStateType.Cannot_Connect;

				throw ex;
			}
		} // Connect() ...

		/// <summary>
		/// Callers number relays from 1 and coil addresses start at 0, so relay 1 writes coil 0.
		/// The command is only queued here and is not sent synchronously.
		/// </summary>
		public override void SetRelay(Int32 relayNumber, Boolean value) {
			string errorModuleName = "::SetRelay";
			TRACE.TRACE_EVENT(TraceLevel.Information, (UInt32)Debugging.TraceLevel.DATA_COMMUNICATION, className + errorModuleName);

			ModbusCommands.WriteSingleCoil writeRelayCommand = new ModbusCommands.WriteSingleCoil(relayNumber - 1, value, ModbusProtocolType.MODBUS_RTU, 1);
			AddCommandToTransmitQueue(writeRelayCommand);
		}

		/// <summary>
		/// Base settings load first, then ConnectTimeout takes the configured socket time-out. Any
		/// exception is traced and swallowed, leaving the values set so far in place.
		/// </summary>
		public override void LoadOptionSettings() {
			string errorModuleName = "::LoadOptionSettings";
			TRACE.TRACE_EVENT(TraceLevel.Information, (UInt32)Debugging.TraceLevel.DATA_COMMUNICATION, className + errorModuleName);

			try {
				base.LoadOptionSettings();

				ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeOut;

			} catch (Exception ex) {
				TRACE.TRACE_EVENT(TraceLevel.Error, (UInt32)TraceLevel.Error, className + errorModuleName + ": Error loading option settings: " + ex.ToString());
			}
		}

		/// <summary>
		/// Appends the serial settings, comma-separated, after the base text in this order: port,
		/// baud, data bits, handshake, stop bits, parity. With the defaults on COM1 the tail is
		/// ",COM1,19200,8,None,One,None".
		/// </summary>
		public override String ToString() {
			string errorModuleName = "::ToString";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			return base.ToString() + "," + PortName + "," + BaudRate.ToString() + "," + DataBits.ToString() + "," + Handshake.ToString() + "," + StopBits.ToString() + "," + Parity.ToString();
		}
		#endregion methods ...


		#region ICommunicationsDevice interface implementations ...
		protected override void InitializeProperties() {
			string errorModuleName = "::InitializeProperties";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			// The port type is set before base.InitializeProperties runs.
			InterfacePortType = InterfacePortTypes.serial_interface;
			base.InitializeProperties();


			// The port must exist before the setters below run, because they do nothing until
			// InterfacePort holds a serial control. A live existing port is reused; a missing or
			// disposed one is replaced.
			if (InterfacePort == null || InterfacePort.Disposed)
				InterfacePort = new InterfaceSerialControl();

			// Repeated identical commands, such as writing the same relay twice, are kept in the
			// control queue rather than dropped.
			ControlPort.DiscardDuplicateCommands = false;


			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

			BaudRate = DEFAULT_BAUD_RATE;
			ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
			DataBits = DEFAULT_DATA_BITS;
			Handshake = DEFAULT_HANDSHAKE;
			Parity = DEFAULT_PARITY;
			StopBits = DEFAULT_STOP_BITS;

			ReadXmlEndElementName = className;

			// Runs after the defaults so that configured option settings override them.
			LoadOptionSettings();


			// This device type starts with an empty relay list.
			InitializeRelays(0);
		}

		/// <summary>
		/// Adds only a trace around the base startup query.
		/// </summary>
		protected override void StartupQuery() {
			string errorModuleName = "::StartupQuery";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);


			base.StartupQuery();
		}
		#endregion ICommunicationsDevice interface implementations ...


		#region methods to receive/validate/process responses from the protocol ...
		/// <summary>
		/// Raises the device-message event for every answered command, including user commands,
		/// before any filtering. User commands stop after that. All others clear
		/// DeviceResetInProgress and go on to processReceivedMessage.
		/// </summary>
		protected override void ProcessReceivedMessage(IDeviceCommand command) {
			string errorModuleName = "::ProcessReceivedMessage";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			OnDeviceMessageReceived(command.Response);


			// The cast yields null for a command that is not a ModbusCommand;
			// processReceivedMessage traces a null command and does nothing more.
			ModbusCommand modbusCommand = command as ModbusCommand;
			if (command == null) TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": modbusCommand == null"));

			else if (command.IsUserCommand) {
				TRACE.TRACE_EVENT(TraceLevel.Information, (UInt32)Debugging.TraceLevel.DATA_COMMUNICATION, (className + errorModuleName + ": custom user command response received."));
				return;

			} else {
				DeviceResetInProgress = false;


				processReceivedMessage(modbusCommand);

			} // else...
		} // ProcessReceivedMessage() ...

		protected override int ProcessUnsolicitedResponse(Byte[] dataBuffer, int startIndex, int stopIndex) {
			string errorModuleName = "::ProcessUnsolicitedResponse";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);


			// Parses the bytes from startIndex up to stopIndex as an RTU response; for example,
			// indexes 3 to 11 give a length of 8 bytes.
			ModbusResponse modbusResponse = new ModbusResponse(dataBuffer, startIndex, stopIndex - startIndex, ModbusProtocolType.MODBUS_RTU);

			// A response that parses to an empty message returns 0 without consulting the base;
			// otherwise the base decides the return value.
			if (modbusResponse == null || String.IsNullOrEmpty(modbusResponse.Message)) {

				return 0;
			}


			return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
		} // ProcessUnsolicitedResponse() ...
		#endregion methods to receive/validate/process responses from the the protocol ...


		#region methods to handle events received from network interface          ...
		/// <summary>
		/// Serial setting names are re-raised under the same name on this device and stop there.
		/// Any other name falls through to the base handler. Null arguments or empty names are
		/// ignored entirely, so the base never sees them.
		/// </summary>
		protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e) {
			string errorModuleName = "::HandleInterfacePortPropertyChanged";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			if (e == null) return;
			if (String.IsNullOrEmpty(e.PropertyName)) return;


			switch (e.PropertyName) {
				case "BaudRate":
					OnPropertyChanged("BaudRate");

					return;
				case "ConnectTimeout":
					OnPropertyChanged("ConnectTimeout");

					return;
				case "DataBits":
					OnPropertyChanged("DataBits");

					return;
				case "Handshake":
					OnPropertyChanged("Handshake");

					return;
				case "Parity":
					OnPropertyChanged("Parity");

					return;
				case "PortName":
					OnPropertyChanged("PortName");

					return;
				case "StopBits":
					OnPropertyChanged("StopBits");

					return;
				default:
					break;
			} // switch...


			base.HandleInterfacePortPropertyChanged(sender, e);
		} // HandleInterfacePortPropertyChanged() ...
		#endregion methods to handle events received from network interface          ...


		#region object comparison overrides ...
		/// <summary>
		/// Two devices are equal only if the base comparison passes, both are ModbusIoSerialDevice,
		/// and all seven serial settings match. PortName is compared as an ordinal string, so
		/// "COM1" and "com1" differ.
		/// </summary>
		protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b) {
			string errorModuleName = "::Equals";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);

			if (!base.Equals(a, b)) return false;


			ModbusIoSerialDevice serial_a = a as ModbusIoSerialDevice;
			ModbusIoSerialDevice serial_b = b as ModbusIoSerialDevice;
			if (serial_a == null || serial_b == null) return false;

			if (serial_a.BaudRate != serial_b.BaudRate) return false;
			if (serial_a.ConnectTimeout != serial_b.ConnectTimeout) return false;
			if (serial_a.DataBits != serial_b.DataBits) return false;
			if (serial_a.Handshake != serial_b.Handshake) return false;
			if (serial_a.Parity != serial_b.Parity) return false;
			if (serial_a.PortName != serial_b.PortName) return false;
			if (serial_a.StopBits != serial_b.StopBits) return false;

			return true;
		} // Equals() ...
		#endregion object comparison overrides ...


		#region methods to process responses received from the control device ...
		/// <summary>
		/// Checks the command, that its response exists, and that it carries no Modbus exception,
		/// tracing the first failure. Only then does it switch on the function code.
		/// </summary>
		private void processReceivedMessage(ModbusCommand command) {
			string errorModuleName = "::processReceivedMessage";
			TRACE.TRACE_EVENT(TraceLevel.Verbose, (UInt32)Debugging.TraceLevel.CONTROL_OBJECT_CONSTRUCT, className + errorModuleName);


			#region validate received values ...
			if (command == null)
				TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": command == null"));

			else if (command.Response == null)
				TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": command.Response == null"));

			else if (command.Error)
				TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": Error received in response to " + command.Message + " command: " + command.ExcepionCode.ToString()));

			else {
				Int32 ii = 0;


				switch (command.FunctionCode) {
					case ModbusCommand.READ_COILS_COMMAND: {
							ModbusCommands.ReadCoils readCoilsCommand = command as ModbusCommands.ReadCoils;
							ModbusResponses.ReadCoils readCoilsResponse = command.Response as ModbusResponses.ReadCoils;


							while (ii < readCoilsCommand.Count) {
								ii++;
							} // while...
						}
						break;
					case ModbusCommand.READ_DISCRETE_INPUTS_COMMAND: {
							ModbusCommands.ReadDiscreteInputs readDiscreteInputsCommand = command as ModbusCommands.ReadDiscreteInputs;
							ModbusResponses.ReadDiscreteInputs readDiscreteInputsResponse = command.Response as ModbusResponses.ReadDiscreteInputs;


							while (ii < readDiscreteInputsCommand.Count) {
								ii++;
							} // while...
						}
						break;
					case ModbusCommand.READ_INPUT_REGISTERS_COMMAND: {
							ModbusCommands.ReadInputRegisters readMultipleInputRegistersCommand = command as ModbusCommands.ReadInputRegisters;
							ModbusResponses.ReadInputRegisters readMultipleInputRegistersResponse = command.Response as ModbusResponses.ReadInputRegisters;


							while (ii < readMultipleInputRegistersCommand.Count) {
								ii++;
							} // while...
						}
						break;
					case ModbusCommand.READ_MULTIPLE_HOLDING_REGISTERS_COMMAND: {
							ModbusCommands.ReadMultipleHoldingRegisters readMultipleHoldingRegistersCommand = command as ModbusCommands.ReadMultipleHoldingRegisters;
							ModbusResponses.ReadMultipleHoldingRegisters readMultipleHoldingRegistersResponse = command.Response as ModbusResponses.ReadMultipleHoldingRegisters;


							while (ii < readMultipleHoldingRegistersCommand.Count) {
								ii++;
							} // while...


							// Any successful holding-register read marks startup as complete.
							StartupComplete = true;
						}
						break;
					case ModbusCommand.WRITE_SINGLE_COIL_COMMAND: {
							ModbusCommands.WriteSingleCoil writeSingleCoilCommand = command as ModbusCommands.WriteSingleCoil;
							ModbusResponses.WriteSingleCoil writeSingleCoilResponse = command.Response as ModbusResponses.WriteSingleCoil;

						}
						break;
					// Function codes outside the five listed cases, such as Read/Write Multiple
					// Registers, are only traced as warnings.
					default:
						TRACE.TRACE_EVENT(TraceLevel.Warning, (UInt32)Debugging.TraceLevel.ERROR, (className + errorModuleName + ": unknown command"));
						break;
				} // switch...
			} // else...
			#endregion validate received values ...

		} // processReceivedMessage() ...
		#endregion methods to process responses received from the control device ...
	} // class ModbusIoSerialDevice ...
} // namespace IoDeviceLibrary.Devices ...
