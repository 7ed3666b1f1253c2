/*
 * Drives a Barionet I/O unit over a serial line using Modbus RTU. Every reading and write goes
 * into the base class's transmit queue as a Modbus command object. Replies come back through
 * ProcessReceivedMessage, which turns each returned coil, input or register into an UpdateIo call
 * keyed by its 1-based Modbus number. Serial settings are not stored here; each property passes
 * through to the serial control held in the base InterfacePort. InitializeProperties must create
 * that control before the defaults are applied. StartupQuery then starts the first status poll.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;
using Responses = IoDeviceLibrary.Protocol.Modbus.Responses;

namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// The XmlRoot name and className are the same text; className is also set as
	/// ReadXmlEndElementName, so XML reading stops at this element's closing tag.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	[XmlRoot("BarionetIoSerialModbusDevice")]
	public sealed class BarionetIoSerialModbusDevice : BarionetIoDevice, IBarionetIoSerialDevice
	{
		#region Constants

		/// <summary>
		/// Prefix for every trace message in this class, and the XML end-element name used when
		/// reading settings back.
		/// </summary>
		private const string className = "BarionetIoSerialModbusDevice";

		public const int DEFAULT_BAUD_RATE = 9600;
		public const int DEFAULT_DATA_BITS = 8;
		public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
		public const Parity DEFAULT_PARITY = Parity.None;
		public const StopBits DEFAULT_STOP_BITS = StopBits.One;
		public const int DEFAULT_CONNECT_TIMEOUT = 9000;
		public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

		#endregion

		#region Properties

		/// <summary>
		/// Null whenever the base InterfacePort is missing or is not a serial control, so each
		/// setting below has to check for null.
		/// </summary>
		[XmlIgnore]
		private IInterfaceSerialControl SerialPort { get { return this.InterfacePort as IInterfaceSerialControl; } }

		[XmlIgnore]
		public Int32 BaudRate
		{
			// With no serial control, the numeric settings read as -1 and their setters do
			// nothing, so a value assigned too early is lost without any error.
			get { return (null == this.SerialPort) ? -1 : this.SerialPort.BaudRate; }
			set { if (null != this.SerialPort) { this.SerialPort.BaudRate = value; } }
		}

		[XmlIgnore]
		public int ConnectTimeout
		{
			get { return (null == this.SerialPort) ? -1 : this.SerialPort.ConnectTimeout; }
			set { if (null != this.SerialPort) { this.SerialPort.ConnectTimeout = value; } }
		}

		[XmlIgnore]
		public Int32 DataBits
		{
			get { return (null == this.SerialPort) ? -1 : this.SerialPort.DataBits; }
			set { if (null != this.SerialPort) { this.SerialPort.DataBits = value; } }
		}

		[XmlIgnore]
		public Handshake Handshake
		{
			get { return (null == this.SerialPort) ? Handshake.None : this.SerialPort.Handshake; }
			set { if (null != this.SerialPort) { this.SerialPort.Handshake = value; } }
		}

		[XmlIgnore]
		public Parity Parity
		{
			get { return (null == this.SerialPort) ? Parity.None : this.SerialPort.Parity; }
			set { if (null != this.SerialPort) { this.SerialPort.Parity = value; } }
		}

		[XmlIgnore]
		public String PortName
		{
			get { return (null == this.SerialPort) ? String.Empty : this.SerialPort.PortName; }
			set { if (null != this.SerialPort) { this.SerialPort.PortName = value; } }
		}

		[XmlIgnore]
		public StopBits StopBits
		{
			// With no serial control this reads StopBits.None, which differs from
			// DEFAULT_STOP_BITS (One).
			get { return (null == this.SerialPort) ? StopBits.None : this.SerialPort.StopBits; }
			set { if (null != this.SerialPort) { this.SerialPort.StopBits = value; } }
		}

		#endregion

		#region Constructors

		public BarionetIoSerialModbusDevice()
		{
			const string methodName = className + "::BarionetIoSerialModbusDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, methodName);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Opens the serial control on the given port and baud rate and moves ConnectionState
		/// through Connecting to Connected. It throws if there is no serial control or if it is
		/// already connected.
		/// </summary>
		public void Connect(String portName, int baudRate)
		{
			const string methodName = "::Connect(String, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, className + methodName);

			if (null == this.SerialPort)
			{
				throw new NullReferenceException(className + methodName + ": SerialPort == null");
			}

			if (this.SerialPort.Connected)
			{
				throw new InvalidOperationException(className + methodName + ": SerialPort.Connected == true");
			}

			this.ConnectionState = ConnectionStateType.Connecting;
			// A null property name reports that every property may have changed, so bound views
			// refresh the new Connecting state.
			this.OnPropertyChanged(null);
			try
			{
				this.SerialPort.Connect(portName, baudRate);
				// If Connect returns without throwing but the port is still not connected,
				// ConnectionState stays at Connecting.
				if (this.SerialPort.Connected)
				{
					this.ConnectionState = ConnectionStateType.Connected;
				}
			}
			catch (Exception ex)
			{
				// Records the failure before rethrowing, so callers see Cannot_Connect in
				// ConnectionState as well as the exception.
				this.ConnectionState = ConnectionStateType.Cannot_Connect;
				throw ex;
			}
		}

		#endregion

		#region Implementation of IDiscreteIoDevice

		public override void SetDigitalOutput(int outputNumber, bool value)
		{
			const string methodName = "::SetDigitalOutput";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTraceLevels.Communications, className + methodName);

			// Digital outputs occupy coil addresses from 100 upward (numbered 00101 and up in
			// 1-based form). Example: output 1 gives 1 + 101 - 2 = 100, and the echoed reply is
			// reported as IO number 101.
			int baseAddress = outputNumber + 101 - 2;
			this.AddCommandToTransmitQueue(new WriteSingleCoil(baseAddress, value, ModbusProtocolType.MODBUS_RTU, 1));
		}

		public override void SetRelay(int relayNumber, bool value)
		{
			const string methodName = "::SetRelay";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTraceLevels.Communications, className + methodName);

			// Relays start at coil address 0. Example: relay 3 writes coil address 2, and its
			// reply updates IO number 3.
			int baseAddress = relayNumber - 1;
			this.AddCommandToTransmitQueue(new WriteSingleCoil(baseAddress, value, ModbusProtocolType.MODBUS_RTU, 1));
		}

		#endregion

		#region Overrides

		protected override void InitializeProperties()
		{
			const string methodName = className + "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, methodName);

			// The port type is set before base.InitializeProperties runs.
			this.InterfacePortType = InterfacePortTypes.serial_interface;
			base.InitializeProperties();
			// A missing or disposed port is replaced with a new serial control. The property
			// defaults below must come after this step, because the setters do nothing while
			// SerialPort is null.
			if ((null == this.InterfacePort) || this.InterfacePort.Disposed)
			{
				this.InterfacePort = new InterfaceSerialControl();
			}
			this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			this.BaudRate = DEFAULT_BAUD_RATE;
			this.ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
			this.DataBits = DEFAULT_DATA_BITS;
			this.Handshake = DEFAULT_HANDSHAKE;
			this.Parity = DEFAULT_PARITY;
			this.StopBits = DEFAULT_STOP_BITS;

			this.ReadXmlEndElementName = className;

			// Runs after the defaults, so the stored option settings override
			// DEFAULT_CONNECT_TIMEOUT.
			this.LoadOptionSettings();

			this.InitializeAnalogInputs(MAX_ANALOG_INPUT_COUNT);
			// This unit has no analog or IR outputs, so those collections are sized to zero.
			this.InitializeAnalogOutputs(0);
			this.InitializeDigitalInputs(MAX_DIGITAL_INPUT_COUNT);
			this.InitializeDigitalOutputs(MAX_DIGITAL_OUTPUT_COUNT);
			this.InitializeIrOutputs(0);
			this.InitializeRelays(MAX_RELAY_COUNT);
			this.InitializeTemperatureSensors(MAX_TEMPERATURE_SENSOR_COUNT);
		}

		protected override void StartupQuery()
		{
			const string methodName = className + "::StartupQuery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, methodName);

			base.StartupQuery();

			// Queues one full status poll right away instead of waiting for the status timer.
			// Passing null is accepted because the handler never reads its argument.
			this.HandleStatusTimerElapsed(null);

			// Reads 7 input registers starting at address 59999. Traced through
			// processReceivedMessage, these arrive as IO numbers 60000 through 60006.
			var registerCount = (ushort)7;
			var startingAddress = (ushort)59999;
			var command = new ReadInputRegisters(startingAddress, registerCount, ModbusProtocolType.MODBUS_RTU, 1);
			this.AddCommandToTransmitQueue(command);
		}

		protected override void ProcessReceivedMessage(IDeviceCommand command)
		{
			const string methodName = "::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, className + methodName);
			
			// The raw response is published to listeners before any filtering, including for user
			// commands.
			this.OnDeviceMessageReceived(command.Response);

			var modbusCommand = command as ModbusCommand;

			if (null == command)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTraceLevels.Errors, className + methodName + ": modbusCommand == null");
			}
			else if (command.IsUserCommand)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTraceLevels.Communications, className + methodName + ": custom user command response received.");
			}
			else
			{
				// Any device reply clears the reset flag before the response is dispatched by
				// function code.
				this.DeviceResetInProgress = false;
				this.processReceivedMessage(modbusCommand);
			}
		}

		protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
		{
			const string methodName = "::ProcessUnsolicitedResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, className + methodName);

			// Parses bytes startIndex up to stopIndex as an RTU response. A frame whose Message is
			// null or empty returns 0 without calling the base handler; any other frame is handed
			// to the base handler.
			var unsolicitedResponse = new Responses.ModbusResponse(dataBuffer, startIndex, stopIndex - startIndex, ModbusProtocolType.MODBUS_RTU);
			if ((null == unsolicitedResponse) || String.IsNullOrEmpty(unsolicitedResponse.Message))
			{
				/* We don't have anything */
				return 0;
			}
			else
			{
				return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
			}
		}

		/// <summary>
		/// Queues one poll cycle in this order: relay coils, discrete inputs, output coils, then
		/// holding registers for the analog inputs. Because the holding-register reply sets
		/// StartupComplete, startup finishes once the last request of the first cycle is answered.
		/// </summary>
		protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
		{
			const string methodName = "::HandleStatusTimerElapsed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, className + methodName);

			// 00001 - 00100: relays
			var readCoils = new ReadCoils(RELAY_ADDRESS_OFFSET, MAX_RELAY_COUNT, ModbusProtocolType.MODBUS_RTU, 1);
			this.AddCommandToTransmitQueue(readCoils);

			// inputs from 00201
			var readDiscreteInputs = new ReadDiscreteInputs(DIGITAL_INPUT_ADDRESS_OFFSET, MAX_DIGITAL_INPUT_COUNT, ModbusProtocolType.MODBUS_RTU, 1);
			this.AddCommandToTransmitQueue(readDiscreteInputs);

			// 00101 - 00200: outputs
			var readCoils2 = new ReadCoils(DIGITAL_OUTPUT_ADDRESS_OFFSET, MAX_DIGITAL_OUTPUT_COUNT, ModbusProtocolType.MODBUS_RTU, 1);
			this.AddCommandToTransmitQueue(readCoils2);

			var readHoldingRegisters = new ReadMultipleHoldingRegisters(ANALOG_INPUT_ADDRESS_OFFSET, MAX_ANALOG_INPUT_COUNT, ModbusProtocolType.MODBUS_RTU, 1);
			this.AddCommandToTransmitQueue(readHoldingRegisters);
		}

		protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			const string methodName = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, className + methodName);

			if (null == e)
			{
				return;
			}

			// A null or empty name, including a port-wide change notice, is dropped here rather
			// than forwarded.
			if (String.IsNullOrEmpty(e.PropertyName))
			{
				return;
			}

			// Serial settings are re-raised under the same name so binders of this device see
			// them. Every other name goes to the base class.
			switch(e.PropertyName)
			{
				case "BaudRate":
					this.OnPropertyChanged("BaudRate");
					break;
				case "ConnectTimeout":
					this.OnPropertyChanged("ConnectTimeout");
					break;
				case "DataBits":
					this.OnPropertyChanged("DataBits");
					break;
				case "Handshake":
					this.OnPropertyChanged("Handshake");
					break;
				case "Parity":
					this.OnPropertyChanged("Parity");
					break;
				case "PortName":
					this.OnPropertyChanged("PortName");
					break;
				case "StopBits":
					this.OnPropertyChanged("StopBits");
					break;
				default:
					base.HandleInterfacePortPropertyChanged(sender, e);
					break;
			}
		}

		protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
		{
			const string methodName = className + "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, methodName);
		
			// The shared device fields must match first. After that, both objects must be this
			// class and every serial setting must be equal.
			if (false == base.Equals(a, b))
			{
				return false;
			}

			var AO = a as BarionetIoSerialModbusDevice;
			var BO = b as BarionetIoSerialModbusDevice;

			if ((null == AO) || (null == BO))
			{
				return false;
			}

			if (AO.BaudRate != BO.BaudRate)
			{
				return false;
			}

			if (AO.ConnectTimeout != BO.ConnectTimeout)
			{
				return false;
			}

			if (AO.DataBits != BO.DataBits)
			{
				return false;
			}

			if (AO.Handshake != BO.Handshake)
			{
				return false;
			}

			if (AO.Parity != BO.Parity)
			{
				return false;
			}

			// Uses string equality, so port names that differ only in letter case are treated as
			// different.
			if (AO.PortName != BO.PortName)
			{
				return false;
			}

			if (AO.StopBits != BO.StopBits)
			{
				return false;
			}

			return true;
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTraceLevels.Action, className + methodName);

			// Errors are logged and swallowed. If the base load throws, ConnectTimeout keeps its
			// previous value.
			try
			{
				base.LoadOptionSettings();
				this.ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeOut;
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTraceLevels.Errors, className + methodName + ": Error loading option settings: " + ex.ToString());
			}
		}

		public override string ToString()
		{
			const string methodName = className + "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, methodName);

			// Appends the serial settings as comma-separated values after the base text, for
			// example ",COM1,9600,8,None,One,None" with the defaults. This order differs from the
			// order in which Equals compares the settings.
			return base.ToString() + ","
				+ this.PortName + ","
				+ this.BaudRate.ToString() + ","
				+ this.DataBits.ToString() + ","
				+ this.Handshake.ToString() + ","
				+ this.StopBits.ToString() + ","
				+ this.Parity.ToString();
		}

		#endregion
		#region Private methods
		private void processReceivedMessage(ModbusCommand command)
		{
			const string methodName = "::processReceivedMessage(BarixCommand)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTraceLevels.Parse, className + methodName);

			// Null commands, commands with no response, and Modbus error replies are only traced;
			// none of them changes the IO state.
			if (null == command)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTraceLevels.Errors, className + methodName + ": command == null");
			}
			else if (null == command.Response)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTraceLevels.Errors, className + methodName + ": command.Response == null");
			}
			else if (command.Error)
			{
				string msg = className + methodName + ": Error received in response to "
					+ command.Message
					+ " command: "
					+ command.ExcepionCode.ToString();
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTraceLevels.Errors, msg);
			}
			else
			{
				// Counts through the values in the response. Each value i is reported as IO number
				// StartAddress + i + 1, which turns the 0-based Modbus address into the 1-based
				// numbering used by UpdateIo.
				int index = 0;
				switch(command.FunctionCode)
				{
					// Handles both the relay read and the digital output read; only the start
					// address tells them apart.
					case (byte)FunctionCodes.READ_COILS:
						{
							var readCoilsCommand = command as ReadCoils;
							var readCoilsResponse = command.Response as Responses.ReadCoils;
							while (index < readCoilsCommand.Count)
							{
								int inputNumber = readCoilsCommand.StartAddress + index + 1;
								this.UpdateIo(inputNumber, readCoilsResponse.Values[index++]);
							}
						}
						break;

					case (byte)FunctionCodes.READ_DISCRETE_INPUTS:
						{
							var readDiscreteInputsCommand = command as ReadDiscreteInputs;
							var readDiscreteInputsResponse = command.Response as Responses.ReadDiscreteInputs;
							while (index < readDiscreteInputsCommand.Count)
							{
								int inputNumber = readDiscreteInputsCommand.StartAddress + index + 1;
								this.UpdateIo(inputNumber, readDiscreteInputsResponse.Values[index++]);
							}
						}
						break;

					case (byte)FunctionCodes.READ_HOLDING_REGISTERS:
						{
							var readMultipleHoldingRegistersCommand = command as ReadMultipleHoldingRegisters;
							var readMultipleHoldingRegistersResponse = command.Response as Responses.ReadMultipleHoldingRegisters;
							while (index < readMultipleHoldingRegistersCommand.Count)
							{
								int inputNumber = readMultipleHoldingRegistersCommand.StartAddress + index + 1;
								// Register values are converted to int before the update.
								this.UpdateIo(inputNumber, (int)readMultipleHoldingRegistersResponse.Values[index++]);
							}
							// Set after every holding-register reply, not only the first one.
							this.StartupComplete = true;
						}
						break;

					case (byte)FunctionCodes.READ_INPUT_REGISTERS:
						{
							var readInputRegistersCommand = command as ReadInputRegisters;
							var readInputRegistersResponse = command.Response as Responses.ReadInputRegisters;
							while (index < readInputRegistersCommand.Count)
							{
								int inputNumber = readInputRegistersCommand.StartAddress + index + 1;
								this.UpdateIo(inputNumber, (int)readInputRegistersResponse.Values[index++]);
							}
						}
						break;

					case (byte)FunctionCodes.WRITE_SINGLE_COIL:
						{
							var writeSingleCoilResponse = command.Response as Responses.WriteSingleCoil;
							// A single-coil write echoes the coil address and value, so the IO
							// number is that address plus 1. This matches the numbering used by
							// the read cases.
							this.UpdateIo(writeSingleCoilResponse.Address + 1, writeSingleCoilResponse.Value);
						}
						break;

					default:
						Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTraceLevels.Errors, className + methodName + ": unknown command");
						break;
				}
			}
		}

		#endregion
	}
}
