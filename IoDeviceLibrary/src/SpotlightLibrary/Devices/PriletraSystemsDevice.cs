/*
 * Drives a laser controller by queuing protocol commands through the base ControlInterfaceDevice
 * and folding the device's replies back into power, modulation and temperature properties. Setting
 * PowerState or ModulationState does not store the new value; it queues an On or Off command, and
 * the cached value changes only when a reply is parsed by ProcessReceivedMessage or
 * ProcessUnsolicitedResponse, which both dispatch on the second byte of the message ('L', 'M' or
 * 'T'). StartupQuery and every status timer tick call QueryStatus, which queues power, modulation
 * and temperature queries in that order. StartupComplete is set when ProcessReceivedMessage
 * handles a modulation reply. PowerOffOnClose is saved and restored alongside the base settings
 * through XML and hashtables, and when it is true CloseConnection queues an Off command before the
 * base closes the connection.
 */
namespace SpotlightLibrary.Devices
{

#region Using Directives

using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Timers;
using System.Collections;

using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Devices;

using SpotlightLibrary.Protocol.PriletraSystems;
using DataManager = SpotlightLibrary.DataManager;

#endregion

    //=================================================================

	[XmlRoot("PriletraSystemsDevice")]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class PriletraSystemsDevice : CommonLibrary.Devices.ControlInterfaceDevice, SpotlightLibrary.Devices.ILaserDevice
	{
		private const string className = "PriletraSystemsDevice";			// for use in tracing and debug

        //-------------------------------------------------------------

        public const string DEFAULT_DEVICE_DESCRIPTION = "Priletra-Systems Laser";
        public const bool DEFAULT_POWER_OFF_ON_CLOSE = true;
        private const string XML_PowerOffOnClose = "PowerOffOnClose";

        //-------------------------------------------------------------

        // Data Members

        private int temperature = 0;

        /// <summary>
        /// Last modulation state reported by the device. It is changed by setModulationStateValue
        /// when a reply is parsed, and reset to false without notification by InitializeProperties
        /// and StartupQuery.
        /// </summary>
        private bool modulationState = false;
        /// <summary>
        /// InitializeProperties sets this to true. LoadOptionSettings, ParseXml and FromHashtable
        /// can overwrite it afterwards.
        /// </summary>
        private bool powerOffOnClose = false;

        //-------------------------------------------------------------

        #region Public Properties

        //-------------------------------------------------------------

		[XmlIgnore]
		public override bool PowerState
		{
			get
			{
                return base.PowerState;
			}

			set
			{
				// The setter never assigns the value. It only queues a command, so the property
				// keeps reporting the old state until a power reply is parsed. Setting the same
				// new value again before that reply arrives queues another command.
				if (base.PowerState != value)
				{
                    setPowerState(value);
				}
			}
		}

        //-------------------------------------------------------------

		[XmlIgnore]
		public bool ModulationState
		{
			get
			{
                return this.modulationState;
			}

			set
			{
				// As with PowerState, only a command is queued here. modulationState is updated by
				// setModulationStateValue when the device answers.
				if (this.modulationState != value)
				{
                    setModulationState(value);
				}
			}
		}

        //-------------------------------------------------------------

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

                    // The notification uses the XML element name, which is spelled the same as
                    // this property. It is raised only when the value actually changes.
                    OnPropertyChanged(XML_PowerOffOnClose);
                }
            }
        }

		//-------------------------------------------------------------

		[XmlIgnore]
		public int Temperature
		{
			get
			{
				return temperature;
			}
            // Written only from parsed temperature replies, in both the solicited and the
            // unsolicited message paths.
            protected set
            {
                if (temperature != value)
                {
                    temperature = value;

                    OnPropertyChanged("Temperature");
                }
            }
		}

        //-------------------------------------------------------------

        #endregion Public Properties

        //-------------------------------------------------------------

        #region Construction

        //-------------------------------------------------------------

		public PriletraSystemsDevice() : base()
		{
			string tMessage = "::PriletraSystemsDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

		} // PriletraSystemsDevice

        //-------------------------------------------------------------

        #endregion Construction

        //-------------------------------------------------------------

        #region Commands

        //-------------------------------------------------------------

        public override bool SendCustomCommand(string text)
        {
            string tMessage = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            bool response;
            try
            {
                // Wraps the raw text as a command. The second argument flags it so that
                // ProcessReceivedMessage can recognise its reply as a custom command response.
                PriletraSystemsCommand command = new PriletraSystemsCommand(text, true);        // userCommand = true;
                AddCommandToTransmitQueue(command);
                // The result is the command's waiting flag read right after queuing. It is not the
                // device's answer, which arrives later through ProcessReceivedMessage.
                response = command.WaitingForResponse;
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, 
                    className + tMessage + ": " + exception.Message);
                // Any failure while building or queuing the command is traced and reported to the
                // caller as false.
                response = false;
            }

            return response;
        }

        //-------------------------------------------------------------

        #endregion Commands

        //-------------------------------------------------------------

        #region Option Settings

        //-------------------------------------------------------------

        public override void LoadOptionSettings()
        {
            string tMessage = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8,
                className + tMessage);

            try
            {
                // The base settings load first, so the empty and default checks below see the
                // values it has restored.
                base.LoadOptionSettings();

                if (String.IsNullOrEmpty(DeviceName))
                {
                    // The application default name is used only when no name was loaded.
                    DeviceName = DataManager.Instance.SettingDefaultLaserDeviceName;
                }

                // A description is replaced when it is empty or still equals the built-in default
                // that InitializeProperties assigns. A description the user entered is kept.
                if (String.IsNullOrEmpty(DeviceDescription) || DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultLaserDeviceDescription;
                }

                // The timing, retry and power-off values are assigned unconditionally, so the
                // application defaults replace whatever the base load set for them.
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultLaserResponseTimeout;

                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultLaserRetryAttempts;

                StatusTimerInterval = DataManager.Instance.SettingDefaultLaserStatusTimerInterval;

                PowerOffOnClose = DataManager.Instance.SettingDefaultLaserPowerOffOnClose;
            }
            catch (Exception exception)
            {
                // The exception is traced and swallowed. Any settings assigned before the failing
                // line keep their new values.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EXCEPTIONS,
                    className + tMessage + ": Error loading option settings: " + exception.ToString());
            }
        }

        //-------------------------------------------------------------

        public override string ToString()
        {
            string tMessage = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            return base.ToString();
        }

        //-------------------------------------------------------------

        #endregion Option Settings

        //-------------------------------------------------------------

		#region Device Property Settings

        //-------------------------------------------------------------

		// override the IXmlSerilizable interface
        public override void WriteXml(XmlWriter writer)
        {
			string tMessage = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            // Base elements are written first, then PowerOffOnClose as "True" or "False".
            // Boolean.Parse in ParseXml reads that form back.
            base.WriteXml(writer);

            WriteString(writer, XML_PowerOffOnClose, PowerOffOnClose.ToString());
        }

        //-------------------------------------------------------------

		protected override void InitializeProperties()
		{
			string tMessage = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Assigned before the base initialisation runs, so any interval the base sets itself
			// takes precedence.
			this.StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            // The device type is stored as the enum member's name.
            InterfaceDeviceType = SpotlightDeviceTypes.Priletra_Systems_Laser.ToString();

            // A description that is already set is kept; only an empty one gets the default.
            if (String.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // Writes the base value directly, which bypasses this class's PowerState setter, so no
            // Off command is queued during initialisation.
            base.PowerState = false;
            this.modulationState = false;

            // Assigned through the property, so a change from the field's initial false raises
            // PropertyChanged.
            this.PowerOffOnClose = true;
		}

		//-------------------------------------------------------------

		#endregion Device Property Settings

        //-------------------------------------------------------------

        #region Open/Close

        //-------------------------------------------------------------

        protected override void CloseConnection(string reason)
        {
            string tMessage = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            // The Off command is queued only when the port is connected and startup has completed,
            // meaning a modulation reply has been processed. Otherwise the laser is left as it is.
            if (PowerOffOnClose && InterfacePortConnected && StartupComplete)
            {
                // The command is queued before base.CloseConnection runs, so it is already in the
                // transmit queue when the connection starts closing.
                PowerStateCommand command = new PowerStateCommand(PriletraSystemsStateType.Off);
                AddCommandToTransmitQueue(command);

                // The cached state is cleared directly, without waiting for the device's reply and
                // without raising PropertyChanged.
                base.PowerState = false;
            }

            base.CloseConnection(reason);
        }

        //-------------------------------------------------------------

        protected override void StartupQuery()
        {
            string tMessage = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            base.StartupQuery();

            // powerState is the inherited backing field. The cached states are reset quietly so
            // that the replies to QueryStatus decide what is reported. A reply of true raises
            // PropertyChanged, while a reply of false matches the reset value and raises nothing.
            this.powerState = false;
            this.modulationState = false;

            QueryStatus();
        }

		//-------------------------------------------------------------

		protected void QueryStatus()
		{
			string tMessage = "::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            // All three queries are queued in this fixed order. Only the handling of the
            // modulation reply marks startup as complete.
            queryPowerState();
            queryModulationState();
            queryTemperature();
		}

        //-------------------------------------------------------------

        #endregion Open/Close

        //-------------------------------------------------------------

		#region Message Processing

		//-------------------------------------------------------------

        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string tMessage = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            try
            {
                // The cast yields null for any command that is not a PriletraSystemsCommand.
                PriletraSystemsCommand priletraSystemsCommand = command as PriletraSystemsCommand;

                // Listeners are notified before the reply is examined, including for replies that
                // later fail to parse.
                OnDeviceMessageReceived(priletraSystemsCommand);

                if (command.IsUserCommand)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + tMessage + ": custom command response received.");
                }

                String t = ": Received - " + priletraSystemsCommand.Response.Message;
                Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + tMessage + t);

                if (priletraSystemsCommand != null)
                {
                    // The second byte selects the parser: 'L' for power, 'M' for modulation, 'T'
                    // for temperature. Any other letter is ignored without a trace.
                    switch ((Char)priletraSystemsCommand.Data[1])
                    {
                        case 'L':
                            {
                                this.parsePowerState(priletraSystemsCommand);
                                break;
                            }

                        case 'M':
                            {
                                this.parseModulationState(priletraSystemsCommand);
                                // A parsed modulation reply is what marks startup as complete. If
                                // getState throws first, the flag is not set.
                                this.StartupComplete = true;
                                break;
                            }

                        case 'T':
                            {
                                this.parseTemperature(priletraSystemsCommand);
                                break;
                            }
                    }
                }
                else
                {
                    t = ": Unknown response - " + priletraSystemsCommand.Response.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + tMessage + t);
                }
            }
            catch (ArgumentException exception)
            {
                // ArgumentException from parsing is traced at information level only. Every other
                // exception, including the InvalidOperationException from getState, is traced as
                // an error. In both cases the cached state stays as it was.
                String t = ": Exception caught - " + exception.Message;
                Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + tMessage + t);
            }
            catch (Exception exception)
            {
                String t = ": Exception caught - " + exception.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EXCEPTIONS, className + tMessage + t);
            }
        } // ProcessReceivedMessage

		//-------------------------------------------------------------

		protected override int ProcessUnsolicitedResponse(Byte[] dataBuffer, int startIndex, int stopIndex)
		{
			string tMessage = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            // The return value is the number of bytes the caller should treat as consumed. It
            // stays 0 when the built response holds no data.
            int numBytes = 0;

            try
            {
                // Builds a readable copy of the bytes for version detection. Carriage return and
                // line feed become the two-character escapes \r and \n, other bytes below 0x20
                // become two hex digits, and printable bytes are kept as characters. For example,
                // bytes U C 1 space V 2 0x0D become "UC1 V2\r".
                string buffer = String.Empty;
                for (int i = startIndex; i < stopIndex; i++)
                {
                    if (dataBuffer[i] < 0x20)
                    {
                        switch (dataBuffer[i])
                        {
                            case 0x0D:
                                buffer += @"\r";
                                break;

                            case 0x0A:
                                buffer += @"\n";
                                break;

                            default:
                                buffer += dataBuffer[i].ToString("X02");
                                break;
                        }
                    }
                    else
                    {
                        buffer += ((Char)dataBuffer[i]).ToString();
                    }
                }

                if (!String.IsNullOrEmpty(buffer))
                {
                    if (buffer.StartsWith("UC1 V") ||
                        buffer.StartsWith("UC5 V"))
                    {
                        // Keeps the text after the five-character prefix and drops the final
                        // character. A buffer of exactly "UC1 V" gives a length of -1, which
                        // throws ArgumentOutOfRangeException; the ArgumentException handler then
                        // traces it and consumes the whole range.
                        DeviceVersion = buffer.Substring(5, buffer.Length - 6);
                    }
                }

                // The raw bytes, not the escaped text, are parsed into the response. This happens
                // whether or not a version string was found.
                DeviceMessage deviceMessage = new DeviceMessage(dataBuffer, startIndex, stopIndex - startIndex);
                PriletraSystemsResponse response = new PriletraSystemsResponse(deviceMessage);

                if (response != null && response.DataLength > 0)
                {
                    OnDeviceMessageReceived(response);

                    string t = ": Received - " + response.Message;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + tMessage + t);

                    // Only the response's own data length is consumed, which may be less than the
                    // range given. The remaining bytes are left for the caller.
                    numBytes = response.DataLength;

                    // This dispatches on the second byte like ProcessReceivedMessage, but it reads
                    // the typed responses directly. The invalid-command handling in getState does
                    // not apply here, and StartupComplete is not set.
                    switch ((Char)response.Data[1])
                    {
                        case 'L':
                            {
                                PowerStateResponse powerStateResponse = new PowerStateResponse(deviceMessage);
                                this.setPowerStateValue(powerStateResponse.State);

                                break;
                            }

                        case 'M':
                            {
                                ModulationStateResponse modulationStateResponse = new ModulationStateResponse(deviceMessage);
                                this.setModulationStateValue(modulationStateResponse.State);

                                break;
                            }

                        case 'T':
                            {
                                TemperatureResponse temperatureResponse = new TemperatureResponse(deviceMessage);
                                this.Temperature = temperatureResponse.Temperature;

                                break;
                            }

                        default:
                            {
                                t = ": Unknown response - " + response.Message;
                                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + tMessage + t);
                                
                                // An unrecognised response consumes the whole range rather than
                                // only its data length.
                                numBytes = stopIndex - startIndex;

                                break;
                            }
                    }
                }
            }
            catch (ArgumentException exception)
            {
                String t = ": Exception caught - " + exception.Message;
                Debugging.TRACE_EVENT(TraceEventType.Information, 4, className + tMessage + t);

                // Parse failures also report the whole range as consumed.
                numBytes = stopIndex - startIndex;
            }
            catch (Exception exception)
            {
                String t = ": Exception caught - " + exception.Message;
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EXCEPTIONS, className + tMessage + t);

                numBytes = stopIndex - startIndex;
            }

            return numBytes;
        } // ProcessUnsolicitedResponse

		//-------------------------------------------------------------

		#endregion Message Processing

        //-------------------------------------------------------------

        #region Timers

        //-------------------------------------------------------------

		protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
		{
			string tMessage = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Each tick queues the same three queries as startup, so the properties are refreshed
			// at StatusTimerInterval.
			QueryStatus();
		}

		//-------------------------------------------------------------

		#endregion Timers

        //-------------------------------------------------------------

		#region XML Interface

		//-------------------------------------------------------------

        protected override void ParseXml(XmlReader reader)
        {
            string tMessage = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            String value = String.Empty;

            switch (reader.Name)
            {
                case XML_PowerOffOnClose:
                    {
                        value = GetXmlText(reader);

                        // Boolean.Parse accepts only "True" or "False" (case-insensitive) and
                        // throws FormatException otherwise. That exception is not caught here.
                        this.PowerOffOnClose = Boolean.Parse(value);

                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_FUNCTION_ENTRY,
                            className + tMessage + ": " + reader.Name + ": " + value);

                        break;
                    }

                default:
                    {
                        // Any other element name is passed to the base parser.
                        base.ParseXml(reader);
                        break;
                    }
            }
        }

		//-------------------------------------------------------------

		protected override void ToHashtable(Hashtable hashtable)
		{
			string tMessage = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			base.ToHashtable(hashtable);

			// Hashtable.Add throws ArgumentException if the base has already added the same key.
			hashtable.Add(XML_PowerOffOnClose, PowerOffOnClose);
		}

        //-------------------------------------------------------------

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string tMessage = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            String key = (String)entry.Key;
            switch (key)
            {
                case XML_PowerOffOnClose:
                    {
                        // The value must be a boxed bool; any other type throws
                        // InvalidCastException.
                        PowerOffOnClose = (Boolean)entry.Value;

                        break;
                    }

                default:
                    {
                        // Any other key is passed to the base class.
                        base.FromHashtable(entry);
                        break;
                    }
            }
        }

		//-------------------------------------------------------------

		#endregion XML Interface


		//---------------------------------------------------------------

		#region Private operations

		//---------------------------------------------------------------

		private void powerOff()
		{
			string tMessage = "::powerOff";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			PowerStateCommand command = new PowerStateCommand(PriletraSystemsStateType.Off);
			AddCommandToTransmitQueue(command);
		}

		//---------------------------------------------------------------

		private void powerOn()
		{
			string tMessage = "::powerOn";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			PowerStateCommand command = new PowerStateCommand(PriletraSystemsStateType.On);
			AddCommandToTransmitQueue(command);
		}

		//---------------------------------------------------------------

        private void setModulationState(bool value)
        {
            string tMessage = "::setModulationState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            // Only the command is queued. modulationState changes when the device's reply is
            // parsed.
            if (value)
            {
                // Turn modulation state on
                ModulationStateCommand command = new ModulationStateCommand(PriletraSystemsStateType.On);
                AddCommandToTransmitQueue(command);
            }
            else
            {
                // Turn modulation state off
                ModulationStateCommand command = new ModulationStateCommand(PriletraSystemsStateType.Off);
                AddCommandToTransmitQueue(command);
            }
        }

        //-------------------------------------------------------------

		private void setPowerState(bool value)
        {
			string tMessage = "::setPowerState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			if (value == false)
			{
				// Turn power state off
				this.powerOff();
			}
			else
			{
				// Turn power state on
				this.powerOn();

                // After power-on is requested, the modulation state is queried again so that
                // ModulationState reflects the device once it answers.
                this.queryModulationState();
			}
		}

        //-------------------------------------------------------------

		private void queryPowerState()
        {
			string tMessage = "::queryPowerState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Query power state
			PowerStateCommand command = new PowerStateCommand(PriletraSystemsStateType.Query);
			AddCommandToTransmitQueue(command);
		}

		//---------------------------------------------------------------

		private void queryModulationState()
        {
			string tMessage = "::queryModulationState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Query modulation state
			ModulationStateCommand command = new ModulationStateCommand(PriletraSystemsStateType.Query);
			AddCommandToTransmitQueue(command);
		}

        //-------------------------------------------------------------

		private void queryTemperature()
        {
			string tMessage = "::queryTemperature";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Query temperature
			TemperatureCommand command = new TemperatureCommand();
			AddCommandToTransmitQueue(command);
		}

        //-------------------------------------------------------------

		private void setPowerStateValue(bool value)
		{
			string tMessage = "::setPowerStateValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Set the power state value silently
			if (base.PowerState != value)
			{
				// Assigns the base value directly, so no command is sent back to the device.
				// PropertyChanged is raised only when the value differs from the cached one.
				base.PowerState = value;

                OnPropertyChanged("PowerState");
			}
		}

        //-------------------------------------------------------------

		private bool getState(PriletraSystemsCommand priletraSystemsCommand)
        {
			string tMessage = "::getState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Reinterprets the received command as a state command so that its reply can be read
			// as a state response.
			StateCommand command = new StateCommand(priletraSystemsCommand);

			StateResponse response = null;
			// A reply already parsed as a StateResponse is reused; otherwise the generic response
			// is wrapped in one.
			if (command.Response is StateResponse)
			{
				response = command.Response as StateResponse;
			}
			else
			{
				response = new StateResponse(command.Response);
			}

			bool state = response.State;
			// When the device flags the command as invalid, the fourth data byte decides what
			// happens. If it is '?', the command was a query and no state can be trusted, so an
			// exception is thrown and ProcessReceivedMessage traces it as an error. For any other
			// byte, the returned state is the opposite of response.State.
			if (response.CommandWasInvalid)
			{
				if (command.Data[3] == (Byte)'?')
				{
					throw new InvalidOperationException();
				}
				else
				{
					state = ! state;
				}
			}

			return state;
		}

		//-------------------------------------------------------------

        private void parsePowerState(PriletraSystemsCommand priletraSystemsCommand)
        {
			string tMessage = "::parsePowerState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// getState may throw, in which case the power state is left unchanged.
			bool state = getState(priletraSystemsCommand);

            this.setPowerStateValue(state);
        }

        //-------------------------------------------------------------

		private void setModulationStateValue(bool value)
		{
			string tMessage = "::setModulationStateValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

            // Set the modulation state value silently
			if (this.modulationState != value)
			{
				// Stored without sending any command. setModulationState is the method that talks
				// to the device.
				this.modulationState = value;

                OnPropertyChanged("ModulationState");
			}
		}
        
        //-------------------------------------------------------------

        private void parseModulationState(PriletraSystemsCommand priletraSystemsCommand)
        {
			string tMessage = "::parseModulationState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// A query reply flagged invalid throws inside getState, which leaves ModulationState
			// unchanged and also skips setting StartupComplete in the caller.
			bool state = getState(priletraSystemsCommand);

            this.setModulationStateValue(state);
        }
        
        //-------------------------------------------------------------

        private void parseTemperature(PriletraSystemsCommand priletraSystemsCommand)
        {
			string tMessage = "::parseTemperature";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_FUNCTION_ENTRY, className + tMessage);

			// Reinterprets the received command as a temperature command so that its reply can be
			// read as a temperature response.
			TemperatureCommand command = new TemperatureCommand(priletraSystemsCommand);

			TemperatureResponse response = null;
			// A reply already parsed as a TemperatureResponse is reused; otherwise the generic
			// response is wrapped.
			if (command.Response is TemperatureResponse)
			{
				response = command.Response as TemperatureResponse;
			}
			else
			{
				response = new TemperatureResponse(command.Response);
			}

			// Going through the protected setter raises PropertyChanged only when the reading
			// changes.
			this.Temperature = response.Temperature;
        }

		//---------------------------------------------------------------

		#endregion Private operations
        //=================================================================
    }

}
