/*
 * Simulates a laser on top of SimulatorDevice by answering the commands it receives. Incoming
 * bytes are framed by IsStartOfMessage and parsed in ProcessReceivedData. answerCommand then
 * queues a text reply and attaches it as the typed command's response. ProcessReceivedMessage
 * applies that response to the power and modulation state. Setting PowerState or ModulationState
 * queues commands through AddCommandToTransmitQueue, while initialization and response handling
 * write the state directly so that nothing is sent. PowerOffOnClose is the one setting added here;
 * it is carried through XML, the hashtable and option-settings loading, and decides whether
 * CloseConnection powers the laser off.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Simulators;
using SpotlightLibrary.Devices;
using SpotlightLibrary.Protocol.PriletraSystems;


namespace SpotlightLibrary.Simulators
{
	[XmlRoot("PriletraSystemsSimulator")]
	[ComVisible(false)]
	public class PriletraSystemsSimulator : SimulatorDevice, ILaserDevice
	{
		private const string className = "PriletraSystemsSimulator";

		public const string DEFAULT_DEVICE_DESCRIPTION = "Priletra-Systems Laser Simulator";
		public const bool DEFAULT_POWER_OFF_ON_CLOSE = true;

		private const string XML_PowerOffOnClose = "PowerOffOnClose";
		

		/// <summary>
		/// Simulated modulation state: answerCommand reports it for queries, setModulationState
		/// writes it at once, and ProcessReceivedMessage overwrites it from a processed modulation
		/// response.
		/// </summary>
		private bool modulationState = false;
		private bool powerOffOnClose = false;

		
		/// <summary>
		/// The setter never writes base.PowerState; it only sends commands when the value differs.
		/// The stored state changes when ProcessReceivedMessage handles a power response, or when
		/// CloseConnection or InitializeProperties write it directly.
		/// </summary>
		[XmlIgnore]
		public override bool PowerState
		{
			get
			{
				return base.PowerState;
			}
			set
			{
				if (base.PowerState != value)
				{
					setPowerState(value);
				}
			}
		}

		/// <summary>
		/// Unlike PowerState, setting this changes the field immediately through setModulationState
		/// but raises no property change; the change event comes only from ProcessReceivedMessage
		/// when a response differs from the field.
		/// </summary>
		[XmlIgnore]
		public bool ModulationState
		{
			get
			{
				return modulationState;
			}
			set
			{
				if (modulationState != value)
				{
					setModulationState(value);
				}
			}
		}

		/// <summary>
		/// The change event fires only when the value actually differs from the stored one.
		/// </summary>
		[XmlElement(XML_PowerOffOnClose, IsNullable = false)]
		public bool PowerOffOnClose
		{
			get
			{
				return powerOffOnClose;
			}
			set
			{
				if (powerOffOnClose != value)
				{
					powerOffOnClose = value;
					OnPropertyChanged(XML_PowerOffOnClose);
				}
			}
		}
		
		
		/// <summary>
		/// Temperature the simulated laser reports, in degrees Celsius.
		/// </summary>
		[XmlIgnore]
		public int Temperature { get; set; }
		
		#region Construction

		public PriletraSystemsSimulator()
			: base()
		{
			string methodName = "::PriletraSystemsSimulator()";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
		}
		#endregion
		
		#region Public methods

		/// <summary>
		/// Wraps the raw text as a PriletraSystemsCommand, passes it to the transmit queue, and
		/// returns that command's WaitingForResponse flag as read right after queueing.
		/// </summary>
		public override bool SendCustomCommand(string text)
		{
			string methodName = "::SendCustomCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			PriletraSystemsCommand command = new PriletraSystemsCommand(text, true);
			AddCommandToTransmitQueue(command);
			return command.WaitingForResponse;
		}
		
		public override void LoadOptionSettings()
		{
			string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, DebugCategories.Response, className + methodName);
			// Assignments run in order, so if a DataManager read throws, the earlier values stay
			// applied, the later ones keep their previous values, and the error is only logged.
			try
			{
				// The name is taken from settings only when empty. The description is also
				// replaced when it still equals the built-in default, so an edited one survives:
				// "" and the default text are replaced, "Bench laser" is kept.
				if (string.IsNullOrEmpty(DeviceName))
					DeviceName = DataManager.Instance.SettingDefaultLaserDeviceName;
				if (string.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
					DeviceDescription = DataManager.Instance.SettingDefaultLaserDeviceDescription;
				// Timeout, retries, status interval and the power-off flag are always overwritten
				// from the settings.
				ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultLaserResponseTimeout;
				ResponseTimeoutRetries = DataManager.Instance.SettingDefaultLaserRetryAttempts;
				StatusTimerInterval = DataManager.Instance.SettingDefaultLaserStatusTimerInterval;
				PowerOffOnClose = DataManager.Instance.SettingDefaultLaserPowerOffOnClose;
			}
			catch (Exception exception)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, DebugCategories.Error, className + methodName + ": Error loading option settings: " + exception.ToString());
			}
		}
		
		public override string ToString()
		{
			string methodName = "::ToString";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			return base.ToString();
		}

		/// <summary>
		/// The base writes its own elements first; PowerOffOnClose is appended as "True" or
		/// "False", the text ParseXml reads back with Boolean.Parse.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			string methodName = "::WriteXml";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			base.WriteXml(writer);
			WriteString(writer, XML_PowerOffOnClose, PowerOffOnClose.ToString());
		}
		#endregion

		#region Protected methods

		protected override void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			// StatusTimerInterval is set before base.InitializeProperties runs, while the device
			// type, description and timeout are set after it.
			StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;
			base.InitializeProperties();
			InterfaceDeviceType = SpotlightDeviceTypes.Priletra_Systems_Laser.ToString();
			if (string.IsNullOrEmpty(DeviceDescription))
				DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;
			// Writes the base property and the field directly, bypassing the overriding setters,
			// so no power or modulation commands are queued during initialization.
			base.PowerState = false;
			modulationState = false;
			// Goes through the property, so the change from the field's initial false to the
			// default true raises a property change.
			PowerOffOnClose = DEFAULT_POWER_OFF_ON_CLOSE;
		}

		protected override void CloseConnection(string reason)
		{
			string methodName = "::CloseConnection";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			// The off command is queued only when the option is on and the port is connected. The
			// power state is cleared at once rather than on a response, and all of this happens
			// before base.CloseConnection runs.
			if (PowerOffOnClose == true && InterfacePortConnected == true)
			{
				PowerStateCommand powerOff = new PowerStateCommand(PriletraSystemsStateType.Off);
				AddCommandToTransmitQueue(powerOff);
				base.PowerState = false;
			}
			base.CloseConnection(reason);
		}

		/// <summary>
		/// Only traces entry; no startup query is sent and the base implementation is not called.
		/// </summary>
		protected override void StartupQuery()
		{
			string methodName = "::StartupQuery";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
		}

		/// <summary>
		/// Parses one message from dataBuffer between startIndex and stopIndex. Returns the parsed
		/// message's DataLength, or 0 when nothing was parsed or an exception was caught.
		/// </summary>
		protected override Int32 ProcessReceivedData(Byte[] dataBuffer, Int32 startIndex, Int32 stopIndex)
		{
			string methodName = "::ProcessReceivedData";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			PriletraSystemsCommand command = null;
			try
			{
				command = new PriletraSystemsCommand(dataBuffer, startIndex, stopIndex);

				// For a parsed message the order is: raise the received event for the incoming
				// command, build and queue the simulated answer, then apply that answer through
				// ProcessReceivedMessage.
				if (command != null && command.DataLength > 0)
				{
					OnDeviceMessageReceived(command);
					ProcessReceivedMessage(answerCommand(command));
					return command.DataLength;
				}
			}
			catch (Exception exception)
			{
				// The placeholders are used when the constructor itself threw and command is still
				// null.
				string commandText = "unknown command";
				string messageText = "unknown message";

				if (command != null)
				{
					commandText = command.ToString();
					messageText = command.Message;
				}
				string messageInfo = ": An exception was thrown while processing the response to the following command: " + commandText + ": " + messageText;
				messageInfo = messageInfo + Environment.NewLine + "Exception: " + exception.ToString();
				messageInfo = messageInfo + Environment.NewLine + "Stack trace: " + exception.StackTrace;
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, DebugCategories.Error, className + methodName + messageInfo);
			}
			return 0;
		}

		protected override Int32 GetMinimumMessageLength()
		{
			string methodName = "::GetMinimumMessageLength";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			return 5;
		}

		public override Boolean IsStartOfMessage(Byte data)
		{
			string methodName = "::IsStartOfMessage";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			// A message starts only at a byte equal to 36; every other byte value returns false.
			if (data == 36)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Applies a response to the simulated state. Every exception is caught and logged here,
		/// including the one raised when the cast yields null because command is not a
		/// PriletraSystemsCommand.
		/// </summary>
		protected override void ProcessReceivedMessage(IDeviceCommand command)
		{
			string methodName = "::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			try
			{
				PriletraSystemsCommand communication = command as PriletraSystemsCommand;
				OnDeviceMessageReceived(communication.Response);
				// User commands from SendCustomCommand only raise the response event and never
				// change power or modulation state.
				if (command.IsUserCommand)
				{
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, DebugCategories.Response, className + methodName + ": custom command response received.");
					return;
				}

				string debugInfo = ": Received - " + communication.Response.Message;
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, DebugCategories.Response, className + methodName + debugInfo);

				// The branch is chosen by the typed class that answerCommand picked from the
				// command letter.
				if (communication is PowerStateCommand)
				{
					base.PowerState = ((PowerStateCommand)communication).State;
				}
				else if (communication is ModulationStateCommand)
				{
					if (modulationState != ((ModulationStateCommand)communication).State)
					{
						modulationState = ((ModulationStateCommand)communication).State;
						OnPropertyChanged("ModulationState");
					}
					// Any processed modulation response sets StartupComplete, whether or not the
					// state changed; power responses never set it.
					StartupComplete = true;
				}
				else
				{
					// Temperature responses and answers to unknown letters end up here and are
					// only logged as warnings.
					debugInfo = ": Unknown response - " + communication.Response.Message;
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, DebugCategories.Warning, className + methodName + debugInfo);
				}
			}
			catch (Exception exception)
			{
				string messageInfo = ": Exception caught - " + exception.ToString();
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, DebugCategories.Error, className + methodName + messageInfo);
			}
		}
		
		/// <summary>
		/// Only traces entry, so timer ticks trigger no status polling and the base handler is not
		/// called.
		/// </summary>
		protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
		{
			string methodName = "::HandleStatusTimerElapsed";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
		}

		protected override void ParseXml(XmlReader reader)
		{
			string methodName = "::ParseXml";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			string debugInfo = string.Empty;
			switch (reader.Name)
			{
				case XML_PowerOffOnClose:
				{
					string value = GetXmlText(reader);
					// Boolean.Parse accepts "True" or "false" in any case and throws
					// FormatException for any other text; this method does not catch it.
					PowerOffOnClose = Boolean.Parse(value);
					debugInfo = methodName + ": " + reader.Name + ": " + value;
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, DebugCategories.Enter, className + debugInfo);
					break;
				}
				default:
				{
					base.ParseXml(reader);
					break;
				}
			}
		}
		
		protected override void ToHashtable(Hashtable hashtable)
		{
			string methodName = "::ToHashtable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			base.ToHashtable(hashtable);
			// Hashtable.Add throws ArgumentException if the key is already present.
			hashtable.Add(XML_PowerOffOnClose, PowerOffOnClose);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			string key = (string)entry.Key;
			switch (key)
			{
				case XML_PowerOffOnClose:
				{
					// The value must be a boxed bool; any other type throws InvalidCastException
					// here.
					PowerOffOnClose = (bool)entry.Value;
					break;
				}
				default:
				{
					base.FromHashtable(entry);
					break;
				}
			}
		}
		#endregion

		#region Commanding

		/// <summary>
		/// Answers a command of the device as the laser does: "L 1\r" (power), "M 0\r" (modulation)
		/// or "T  25\r" (temperature); a set command takes the new state first, an unknown command
		/// gets "Err\r". Returns the command typed by its letter, with the answer as its response.
		/// </summary>
		private PriletraSystemsCommand answerCommand(PriletraSystemsCommand command)
		{
			string methodName = "::answerCommand";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			PriletraSystemsCommand typedCommand = command;
			string answer = "Err\r";
			// A message shorter than 4 bytes, or one with the Query value at index 3, is a query
			// answered from the current state. Otherwise Data[3] is the requested state, and only
			// the On value makes newState true.
			bool query = (command.DataLength < 4) || (command.Data[3] == (byte)PriletraSystemsStateType.Query);
			bool newState = (command.DataLength >= 4) && (command.Data[3] == (byte)PriletraSystemsStateType.On);
			// Dispatches on the letter at index 1. Any other letter leaves typedCommand as the
			// received command with the answer "Err\r".
			switch ((char)command.Data[1])
			{
				case 'L':
					typedCommand = new PowerStateCommand(query ? PriletraSystemsStateType.Query : (PriletraSystemsStateType)command.Data[3]);
					// A power set with On at index 3 yields PowerStateCommand(On) and answers "L
					// 1\r". A power query while PowerState is false answers "L 0\r". A set answer
					// echoes the requested state, not the stored one.
					answer = "L " + ((query ? PowerState : newState) ? "1" : "0") + "\r";
					break;
				case 'M':
					typedCommand = new ModulationStateCommand(query ? PriletraSystemsStateType.Query : (PriletraSystemsStateType)command.Data[3]);
					answer = "M " + ((query ? modulationState : newState) ? "1" : "0") + "\r";
					break;
				case 'T':
					typedCommand = new TemperatureCommand();
					// Temperature is formatted with ToString, so a value of -5 answers "T  -5\r".
					answer = "T  " + Temperature.ToString() + "\r";
					break;
			}
			// The same answer bytes become the typed command's response, which
			// ProcessReceivedMessage reads, and are also queued for transmit.
			DeviceCommand answerMessage = new DeviceCommand(answer, false);
			typedCommand.CreateResponse(answerMessage.Data, 0, answerMessage.DataLength);
			AddCommandToTransmitQueue(answerMessage);
			return typedCommand;
		}

		private void powerOff()
		{
			string methodName = "::powerOff";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			PowerStateCommand command = new PowerStateCommand(PriletraSystemsStateType.Off);
			AddCommandToTransmitQueue(command);
		}

		private void powerOn()
		{
			string methodName = "::powerOn";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			PowerStateCommand command = new PowerStateCommand(PriletraSystemsStateType.On);
			AddCommandToTransmitQueue(command);
		}

		private void setModulationState(bool value)
		{
			string methodName = "::setModulationState";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			// The field is updated before the command is queued, so a later query handled by
			// answerCommand already reports the new value.
			this.modulationState = value;
			if (modulationState)
			{
				ModulationStateCommand command = new ModulationStateCommand(PriletraSystemsStateType.On);
				AddCommandToTransmitQueue(command);
			}
			else
			{
				ModulationStateCommand command = new ModulationStateCommand(PriletraSystemsStateType.Off);
				AddCommandToTransmitQueue(command);
			}
		}

		private void setPowerState(bool value)
		{
			string methodName = "::setPowerState";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			// Powering off queues only the off command. Powering on queues the on command followed
			// by a modulation query, in that order.
			if (value == false)
			{
				powerOff();
			}
			else
			{
				powerOn();
				queryModulationState();
			}
		}

		private void queryPowerState()
		{
			string methodName = "::queryPowerState";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			PowerStateCommand command = new PowerStateCommand(PriletraSystemsStateType.Query);
			AddCommandToTransmitQueue(command);
		}
		
		private void queryModulationState()
		{
			string methodName = "::queryModulationState";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, DebugCategories.Enter, className + methodName);
			ModulationStateCommand command = new ModulationStateCommand(PriletraSystemsStateType.Query);
			AddCommandToTransmitQueue(command);
		}
		#endregion
	}
	
}
