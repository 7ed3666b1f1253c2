/*
 * Models a Barix Barionet I/O device on top of the shared control-interface device base, keeping a
 * local cache of its relays, digital and analog inputs and outputs, IR outputs and temperature
 * sensors. An "iolist" response sizes each cache array; during startup it also queues one read per
 * channel, and startup is marked complete when a read of the last queued I/O type is answered.
 * Solicited read/write responses and unsolicited "statechange" messages both flow into the two
 * UpdateIo overloads. These overloads map a flat device address onto the right array and raise
 * PropertyChanged only when a value actually changes. A periodic status timer re-reads the first
 * channel of the first I/O type present.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Barix.Commands;
using IoDeviceLibrary.Protocol.Barix.Responses;
using Version = IoDeviceLibrary.Protocol.Barix.Commands.Version;
using Iolist = IoDeviceLibrary.Protocol.Barix.Commands.Iolist;

namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// Abstract base for Barionet devices; public setters only queue commands, and all cached state
	/// changes happen when device responses are processed.
	/// </summary>
	[XmlRoot("BarionetIoDevice")]
	[ComVisible(false)]
	public abstract class BarionetIoDevice : ControlInterfaceDevice, IBarionetIoDevice
	{
		/// <summary>
		/// NONE is -1, so RELAY is 0 and the rest count upward; used to record which I/O type's
		/// read response ends startup.
		/// </summary>
		public enum IoTypes { NONE = -1, RELAY, DIGITAL_INPUT, DIGITAL_OUTUT, ANALOG_INPUT, ANALOG_OUTPUT, IR_SENSOR, TEMPERATURE_SENSOR };

		/// <summary>
		/// Prefix for every trace message and also the end element name the XML reader looks for.
		/// </summary>
		private const string className = "BarionetIoDevice";

		public const string DEFAULT_DEVICE_DESCRIPTION = "Barix Barionet I/O Device";
		public const int BARIX_DEFAULT_SERIAL_GATEWAY_PORT = 10001;
		/// <summary>
		/// Assigned to DeviceResetTimerInterval in InitializeProperties.
		/// </summary>
		private const int BARIX_BOOT_TIME = 15000;
		protected const double DEFAULT_STATUS_TIMER_INTERVAL = 5000;

		/// <summary>
		/// Flat address map used by UpdateIo: relays start after 0, digital outputs after 100,
		/// digital inputs after 200, analog inputs after 500 (200 + 300) and temperature sensors
		/// after 600 (500 + 100). For example, relay 1 is address 1, digital output 1 is 101,
		/// digital input 1 is 201, analog input 1 is 501 and temperature sensor 1 is 601.
		/// </summary>
		public const int MAX_RELAY_COUNT = 100;
		public const int RELAY_ADDRESS_OFFSET = 0;

		public const int MAX_DIGITAL_INPUT_COUNT = 300;
		public const int DIGITAL_INPUT_ADDRESS_OFFSET = 200;

		public const int MAX_DIGITAL_OUTPUT_COUNT = 100;
		public const int DIGITAL_OUTPUT_ADDRESS_OFFSET = MAX_RELAY_COUNT;

		public const int MAX_ANALOG_INPUT_COUNT = 100;
		public const int ANALOG_INPUT_ADDRESS_OFFSET = DIGITAL_INPUT_ADDRESS_OFFSET + MAX_DIGITAL_INPUT_COUNT;

		/// <summary>
		/// With zero counts, analog outputs and IR sensors get no address block, so UpdateIo never
		/// writes their arrays.
		/// </summary>
		public const int MAX_ANALOG_OUTPUT_COUNT = 0;

		public const int MAX_IR_SENSOR_COUNT = 0;

		public const int MAX_TEMPERATURE_SENSOR_COUNT = 50;
		public const int TEMPERATURE_SENSOR_ADDRESS_OFFSET = ANALOG_INPUT_ADDRESS_OFFSET + MAX_ANALOG_INPUT_COUNT;

		/// <summary>
		/// The I/O type whose read response sets StartupComplete; starts as RELAY and is
		/// overwritten by the iolist handler with the last non-empty type it queued reads for.
		/// </summary>
		private IoTypes startupCompleteIoType;

		private string hardwareType;
		/// <summary>
		/// Cache arrays sized by the device's "iolist" reply; each is replaced rather than resized,
		/// so a count change drops earlier values.
		/// </summary>
		private Int32[] analogInputs;
		private bool[] digitalInputs;
		private Int32[] analogOutputs;
		private bool[] digitalOutputs;
		private Int32[] irOutputs;
		private bool[] relays;
		private Int32[] temperatureSensors;

		/// <summary>
		/// When any handler is attached, a reset timer expiry goes to those handlers instead of to
		/// the base class handling.
		/// </summary>
		public event ElapsedEventHandler ResetTimerEvent;

		private bool fastStart;



		#region Public Properties ****************************************************

		[XmlIgnore]
		public string HardwareType
		{
			get { return hardwareType; }
			set
			{
				// PropertyChanged is raised only on an actual change, so repeated "version"
				// replies with the same hardware type stay silent.
				if (hardwareType != value)
				{
					hardwareType = value;
					OnPropertyChanged("HardwareType");
				}
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<int> AnalogInputs
		{
			get
			{
				// Returns a read-only wrapper over the live array, so callers see later updates
				// without a new call; null only if the array was never created.
				if (analogInputs == null) return null;
				return Array.AsReadOnly(analogInputs);
			}
		}

		[XmlIgnore]
		public int AnalogInputCount
		{
			get
			{
				// Zero when no array exists; after InitializeProperties every array exists with
				// length 0 until an "iolist" reply arrives.
				if (analogInputs == null) return 0;
				return analogInputs.Length;
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<bool> DigitalInputs
		{
			get
			{
				if (digitalInputs == null) return null;
				return Array.AsReadOnly(digitalInputs);
			}
		}

		[XmlIgnore]
		public int DigitalInputCount
		{
			get
			{
				if (digitalInputs == null) return 0;
				return digitalInputs.Length;
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<int> AnalogOutputs
		{
			get
			{
				if (analogOutputs == null) return null;
				return Array.AsReadOnly(analogOutputs);
			}
		}

		[XmlIgnore]
		public int AnalogOutputCount
		{
			get
			{
				if (analogOutputs == null) return 0;
				return analogOutputs.Length;
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<bool> DigitalOutputs
		{
			get
			{
				if (digitalOutputs == null) return null;
				return Array.AsReadOnly(digitalOutputs);
			}
		}

		[XmlIgnore]
		public int DigitalOutputCount
		{
			get
			{
				if (digitalOutputs == null) return 0;
				return digitalOutputs.Length;
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<int> IrOutputs
		{
			get
			{
				if (irOutputs == null) return null;
				return Array.AsReadOnly(irOutputs);
			}
		}

		[XmlIgnore]
		public int IrOutputCount
		{
			get
			{
				if (irOutputs == null) return 0;
				return irOutputs.Length;
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<bool> Relays
		{
			get
			{
				if (relays == null) return null;
				return Array.AsReadOnly(relays);
			}
		}

		[XmlIgnore]
		public int RelayCount
		{
			get
			{
				if (relays == null) return 0;
				return relays.Length;
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<int> TemperatureSensors
		{
			get
			{
				if (temperatureSensors == null) return null;
				return Array.AsReadOnly(temperatureSensors);
			}
		}

		[XmlIgnore]
		public int TemperatureSensorCount
		{
			get
			{
				if (temperatureSensors == null) return 0;
				return temperatureSensors.Length;
			}
		}

		/// <summary>
		/// Only stored and announced here; nothing in this class reads it.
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

		#endregion Public Properties ****************************************************

		#region Public Methods ****************************************************

		public BarionetIoDevice()
			: base()
		{
			string methodNameLocal = className + "::BarionetIoDevice()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);
		}

		/// <summary>
		/// Fills in defaults from the shared DataManager settings and overwrites the response
		/// timeout, retry count and status timer interval with configured values.
		/// </summary>
		public override void LoadOptionSettings()
		{
			string methodNameLocal = className + "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, methodNameLocal);

			try
			{
				base.LoadOptionSettings();

				if (String.IsNullOrEmpty(DeviceName))
				{
					DeviceName = DataManager.Instance.SettingDefaultBarionetDeviceName;
				}

				// A description still equal to the built-in default is treated as unset, so only a
				// user-chosen description survives.
				if (String.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
				{
					DeviceDescription = DataManager.Instance.SettingDefaultBarionetDeviceDescription;
				}

				ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultModbusResponseTimeout;
				ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;

				StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
			}

			catch (Exception caught)
			{
				// Settings assigned before the failure keep their new values; later ones keep
				// whatever they had.
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodNameLocal + ": Error loading option settings: " + caught.ToString());
			}
		}

		/// <summary>
		/// Only queues the write; the cached DigitalOutputs entry changes when the "setio" response
		/// is processed.
		/// </summary>
		public virtual void SetDigitalOutput(Int32 outputNumber, bool value)
		{
			string methodNameLocal = className + "::SetDigitalOutput";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, methodNameLocal);

			AddCommandToTransmitQueue(new SetDigitalOutput(outputNumber, value));
		}

		/// <summary>
		/// Same as SetDigitalOutput: the Relays cache is updated only from the device's "setio"
		/// response.
		/// </summary>
		public virtual void SetRelay(Int32 relayNumber, bool value)
		{
			string methodNameLocal = className + "::SetRelay";
			Debugging.TRACE_EVENT(TraceEventType.Information, 8, methodNameLocal);

			AddCommandToTransmitQueue(new SetRelay(relayNumber, value));
		}

		#endregion Public Methods ****************************************************

		#region Private & Protected Methods **********************************************

		/// <summary>
		/// Order matters: the hard-coded defaults set here are then partly overwritten by
		/// LoadOptionSettings, and the caches are reset last.
		/// </summary>
		protected override void InitializeProperties()
		{
			string methodNameLocal = className + "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			// Set before base.InitializeProperties runs, so the base sees this class's 5000
			// default rather than its own.
			StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

			base.InitializeProperties();

			startupCompleteIoType = IoTypes.RELAY;

			// Set to the built-in default so that LoadOptionSettings, which replaces that exact
			// text, swaps in the configured default description.
			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

			ResponseTimeoutRetriesDuringStartup = 3;
			// Overwritten a few lines later by the configured retry count from LoadOptionSettings;
			// the startup retry count of 3 is kept.
			ResponseTimeoutRetries = 3;
			DeviceResetTimerInterval = BARIX_BOOT_TIME;

			FastStart = false;

			LoadOptionSettings();

			ReadXmlEndElementName = className;

			hardwareType = String.Empty;

			// All caches start empty, so every Count property reads 0 and the status timer queues
			// nothing until "iolist" is processed.
			InitializeAnalogInputs(0);
			InitializeDigitalInputs(0);
			InitializeAnalogOutputs(0);
			InitializeDigitalOutputs(0);
			InitializeIrOutputs(0);
			InitializeRelays(0);
			InitializeTemperatureSensors(0);
		}

		/// <summary>
		/// Allocates a fresh zero-filled array; with a count of 0 the array is empty, not null.
		/// </summary>
		protected void InitializeAnalogInputs(Int32 count)
		{
			string methodNameLocal = className + "::InitializeAnalogInputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			analogInputs = new Int32[count];
		}

		protected void InitializeDigitalInputs(Int32 count)
		{
			string methodNameLocal = className + "::InitializeDigitalInputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			digitalInputs = new bool[count];
		}

		protected void InitializeAnalogOutputs(Int32 count)
		{
			string methodNameLocal = className + "::InitializeAnalogOutputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			analogOutputs = new Int32[count];
		}

		protected void InitializeDigitalOutputs(Int32 count)
		{
			string methodNameLocal = className + "::InitializeDigitalOutputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			digitalOutputs = new bool[count];
		}

		protected void InitializeIrOutputs(Int32 count)
		{
			string methodNameLocal = className + "::InitializeIrOutputs";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			irOutputs = new Int32[count];
		}

		protected void InitializeRelays(Int32 count)
		{
			string methodNameLocal = className + "::InitializeRelays";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			relays = new bool[count];
		}

		protected void InitializeTemperatureSensors(Int32 count)
		{
			string methodNameLocal = className + "::InitializeTemperatureSensors";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			temperatureSensors = new Int32[count];
		}

		protected override void OnDeviceMessageReceived(IDeviceMessage message)
		{
			string methodNameLocal = className + "::OnDeviceMessageReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			base.OnDeviceMessageReceived(message);
		}

		protected override void OnDeviceMessageSent(IDeviceMessage message)
		{
			string methodNameLocal = className + "::OnDeviceMessageSent";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			base.OnDeviceMessageSent(message);
		}

		/// <summary>
		/// Attached ResetTimerEvent handlers fully replace the base reset handling; the base runs
		/// only when nobody is subscribed.
		/// </summary>
		protected override void HandleResetTimerElapsed(ElapsedEventArgs e)
		{
			string methodNameLocal = className + "::HandleResetTimerElapsed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			if (ResetTimerEvent != null)
			{
				ResetTimerEvent(this, e);
			}

			else
			{
				base.HandleResetTimerElapsed(e);
			}
		}

		/// <summary>
		/// Boolean overload for the relay, digital output and digital input blocks: addresses 1-4
		/// go to relays[io-1], 101-104 to digitalOutputs[io-101], 201-208 to digitalInputs[io-201].
		/// Example: io 203 passes the first two tests, fails neither bound of the third, and writes
		/// digitalInputs[2].
		/// </summary>
		protected void UpdateIo(Int32 io, bool value)
		{
			string methodNameLocal = className + "::UpdateIo";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			try
			{
				// Ranges are tested in rising order, so each branch only needs an upper bound; an
				// address between blocks (e.g. 50) falls into the next branch and gives a negative
				// index.
				if (io <= RELAY_ADDRESS_OFFSET + 4)
				{
					if (relays[io - (RELAY_ADDRESS_OFFSET + 1)] != value)
					{
						relays[io - (RELAY_ADDRESS_OFFSET + 1)] = value;
						OnPropertyChanged("Relays");
					}
				}

				else if (io <= DIGITAL_OUTPUT_ADDRESS_OFFSET + 4)
				{
					// If the address is outside the array's current length (including before
					// "iolist" has sized it), the indexer throws and the catch below logs it.
					if (digitalOutputs[io - (DIGITAL_OUTPUT_ADDRESS_OFFSET + 1)] != value)
					{
						digitalOutputs[io - (DIGITAL_OUTPUT_ADDRESS_OFFSET + 1)] = value;
						OnPropertyChanged("DigitalOutputs");
					}
				}

				else if (io <= DIGITAL_INPUT_ADDRESS_OFFSET + 8)
				{
					if (digitalInputs[io - (DIGITAL_INPUT_ADDRESS_OFFSET + 1)] != value)
					{
						digitalInputs[io - (DIGITAL_INPUT_ADDRESS_OFFSET + 1)] = value;
						OnPropertyChanged("DigitalInputs");
					}
				}

				else
				{
					// Addresses above 208 are never cached by this overload.
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address out of range: " + io);
				}
			}

			catch (Exception caught)
			{
				// Any index error is only traced; the cache and change notifications stay as they
				// were.
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodNameLocal + ": " + caught.Message);
			}
		}

		/// <summary>
		/// Integer overload: only analog inputs 501-504 (analogInputs[io-501]) and temperature
		/// sensors 601-650 (temperatureSensors[io-601]) are cached; every other range is traced as
		/// unsupported. Example: io 612 skips to the temperature branch and writes
		/// temperatureSensors[11].
		/// </summary>
		protected void UpdateIo(Int32 io, Int32 value)
		{
			string methodNameLocal = className + "::UpdateIo";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			try
			{
				// Each warning branch only narrows the range; none of them store a value, so the
				// order of branches is what routes 501-504 and 601-650.
				if (io <= DIGITAL_INPUT_ADDRESS_OFFSET)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else if (io <= 400)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else if (io <= 416)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else if (io <= ANALOG_INPUT_ADDRESS_OFFSET)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else if (io <= ANALOG_INPUT_ADDRESS_OFFSET + 4)
				{
					// Index is io minus 501, so analog input 1 (address 501) lands in slot 0.
					if (analogInputs[io - (ANALOG_INPUT_ADDRESS_OFFSET + 1)] != value)
					{
						analogInputs[io - (ANALOG_INPUT_ADDRESS_OFFSET + 1)] = value;
						OnPropertyChanged("AnalogInputs");
					}
				}

				else if (io <= TEMPERATURE_SENSOR_ADDRESS_OFFSET)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else if (io <= TEMPERATURE_SENSOR_ADDRESS_OFFSET + MAX_TEMPERATURE_SENSOR_COUNT)
				{
					// The upper bound allows up to 50 sensors, but the index must still be within
					// the count the device reported.
					if (temperatureSensors[io - (TEMPERATURE_SENSOR_ADDRESS_OFFSET + 1)] != value)
					{
						temperatureSensors[io - (TEMPERATURE_SENSOR_ADDRESS_OFFSET + 1)] = value;
						OnPropertyChanged("TemperatureSensors");
					}
				}

				else if (io <= 700)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else if (io <= 1000)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else if (io <= 1200)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}

				else
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": i/o address not supported: " + io);
				}
			}

			catch (Exception caught)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodNameLocal + ": " + caught.Message);
			}
		}

		/// <summary>
		/// Entry point for responses to queued commands: reports the response, drops anything not a
		/// BarixCommand, and sends non-user responses to processReceivedMessage.
		/// </summary>
		protected override void ProcessReceivedMessage(IDeviceCommand command)
		{
			string methodNameLocal = className + "::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			// Raised before any type check, so listeners see every response, including ones that
			// are then ignored.
			OnDeviceMessageReceived(command.Response);

			var barixCommand = command as BarixCommand;
			if (barixCommand == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": barixCommand == null");
				return;
			}

			// Responses to user-issued commands are only logged and do not touch the cache or
			// reset state.
			if (command.IsUserCommand)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, methodNameLocal + ": custom user command response received.");
			}

			else
			{
				// Any normal response from the device is taken as proof it is up again, ending a
				// reset in progress.
				DeviceResetInProgress = false;

				if ( command is BarixCommand)
				{
					processReceivedMessage(barixCommand);
				}

				else
				{
					string notHandled = ": Response not handled: " + command.Message;
					Debugging.TRACE_EVENT(TraceEventType.Information, 8, methodNameLocal + notHandled);
				}
			}
		}

		/// <summary>
		/// Handles text the device sends on its own; it must be exactly
		/// "statechange,&lt;address&gt;,&lt;value&gt;". Returns 0 to leave the bytes unconsumed,
		/// otherwise the response's data length. Example: "statechange,201,1" calls UpdateIo(201,
		/// true), setting digitalInputs[0].
		/// </summary>
		protected override int ProcessUnsolicitedResponse(Byte[] dataBuffer, Int32 startIndex, Int32 stopIndex)
		{
			string methodNameLocal = className + "::ProcessUnsolicitedResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			var unsolicitedResponse = new BarionetResponse(dataBuffer, startIndex,  stopIndex - startIndex);
			// An empty message is not consumed, so the caller can try other handling for those
			// bytes.
			if ((unsolicitedResponse == null) || String.IsNullOrEmpty(unsolicitedResponse.Message))
			{
				return 0;
			}

			var apiParm = unsolicitedResponse.Message.Split(',');
			// Any other message shape, or a first field other than "statechange", is left
			// unconsumed.
			if ((apiParm == null) || (apiParm.Length != 3) || (apiParm[0] != "statechange"))
			{
				return 0;
			}

			OnDeviceMessageReceived(unsolicitedResponse);

			// Both fields are parsed with Int32.Parse, which throws on non-numeric text.
			Int32 io = Int32.Parse(apiParm[1]);
			Int32 value = Int32.Parse(apiParm[2]);
			// Addresses up to 208 are boolean channels, so only 0 and 1 are accepted; higher
			// addresses pass the raw integer to the analog/temperature overload.
			if (io <= DIGITAL_INPUT_ADDRESS_OFFSET + 8)
			{
				if (value == 0)
				{
					UpdateIo(io, false);
				}

				else if (value == 1)
				{
					UpdateIo(io, true);
				}

				else
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": value out of range: " + value + " for i/o: " + io);
				}
			}

			else
			{
				UpdateIo(io, value);
			}

			// The full response length is reported as consumed even when the value was out of
			// range and nothing was cached.
			return unsolicitedResponse.DataLength;
		}

		/// <summary>
		/// Polls only channel 1 of one type per tick: relays if any exist, else digital outputs,
		/// else digital inputs. Analog inputs and temperature sensors are refreshed only at startup
		/// or via "statechange".
		/// </summary>
		protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
		{
			string methodNameLocal = className + "::HandleStatusTimerElapsed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			// request any values that require re-reading

			if (RelayCount > 0)
			{
				AddCommandToTransmitQueue(new GetRelay(1));
			}

			else if (DigitalOutputCount > 0)
			{
				AddCommandToTransmitQueue(new GetDigitalOutput(1));
			}

			else if (DigitalInputCount > 0)
			{
				AddCommandToTransmitQueue(new GetDigitalInputValue(1));
			}
		}

		/// <summary>
		/// Dispatches a successful Barionet response by its command word: "iolist" sizes caches and
		/// starts the startup reads, "version" stores firmware and hardware info, "getio" and
		/// "setio" update the caches.
		/// </summary>
		private void processReceivedMessage(BarixCommand command)
		{
			string methodNameLocal = className + "::processReceivedMessage(BarixCommand)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodNameLocal);

			if (command == null)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": command == null");
				return;
			}

			// A response flagged as an error leaves all cached state unchanged.
			if (command.Error)
			{
				string errorMessage = ": Error received in response to " + command.Message + " command... do nothing.";
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + errorMessage);
			}

			else
			{
				var barionetCommand = command as BarionetCommand;
				if (barionetCommand == null)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": barionetCommand == null");
					return;
				}

				// Each handled case returns, so falling out of the switch means the command word
				// was not recognised.
				switch (barionetCommand.Command)
				{
					case "iolist":
						{
							var iolist = command as Iolist;
							if (iolist == null)
							{
								return;
							}

							// Only types whose count changed are reallocated and announced, so a
							// repeated identical "iolist" keeps cached values.
							if (iolist.AnalogInputCount != AnalogInputCount)
							{
								InitializeAnalogInputs(iolist.AnalogInputCount);
								OnPropertyChanged("AnalogInputCount");
							}

							if (iolist.AnalogOutputCount != AnalogOutputCount)
							{
								InitializeAnalogOutputs(iolist.AnalogOutputCount);
								OnPropertyChanged("AnalogOutputCount");
							}

							if (iolist.DigitalInputCount != DigitalInputCount)
							{
								InitializeDigitalInputs(iolist.DigitalInputCount);
								OnPropertyChanged("DigitalInputCount");
							}

							if (iolist.DigitalOutputCount != DigitalOutputCount)
							{
								InitializeDigitalOutputs(iolist.DigitalOutputCount);
								OnPropertyChanged("DigitalOutputCount");
							}

							if (iolist.IrOutputCount != IrOutputCount)
							{
								InitializeIrOutputs(iolist.IrOutputCount);
								OnPropertyChanged("IrOutputCount");
							}

							if (iolist.RelayCount != RelayCount)
							{
								InitializeRelays(iolist.RelayCount);
								OnPropertyChanged("RelayCount");
							}

							if (iolist.TemperatureSensorCount != TemperatureSensorCount)
							{
								InitializeTemperatureSensors(iolist.TemperatureSensorCount);
								OnPropertyChanged("TemperatureSensorCount");
							}

							// The startup reads are queued once, until StartupComplete is set;
							// later "iolist" replies only resize.
							if (!StartupComplete)
							{
								// Reads are queued in a fixed order: analog inputs, digital
								// inputs, analog outputs, digital outputs, relays, temperature
								// sensors. After each loop pp equals that type's count, so the
								// last type with a non-zero count wins startupCompleteIoType.
								// Example: 4 relays and 0 sensors leaves it RELAY.
								Int32 pp = 0;
								for (pp = 0;
									(pp < AnalogInputCount);
									pp++)
								{
									AddCommandToTransmitQueue(new GetAnalogInput(pp + 1));
								}
								if (pp > 0)
								{
									startupCompleteIoType = IoTypes.ANALOG_INPUT;
								}

								for (pp = 0;
									(pp < DigitalInputCount);
									pp++)
								{
									AddCommandToTransmitQueue(new GetDigitalInputValue(pp + 1));
								}
								if (pp > 0)
								{
									startupCompleteIoType = IoTypes.DIGITAL_INPUT;
								}

								// No read command exists for analog outputs here, so this loop
								// queues nothing, though a non-zero count still changes
								// startupCompleteIoType.
								for (pp = 0;
									(pp < AnalogOutputCount);
									pp++)
								{
								}
								if (pp > 0)
								{
									startupCompleteIoType = IoTypes.ANALOG_OUTPUT;
								}

								for (pp = 0;
									(pp < DigitalOutputCount);
									pp++)
								{
									AddCommandToTransmitQueue(new GetDigitalOutput(pp + 1));
								}
								if (pp > 0)
								{
									startupCompleteIoType = IoTypes.DIGITAL_OUTUT;
								}

								for (pp = 0;
									(pp < RelayCount);
									pp++)
								{
									AddCommandToTransmitQueue(new GetRelay(pp + 1));
								}
								if (pp > 0)
								{
									startupCompleteIoType = IoTypes.RELAY;
								}

								for (pp = 0;
									(pp < TemperatureSensorCount);
									pp++)
								{
									AddCommandToTransmitQueue(new GetTemperatureSensorValue(pp + 1));
								}
								if (pp > 0)
								{
									startupCompleteIoType = IoTypes.TEMPERATURE_SENSOR;
								}
							}
							// Returns without the unknown-command warning below.
							return;
						}

					case "version":
						{
							// Cast to the Barix Version command type (aliased at the top of the
							// file), not System.Version.
							DeviceVersion = ((Version)command).CommandProtocolVersion;
							HardwareType = ((Version)command).HardwareType;
							return;
						}

					case "getio":
						{
							// Each read reports a channel number starting at 1; adding the type's
							// offset turns it into the flat address UpdateIo expects, e.g. analog
							// input 2 becomes 502.
							if (command is GetAnalogInput)
							{
								var response = command as GetAnalogInput;
								UpdateIo(response.IoNumber + ANALOG_INPUT_ADDRESS_OFFSET, response.IoState);
								if (startupCompleteIoType == IoTypes.ANALOG_INPUT)
								{
									// Set on any reply of the chosen type, not only the last one
									// queued.
									StartupComplete = true;
								}
							}

							else if (command is GetDigitalInputValue)
							{
								var response = command as GetDigitalInputValue;
								UpdateIo(response.IoNumber + DIGITAL_INPUT_ADDRESS_OFFSET, response.Value);
								if (startupCompleteIoType == IoTypes.DIGITAL_INPUT)
								{
									StartupComplete = true;
								}
							}
							else if (command is GetDigitalOutput)
							{
								var response = command as GetDigitalOutput;
								UpdateIo(response.IoNumber + DIGITAL_OUTPUT_ADDRESS_OFFSET, response.Value);
								if (startupCompleteIoType == IoTypes.DIGITAL_OUTUT)
								{
									StartupComplete = true;
								}
							}
							else if (command is GetRelay)
							{
								var response = command as GetRelay;
								// Relays have offset 0, so the channel number is already the
								// address.
								UpdateIo(response.IoNumber, response.Value);
								if (startupCompleteIoType == IoTypes.RELAY)
								{
									StartupComplete = true;
								}
							}
							else if (command is GetTemperatureSensorValue)
							{
								var response = command as GetTemperatureSensorValue;
								UpdateIo(response.IoNumber + TEMPERATURE_SENSOR_ADDRESS_OFFSET, response.IoState);
								if (startupCompleteIoType == IoTypes.TEMPERATURE_SENSOR)
								{
									StartupComplete = true;
								}
							}
							return;
						}

					case "setio":
						{
							// Fully qualified so the name resolves to the command class rather
							// than this class's SetDigitalOutput method; the echoed value updates
							// the cache only after the device accepts the write.
							if (command is IoDeviceLibrary.Protocol.Barix.Commands.SetDigitalOutput)
							{
								var response = command as SetDigitalOutput;
								UpdateIo(response.IoNumber + DIGITAL_OUTPUT_ADDRESS_OFFSET, response.Value);
							}
							else if (command is IoDeviceLibrary.Protocol.Barix.Commands.SetRelay)
							{
								var response = command as SetRelay;
								UpdateIo(response.IoNumber, response.Value);
							}
							return;
						}
				}

				// Reached only for command words outside the switch; the response is otherwise
				// ignored.
				Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodNameLocal + ": unknown command");
			}
		}

		#endregion Private & Protected Methods **********************************************

	}
}
