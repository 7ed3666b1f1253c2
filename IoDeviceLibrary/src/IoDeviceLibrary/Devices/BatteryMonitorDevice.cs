using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Bogart;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    [ComVisible(false)]
	[XmlRoot("BatteryMonitorDevice")]
	public abstract class BatteryMonitorDevice : ControlInterfaceDevice, IBatteryMonitorDevice
	{
		private const String className = "BatteryMonitorDevice";
		public const String DEFAULT_DEVICE_DESCRIPTION = "Battery Monitor";

		#region Bogart Protocol Public Members

		#region Bogart Units

		public const String Bogart_Voltage = "V";
		public const String Bogart_FilteredVoltage = "FV";
		public const String Bogart_Current = "A";
		public const String Bogart_FilteredCurrent = "FA";
		public const String Bogart_AmpHoursFromFullBattery = "AH";
		public const String Bogart_Power = "W";
		public const String Bogart_DaysSinceBatteryWasFullyCharged = "DSC";
		public const String Bogart_DaysSinceBatteryWasEqualized = "DSE";
		public const String Bogart_BatteryPercentFull = "%";
		private const String Bogart_T_BatteryPercentFull = "T%";
		public const String Bogart_PW = "PW";
		public const String Bogart_V2 = "V2";
		public const String Bogart_X = "X";
		private const String Bogart_r_Percent = "r%";
		private const String Bogart_pD = "pD";

		#region Units Properties

		/// <summary>
		/// Gets the instantaneous battery voltage in Volts.
		/// </summary>
		public double Voltage
		{
			get { return voltage; }
			private set
			{
				if (voltage != value)
				{
					voltage = value;
					OnPropertyChanged("Voltage");
				}
			}
		}

		/// <summary>
		/// Gets the digitally filtered battery voltage in Volts. 
		/// This is generally more accurate than the instantaneous voltage.
		/// </summary>
		public double FilteredVoltage
		{
			get { return filteredVoltage; }
			private set
			{
				if (filteredVoltage != value)
				{
					filteredVoltage = value;
					OnPropertyChanged("FilteredVoltage");
				}
			}
		}

		/// <summary>
		/// Gets battery pack voltage in Volts
		/// </summary>
		public double V2
		{
			get { return v2; }
			private set
			{
				if (v2 != value)
				{
					v2 = value;
					OnPropertyChanged(Bogart_V2);
				}
			}
		}

		/// <summary>
		/// Gets the instantaneous battery pack current. 
		/// Current is positive when charging, negative when discharging.
		/// </summary>
		public double Current
		{
			get { return current; }
			private set
			{
				if (current != value)
				{
					current = value;
					OnPropertyChanged("Current");
				}
			}
		}

		/// <summary>
		/// Gets the digitally filtered battery pack current. 
		/// Current is positive when charging, negative when discharging. 
		/// Filtered current is generally more accurate than instantaneous current.
		/// </summary>
		public double FilteredCurrent
		{
			get { return filteredCurrent; }
			private set
			{
				if (filteredCurrent != value)
				{
					filteredCurrent = value;
					OnPropertyChanged("FilteredCurrent");
				}
			}
		}

		/// <summary>
		/// Gets the instantaneous power.
		/// </summary>
		public double PW
		{
			get { return pW; }
			private set
			{
				if (pW != value)
				{
					pW = value;
					OnPropertyChanged(Bogart_PW);
				}
			}
		}
		
		/// <summary>
		/// Gets the amp-hours required to refill battery. 
		/// This value is a measure of the number of amp-hours removed from the battery since the BMM detected a full charge.
		/// </summary>
		public double AmpHoursFromFullBattery
		{
			get { return ampHoursFromFullBattery; }
			private set
			{
				if (ampHoursFromFullBattery != value)
				{
					ampHoursFromFullBattery = value;
					OnPropertyChanged("AmpHoursFromFullBattery");
				}
			}
		}

		/// <summary>
		/// Gets the percentage of full charge remaining in battery pack. 
		/// This is the value returned by the default Deep Cycle algorithm.
		/// </summary>
		public uint PercentFull
		{
			get { return percentFull; }
			private set
			{
				if (percentFull != value)
				{
					percentFull = value;
					OnPropertyChanged("PercentFull");
				}
			}
		}

		/// <summary>
		/// Gets the instantaneous power.
		/// </summary>
		public double Power
		{
			get { return power; }
			private set
			{
				if (power != value)
				{
					power = value;
					OnPropertyChanged("Power");
				}
			}
		}

		/// <summary>
		/// Gets the number of days since battery was fully charged. 
		/// When this value exceeds the factory setting or user value recharge time, the BMM state machine will go to State 3, 
		/// which forces the battery to be fully charged.
		/// </summary>
		public double DaysSinceBatteryWasFullyCharged
		{
			get { return daysSinceBatteryWasFullyCharged; }
			private set
			{
				if (daysSinceBatteryWasFullyCharged != value)
				{
					daysSinceBatteryWasFullyCharged = value;
					OnPropertyChanged("DaysSinceBatteryWasFullyCharged");
				}
			}
		}

		/// <summary>
		/// Gets the number of days since battery was equalized. 
		/// When this value exceeds the factory setting, the BMM state machine will request equalization. 
		/// If enabled, the equalization will be scheduled in the time window specified. 
		/// Repeated failure to equalize will cause the Equalization number of days to beincreased to the next value specified in the factory setting.
		/// </summary>
		public double DaysSinceBatteryWasEqualized
		{
			get { return daysSinceBatteryWasEqualized; }
			private set
			{
				if (daysSinceBatteryWasEqualized != value)
				{
					daysSinceBatteryWasEqualized = value;
					OnPropertyChanged("DaysSinceBatteryWasEqualized");
				}
			}
		}

		public string X
		{
			get { return x; }
			private set
			{
				if (x != value)
				{
					x = value;
					OnPropertyChanged("X");
				}
			}
		}

		public uint R
		{
			get { return r; }
			private set
			{
				if (r != value)
				{
					r = value;
					OnPropertyChanged("R");
				}
			}
		}

		public double PD
		{
			get { return pD; }
			private set
			{
				if (pD != value)
				{
					pD = value;
					OnPropertyChanged("PD");
				}
			}
		}

		#region Current Member Declarations

		private int ffCountMax;
		private int ffCount;
		private BatteryMonitorStateType state;
		private int responseTimeoutCount;
		private double voltage;
		private double filteredVoltage;
		private double v2;
		private double current;
		private double filteredCurrent;
		private double pW;
		private double ampHoursFromFullBattery;
		private uint percentFull;
		private double power;
		private double daysSinceBatteryWasFullyCharged;
		private double daysSinceBatteryWasEqualized;
		private string x;
		private uint r;
		private double pD;
		private string unsolicitedResponseBuffer;

		#endregion

		#endregion

		#endregion

		public BatteryMonitorStateType State
		{
			get { return state; }
			private set
			{
				if (state != value)
				{
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_EVENT_INFORMATION, "BatteryMonitorDevice::State.set: " + value.ToString());
					state = value;
					OnPropertyChanged("State");
				}
			}
		}

		// Force ControlInterfaceDevice to update the BatteryMonitorState.com_fault when entering/exiting com_fault.
		[XmlIgnore]
		public override ConnectionStateType ConnectionState
		{
			get { return base.ConnectionState; }
			// The base value is set first so the State change follows the new connection state;
			// leaving Cannot_Connect for another state other than Connected keeps com_fault.
			protected set
			{
				base.ConnectionState = value;
				if (base.ConnectionState == ConnectionStateType.Cannot_Connect)
				{
					State = BatteryMonitorStateType.com_fault;
				}
				else if (base.ConnectionState == ConnectionStateType.Connected
						 && State == BatteryMonitorStateType.com_fault)
				{
					State = BatteryMonitorStateType.none;
				}
			}
		}

		public bool IsFaulted
		{
			get { return (State == BatteryMonitorStateType.com_fault || State == BatteryMonitorStateType.device_fault); }
		}

		#endregion Bogart Protocol Public Members

		#region Constructors

		public BatteryMonitorDevice() : base()
		{
			String RoutineName = "::BatteryMonitorDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);
		}

        #endregion

        #region Methods

        public override void LoadOptionSettings()
		{
			String RoutineName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_INFORMATION, className + RoutineName);

			try
			{
				base.LoadOptionSettings();

				if (String.IsNullOrEmpty(DeviceName))
				{
					DeviceName = DataManager.Instance.SettingDefaultBatteryMonitorDeviceName;
				}

				if (String.IsNullOrEmpty(DeviceDescription)
					|| DeviceDescription == DEFAULT_DEVICE_DESCRIPTION)
				{
					DeviceDescription = DataManager.Instance.SettingDefaultBatteryMonitorDeviceDescription;
				}
					
				// Zero here leaves timeout handling to the status timer, which is restarted on
				// every received packet.
				ResponseTimeoutTimerInterval = 0;
				ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
				StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
			}
			catch (Exception e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_ERROR, className + RoutineName + ": Error loading option settings: " + e.ToString());
			}
		}

		public override String ToString()
		{
			String RoutineName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);
			return base.ToString();
		}

		protected override void InitializeProperties()
		{
			String RoutineName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

            InterfaceDeviceType = BatteryMonitorTypes.Bogart_Engineering_TRI_METRIC.ToString();
			base.InitializeProperties();

			if (String.IsNullOrEmpty(DeviceDescription))
			{
				DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			}
			// Backing fields are set directly so no change notifications fire during
			// initialisation, apart from FilteredCurrent which goes through its property.
			state = BatteryMonitorStateType.none;
			r = 0;
			pD = 0;

			voltage = 0;
			filteredVoltage = 0;
			v2 = 0;
			current = 0;
			FilteredCurrent = 0;
			pW = 0;
			ampHoursFromFullBattery = 0;
			percentFull = 0;
			power = 0;
			daysSinceBatteryWasFullyCharged = 0;
			daysSinceBatteryWasEqualized = 0;
			x = String.Empty;

			unsolicitedResponseBuffer = String.Empty;
			responseTimeoutCount = 0;
			ffCount = 0;
			ffCountMax = 0;
		}

		protected override void OpenConnection()
		{
			String RoutineName = "::OpenConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			// Counters restart per connection so faults and timeouts from an earlier session do
			// not carry over.
			ffCount = 0;
			ffCountMax = 0;
			responseTimeoutCount = 0;
			
			base.OpenConnection();
		}

		protected override void StartupQuery()
		{
			String RoutineName = "::StartupQuery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			base.StartupQuery();
			Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TRACE_QUEUE_PROCESS, 
				EndpointDescription + ": " + "BatteryMonitorDevice" + RoutineName + ": Waiting for data.");

			// Bogart PDS Rev2) In addition to the normal error code responses, please note that a 
			// null (0x00) reply may happen from a ROC unit under normal conditions.
			// For example, in the rare case where two responses back to back can 
			// 'momentarily' confuse the BMM RS232, resulting in a 0x00 returned. 
			// We have made sure the BMM and BMM2 can properly respond to two 
			// commanded responses back-to-back, but please be aware of this 
			// possibility and include the 0x00 reply in the list of valid responses, 
			// to filter out an occasional null (0x00) returned.
			byte[] data = new byte[1];
			// Sends a single zero byte to prompt the monitor; the hex fallback in
			// receiveBufferToString lets a 0x00 reply be accepted as data.
			DeviceCommand command = new DeviceCommand(data, 0, 1);
			((IControlPort)InterfacePort).AddCommandToTransmitQueue(command);
		}

        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
        {
            String RoutineName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			
			// Each status tick without data counts as one missed response; a received packet
			// resets the count.
			responseTimeoutCount++;
            DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes timeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Unknown;
            // Example: with ResponseTimeoutRetries of 3, the third silent interval closes the
            // connection, raises the timeout and starts reconnecting.
            if (responseTimeoutCount < ResponseTimeoutRetries)
            {
				StatusTimerReset();
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_WARNING, 
					EndpointDescription + ": No data received for " + StatusTimerInterval.ToString() + " msec. Keep waiting.");
            }
            else
            {
                timeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Response_Timeout;
                CloseConnection(className + RoutineName + ": Connection failed: " + timeoutType.ToString());
                // Setting Cannot_Connect also moves State to com_fault through the ConnectionState
                // override.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(timeoutType, this, new System.TimeoutException()));
                ReconnectInBackground();
            }
        }

		protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
		{
			string RoutineName = "::ProcessUnsolicitedResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			responseTimeoutCount = 0;
			StatusTimerReset();

			string response = receiveBufferToString(dataBuffer, startIndex, stopIndex);

			int delta = 0;
			if (!(string.IsNullOrEmpty(response)))
			{
				delta = response.Length;
				StartupComplete = true;

				/* Bogart Protocol
				// DeviceData Format
				//
				// r (20 Hz) packet rate update in ms.
				// pD (0.5 Hz) power difference between PW and W - pD = (PW/W -1)*100
				//
				// X0110,V=44.39,FV=44.43,A=+92.2,FA=+54.8,W=3650,DSC=0.01,DSE=136.22,%=96.0,r=51,pD=0,*4B\r\n
				// lRaw Voltage V = 000.00 to 255.00 volts	lFiltered Voltage FV = 000.00 to 255.00 volts
				// lRaw Current  A = -999.9 to 999.9 amps	lFiltered Current FA = -999.9 to 999.9 amps
				// lCurrent W	= -32767 to 32767 watts
				//		lDeltaWatt PW = 	-32767 to 32767 watts(watts coming from the Checker modules)
				// iDiffWatt	=PW/W-1
				// lDaysSinceBatteryWasFullyCharged DSC = 0.0 to 655.35	lTime between equalizations DSE = 0.0 to 16776.94 days
				// %	= 0.0% to 999.9% of full charge remaining		r% = 0% to 100% reverse battery percentage
				// T BATTERY	= 0 to 100 percentage
				// pD	= 0 to 100 percent difference
				// lAH = negative #present to 6553.5 ampHours minus discharged // lAmpHoursFromFullBattery
				// lV2 = 0 to 255 volts
				// lRev_data	= pointer to last two bytes of response packet, header..checksum = 30, header..lAppShortCount = 28
				// nAppShortCount	= number bytes in response packet
				// nIndex	= which element of both lDay arrays we're dealing with. 2 hours/= 30 elements; 60 days/= 31 elements	
				// lX1	= 0, normal; 1, new battery // lX
				 */

                if (!string.IsNullOrEmpty(response))
                { 
					// Split packed data messages
					unsolicitedResponseBuffer += response;
					// The buffer accumulates across reads, so a field split by a read boundary is
					// rejoined before parsing. Example: "V=44.3" then "9,FV=44.43," gives packets
					// "V=44.39", "FV=44.43", "" and both fields are parsed.
					string[] packets = unsolicitedResponseBuffer.Split(',');
					if (packets != null && packets.Length != 0)
					{
						// The last two pieces are handled below: the final piece is always kept as
						// an unfinished remainder, and the one before it is parsed only when there
						// are at least two pieces.
						for (int i=0; i<packets.Length-2; i++)
						{
							parseData(packets[i]);
						}
						// With a single piece no comma has arrived yet, so nothing is complete and
						// the whole text stays buffered.
						if (packets.Length > 1)
						{
							parseData(packets[packets.Length-2]);
						}
						// A remainder that keeps growing past 500 characters without a comma is
						// reported as one message and dropped so the buffer cannot grow without
						// bound.
						if (unsolicitedResponseBuffer.Length > 500)
						{
							Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_ERROR, className + RoutineName + ": split failed. Probably invalid baud.");
							OnDeviceMessageReceived(new DeviceMessage(unsolicitedResponseBuffer));
							packets[packets.Length-1] = String.Empty;
						}

						// The trailing piece after the last comma carries over to the next read;
						// it is empty when the data ended on a comma.
						unsolicitedResponseBuffer = packets[packets.Length-1];
					}
					else
					{
						Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_ERROR, className + RoutineName + ": split failed. Probably invalid baud.");
						OnDeviceMessageReceived(new DeviceMessage(unsolicitedResponseBuffer));
					}
				}
			}

			// Adds the length of the converted text to whatever the base reports consumed. Note
			// that the length counts escape text such as "\r", not raw bytes.
			return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex) + delta;
		}

		private void parseData(string s)
		{
			String RoutineName = "::parseData";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);
			Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_INFORMATION, className + RoutineName + ": " + s);

			// Only "name=value" fields are handled; a piece with no '=' or with more than one,
			// such as a checksum like "*4B\r\n", is ignored silently with no message raised.
			string[] packetMessage = s.Split('=');
			if (packetMessage != null && packetMessage.Length == 2)
			{
				double o = 0;
				bool parseSuccess = double.TryParse(packetMessage[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out o);
				if (!parseSuccess)
				{ 
					if (packetMessage[1].Length > 0)
					{
						// If last character of data is a unit mode, remove it.
						string mode;
						// Drops one trailing unit character so values such as "12.5V" or "96.0%"
						// still parse as numbers.
						mode = packetMessage[1].Substring(0, packetMessage[1].Length-1);
						//Unit mode signified with channel name and unit mode 
						//characters attached to ASCII format packets:
						//
						//“A: Amperes,”
						//“V: Volts,”
						//“W: Watts,”
						//“AH: Amp-Hours.”
						//
						//Note: 	Battery % uses % as the mode character: “%:
						//Percent of full capacity remaining”
						parseSuccess = double.TryParse(mode, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out o);
					}
					else
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_WARNING, className + RoutineName);
						return;
					}
					// Text that is not numeric even after trimming is either an FF marker or is
					// logged and discarded.
					if (!parseSuccess)
					{
						switch (packetMessage[1])
						{
							case "0FF":
								// 0FF is sent when the Zx software is running.
								ffCount += 1;
								// The first three consecutive FF markers are ignored; only the
								// fourth in a row is treated as a device fault. Any numeric field
								// resets the run.
								if (ffCount >= 4)
								{
									Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_EVENT_INFORMATION, className + RoutineName + ": 0FF Count: " + ffCount.ToString());
									o = 0;
									State = BatteryMonitorStateType.device_fault;
								}
								else
								{ 
									// Filter the first valid float 0FF occurrence of 0.0000000
									// The Zx software is running.
									return;
								}
								return;
							case "2FF":
								ffCount += 1;
								if (ffCount >= 4)
								{ 
									Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_EVENT_INFORMATION, className + RoutineName + ": 2FF Count: " + ffCount.ToString());
									o = 0;
									State = BatteryMonitorStateType.device_fault;
								}
								else
								{ 
									// Filter the first valid float 2FF occurrence of 0.000000
									// The Zx software is running.
									return;
								}
								return;
							default:
								Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_WARNING, className + RoutineName + ": " + s);
								return;
						}
					}
				}
				
				// ffCountMax records the longest run of FF markers since the connection opened,
				// for tracing only.
				if (ffCount > ffCountMax)
				{
					ffCountMax = ffCount;
					Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_EVENT_INFORMATION, className + RoutineName + ": new FF and 2FF max count: " + ffCountMax.ToString());
				}
				// Any successfully parsed value ends an FF run, so the fault threshold needs four
				// markers with no numeric field between them.
				ffCount = 0;

				// The "V", "A" and "W" literals match Bogart_Voltage, Bogart_Current and
				// Bogart_Power.
				switch (packetMessage[0])
				{
					// Raw Voltage V = 000.00 to 255.00 volts
					case "V": 
							Voltage = o; 
							break;

					// Filtered Voltage FV = 000.00 to 255.00 volts
					case Bogart_FilteredVoltage: 
							FilteredVoltage = o; 
							break;
					
					// Raw Current  A = -999.9 to 999.9 amps
					case "A":
							Current = o;
							// Current sets the charging direction; a device fault is not
							// overwritten here and clears only through a W or PW reading.
							if (Current > 0)
							{
								if (State != BatteryMonitorStateType.device_fault)
								{
									State = BatteryMonitorStateType.Battery_Charging;
								}
							}
							else if (Current < 0)
							{
								if (State != BatteryMonitorStateType.device_fault)
								{
									State = BatteryMonitorStateType.Battery_Discharging;
								}
							}
							else
							{
								if (State != BatteryMonitorStateType.device_fault)
								{
									State = BatteryMonitorStateType.none;
								}
							}
							break;

					// Filtered Current FA = -999.9 to 999.9 amps
					case Bogart_FilteredCurrent: 
							FilteredCurrent = o; 
							break;
					
					// Current W	= -32767 to 32767 watts
					case "W": 
							// A power reading shows the device is reporting real data again, so a
							// device fault is cleared back to none.
							Power = o;
							if (State == BatteryMonitorStateType.device_fault)
							{
								State = BatteryMonitorStateType.none;
							}
							break;

					// Delta Watt PW = -32767 to 32767 watts(watts coming from the Checker modules)
					case Bogart_PW:
							PW = o;
							if (State == BatteryMonitorStateType.device_fault)
							{
								State = BatteryMonitorStateType.none;
							}
							break;

					// Time since battery was fully charged DSC = 0.0 to 655.35	days
					case Bogart_DaysSinceBatteryWasFullyCharged: 
							DaysSinceBatteryWasFullyCharged = o; 
							break;
					
					// Time between equalizations DSE = 0.0 to 16776.94 days
					case Bogart_DaysSinceBatteryWasEqualized: 
							DaysSinceBatteryWasEqualized = o; 
							break;

					// ROC reverse battery percentage %	= 0.0% to 999.9% of full charge remaining		r% = 0% to 100% reverse battery percentage
					case Bogart_BatteryPercentFull: 
							// Cast truncates toward zero, e.g. 96.7 gives 96. A negative value
							// cast to uint is not clamped.
							PercentFull = (uint)o;
							break;
					
					// ROC after Zx enabled - battery percentage T BATTERY	= 0 to 100 percentage
					case Bogart_T_BatteryPercentFull: 
							PercentFull = (uint)o;
							break;

					// Filtered percentage value used for setting off a 'Low Battery' Event, if one has been added.
					// R=100 is 100% in overcast conditions.
					case Bogart_r_Percent: 
							R = (uint)o;
							break;
					
					// power difference between PW and W - pD = (PW/W -1)*100
					case Bogart_pD: 
							PD = o; 
							break;

					// Amp Hours AH = 0.0 to 6553.5
					case Bogart_AmpHoursFromFullBattery: 
							AmpHoursFromFullBattery = o; 
							break;

					// V2 = 0 to 255 volts
					case Bogart_V2: 
							V2 = o; 
							break;

					case Bogart_X: 
							// X keeps the raw text rather than the number, since it is a flag
							// field such as "0110".
							X = packetMessage[1]; 
							break;

					default: 
							Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_WARNING, className + RoutineName + ": " + s);
							break;
				}
				// Every recognised or unrecognised name=value field is forwarded as a message,
				// including ones logged as unknown.
				OnDeviceMessageReceived(new DeviceMessage(s)); 
			}
		}

		private string receiveBufferToString(byte[] dataBuffer, int startIndex, int stopIndex)
		{
			String RoutineName = "::receiveBufferToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			string str = String.Empty;

			int index = startIndex;

			// The first byte decides the format for the whole chunk: printable ASCII or 0x03 is
			// decoded as text with control characters escaped; anything else, including the 0x00
			// reply, is rendered as hex pairs, e.g. {0x00} gives "00".
			if (dataBuffer[index] == 3
				|| (dataBuffer[index] > 31
					&& dataBuffer[index] < 128))
			{
				while (index < stopIndex)
				{
					char c = (char)dataBuffer[index++];
					if (c == '\r')
					{
						str += "\\r";
					}
					else if (c == '\n')
					{
						str += "\\n";
					}
					else if (c == '\u0003')
					{
						str += "\\EOT";
					}
					else if (c == '\u0001')
					{
						str += "\\SOH";
					}
					else if (c == '\u0002')
					{
						str += "\\SOT";
					}
					else if (c == '\0')
					{
						str += "\\NULL";
					}
					else
					{
						str += c.ToString();
					}
				}
			}
			else
			{
				while (index < stopIndex)
				{
					str += dataBuffer[index++].ToString("X02");
				}
			}
			return str;
		}


		#endregion Methods

	}
}
