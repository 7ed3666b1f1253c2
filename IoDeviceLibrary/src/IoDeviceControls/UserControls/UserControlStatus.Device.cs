/*
 * Displays the status of an IO device as a table of labelled rows and adapts the table to
 * whichever device type is attached. When the device changes, the type decides whether a
 * configuration web page link is offered and on which port. When the grid's state changes, the
 * table layout is rebuilt: paired four-column rows for serial port servers, TriStar and battery
 * monitors, plain two-column rows for Barionet and WebRelay devices. Each device property change
 * then fills the value cells through the same enum ordinals that defined the rows, and shows or
 * hides the port settings and reset buttons. The port settings button opens one modeless dialog
 * that is reused until it is disposed.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonControls;
using CommonControls.UserControls;
using System.Windows.Forms;
using IoDeviceLibrary.Devices;
using System;
using System.ComponentModel;
using System.Diagnostics;
using IoDeviceControls.Forms;

namespace IoDeviceControls.UserControls
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public partial class IoDeviceUserControlStatus : DeviceUserControlStatus, IIoDeviceUserControl
	{
		#region Class Definitions

		/// <summary>
		/// Row labels for the default layout; each name becomes a label with underscores turned
		/// into spaces, and its ordinal is the index passed to the row value helpers by the string,
		/// bool and int properties below.
		/// </summary>
		private enum SerialPortServerStatusFieldType
			{
				Connection_State,
				IP_Address,
				Port,
				MAC_Address,
				Version,
				Hardware,
				Serial_Number,
				Internal_IP_Address,
				Netmask,
				Gateway,
				SNMP,
				SNMP_Community_Name,
				Telnet_Setup,
				TFTP_Download,
				Port_77FEh,
				Web_Server,
				ECHO,
				Enhanced_Password,
				TCP_Keepalive,
				ARP_Cache_Timeout,
				Monitor_Mode_at_Bootup,
				HTTP_Port_Number,
				Port_1_Baudrate,
				Port_2_Baudrate,
				Port_1_Port,
				Port_2_Port
			}

		/// <summary>
		/// Row labels for WebRelay devices; only Hardware is written by this control, at ordinal 3.
		/// </summary>
		private enum WebRelayStatusFieldType
			{
				Connection_State,
				IP_Address,
				Port,
				Hardware
			}

		/// <summary>
		/// Row labels for both Barionet device types; ordinals 0 to 5 line up with the first six
		/// entries of the default enum, so the MacAddress, Version and Hardware properties land on
		/// the matching rows.
		/// </summary>
		private enum Barionet100StatusFieldType
			{
				Connection_State,
				IP_Address,
				Port,
				MAC_Address,
				Version,
				Hardware
			}
		/// <summary>
		/// Row labels for battery monitors, laid out two per grid row; its 15 names give 8 rows,
		/// the last holding only the final name with its right-hand pair left empty.
		/// </summary>
		private enum BatteryMonitorStatusFieldType
			{
			Connection_State,
			IP_Address,	
			Port,
			Voltage,	
			Filtered_Voltage ,	
			V2 ,	
			Current ,	
			Filtered_Current ,	
			PW ,	
			Amp_Hours_From_Full_Battery ,	
			Percent_Full ,	
			Power ,	
			Days_Since_Battery_Was_Fully_Charged ,	
			Days_Since_Battery_Was_Equalized ,	
			X ,
			}

		/// <summary>
		/// Row labels for TriStar devices, two per grid row, so its 30 names give 15 rows; ordinals
		/// 3 to 9 match the default enum, which lets the shared MAC, version, hardware, serial and
		/// network properties fill them.
		/// </summary>
		private enum TriStarStatusFieldType
			{
			Connection_State,
			IP_Address,
			Port,
			MAC_Address,
			Firmware_Version,
			Hardware,
			Serial_Number,
			Internal_IP_Address,
			Netmask,
			Gateway,
			NetBiosName,
			Model,
			Charge_State,
			Battery_Voltage,
			Battery_Terminal_Voltage,
			Solar_Array_Voltage,
			Battery_Current,
			Solar_Array_Current,
			Absorption_Voltage,
			Float_Voltage,
			Target_Voltage,
			Output_Power,
			Input_Power,
			Hourmeter,
			Heatsink_Temperature,
			Flags,
			Self_Diagnostic_Faults,
			Alarms,
			DIP_Switch_Positions,
			LED_Indicators_State,
			}
	#endregion

		#region Fields

		/// <summary>
		/// Used as the prefix of every trace name and as the control's Name in the designer code.
		/// </summary>
		private const string className = nameof(IoDeviceUserControlStatus);

		/// <summary>
		/// Set once the Lantronix columns have been sized to real data, so the width pass is not
		/// repeated on every property change; each rebuild of the rows clears it again.
		/// </summary>
		private bool autosized = false;

		/// <summary>
		/// The single port settings dialog; kept so a second click brings the open one forward
		/// instead of creating another, and disposed with this control.
		/// </summary>
		private SerialPortServerDialogPortSettings serialPortServerDialogPortSettings;

		#endregion
			
		#region Properties

		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public IIoDevice IoDevice
			{
			get
				{
				// Returns null both when no device is set and when the device does not implement
				// IIoDevice, so every null check on IoDevice covers both cases.
				return Device as IIoDevice;
				}//get
			set
				{
				Device = value;
				}//set
			}//property

		/// <summary>
		/// This and the following properties read and write the value cell whose index is the
		/// ordinal of a SerialPortServerStatusFieldType entry, so they also serve other layouts
		/// whose enums share those ordinals.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string MacAddress
			{
			get
				{
				return GetDataGridViewRowValue( (int) SerialPortServerStatusFieldType.MAC_Address );
				}//get
			// Setters are not public; the values only come from the device in
			// HandleDevicePropertyChanged.
			protected set
				{
				SetDataGridViewRowValue( (int) SerialPortServerStatusFieldType.MAC_Address, value );
				}//set
			}//property

		[Browsable(false)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public string Version
			{
			get
				{
				return GetDataGridViewRowValue( (int) SerialPortServerStatusFieldType.Version );
				}//get
			protected set
				{
				SetDataGridViewRowValue( (int) SerialPortServerStatusFieldType.Version, value );
				}//set
			}//property

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string SerialNumber
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Serial_Number);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Serial_Number, value);
				} //set
			} //property

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string Hardware
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Hardware);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Hardware, value);
				} //set
			} //property

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string InternalIpAddress
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Internal_IP_Address);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Internal_IP_Address, value);
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string Netmask
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Netmask);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Netmask, value);
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string Gateway
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Gateway);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Gateway, value);
				} //set
			} //property
		 
		/// <summary>
		/// Boolean rows are stored as the text of bool.ToString, "True" or "False", and read back
		/// through GetDataGridViewRowBoolean.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool Snmp
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.SNMP);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.SNMP, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string SnmpCommunityName
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.SNMP_Community_Name);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.SNMP_Community_Name, value);
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool TelnetSetup
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Telnet_Setup);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Telnet_Setup, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool TftpDownload
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.TFTP_Download);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.TFTP_Download, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool Port77FEh
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Port_77FEh);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_77FEh, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool WebServer
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Web_Server);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Web_Server, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool Echo
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.ECHO);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.ECHO, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool EnhancedPassword
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Enhanced_Password);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Enhanced_Password, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string TcpKeepalive
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.TCP_Keepalive);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.TCP_Keepalive, value);
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string ArpCacheTimeout
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.ARP_Cache_Timeout);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.ARP_Cache_Timeout, value);
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool MonitorModeAtBootup
			{
			get
				{
				return GetDataGridViewRowBoolean((int)SerialPortServerStatusFieldType.Monitor_Mode_at_Bootup);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Monitor_Mode_at_Bootup, value.ToString());
				} //set
			} //property
		 
		/// <summary>
		/// Stored as the decimal text of the number and read back through GetDataGridViewRowInt.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public int HttpPortNumber
			{
			get
				{
				return GetDataGridViewRowInt((int)SerialPortServerStatusFieldType.HTTP_Port_Number);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.HTTP_Port_Number, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string Port1Baudrate
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_1_Baudrate);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_1_Baudrate, value);
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public int Port1Port
			{
			get
				{
				return GetDataGridViewRowInt((int)SerialPortServerStatusFieldType.Port_1_Port);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_1_Port, value.ToString());
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string Port2Baudrate
			{
			get
				{
				return GetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_2_Baudrate);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_2_Baudrate, value);
				} //set
			} //property
		 
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public int Port2Port
			{
			get
				{
				return GetDataGridViewRowInt((int)SerialPortServerStatusFieldType.Port_2_Port);
				} //get
			private set
				{
				SetDataGridViewRowValue((int)SerialPortServerStatusFieldType.Port_2_Port, value.ToString());
				} //set
			} //property


		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Builds the designer controls first, then localizes the extra buttons and sets the web
		/// page defaults used until a device supplies its own port.
		/// </summary>
		public IoDeviceUserControlStatus()
			{
			const string MethodName = className + "::" + nameof(IoDeviceUserControlStatus);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			InitializeComponent();

			// Must follow InitializeComponent, because the two buttons it retitles are created
			// there and the designer assigns fixed English text that this call replaces.
			initializeLocale();

			WebPageEnabled = true;
			// Default port kept until HandleDeviceChanged copies one from a device that provides
			// it.
			WebPagePort = 8063;
			LinkLabelWebPage.Text = StringResourceManager.Instance.OpenConfigurationWebPage;
			}//constructor

		#endregion

		#region Methods

		/// <summary>
		/// Chooses whether the web page link is available, and its port, from the concrete device
		/// type, then lets the base class react to the new device. The first matching type check
		/// wins, so the order of the branches decides which port is used for a device that matches
		/// more than one.
		/// </summary>
		protected override void HandleDeviceChanged()
			{
			const string MethodName = className + "::" + nameof(HandleDeviceChanged);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			if(IoDevice is LantronixTelnetDevice)
				{
				WebPageEnabled = true;
				LantronixTelnetDevice device = IoDevice as LantronixTelnetDevice;
				WebPagePort = device.WebPagePort;
				}//if
			else if( IoDevice is BarionetIoNetworkDevice )
				{
				WebPageEnabled = true;
				BarionetIoNetworkDevice device = IoDevice as BarionetIoNetworkDevice;
				WebPagePort = device.WebPagePort;
				}//else if
			else if( IoDevice is BarionetIoNetworkModbusDevice )
				{
				WebPageEnabled = true;
				BarionetIoNetworkModbusDevice device = IoDevice as BarionetIoNetworkModbusDevice;
				WebPagePort = device.WebPagePort;
				}//else if
			else if(IoDevice is WebRelayNetworkDevice)
				{
				WebPageEnabled = true;
				WebRelayNetworkDevice device = IoDevice as WebRelayNetworkDevice;
				WebPagePort = device.WebPagePort;
				}//else if
			else if( IoDevice is TristarDevice )
				{
				// TriStar devices get no web page link, and the port from a previous device is
				// left as it was.
				WebPageEnabled = false;
				}//else if
			else if( IoDevice is BatteryMonitorNetworkDevice )
				{
				WebPageEnabled = false;
				BatteryMonitorNetworkDevice device = IoDevice as BatteryMonitorNetworkDevice;
				WebPagePort = device.WebPagePort;
				}//else if
			else
				{
				WebPageEnabled = false;
				}//else

			// Runs last so the base reaction to the new device sees the web page settings already
			// chosen here.
			base.HandleDeviceChanged();
			}//method

		/// <summary>
		/// Sets the data for the controls based upon the data for the IO Device.
		/// </summary>
		protected override void HandleDevicePropertyChanged(string propertyName)
			{
			const string MethodName = className + "::" + nameof(HandleDevicePropertyChanged);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			// The base update runs first; the branches below then overwrite only the
			// device-specific rows.
			base.HandleDevicePropertyChanged(propertyName);

			// With no IO device, or a device that is not an IIoDevice, both buttons are hidden and
			// disabled and no rows are touched.
			if( IoDevice == null )
				{
				SetControlVisibleState(buttonPortSettings, false);
				SetControlVisibleState(buttonReset, false);
				SetControlEnableState(buttonPortSettings, false);
				SetControlEnableState(buttonReset, false);
				return;
				}//if
			else if ( ( Parent == null )||( !Parent.Visible )||( IoDevice.ConnectionState != ConnectionStateType.Connected ) )
				{
				// Also hides the buttons while the control has no visible parent or the device is
				// not fully connected, so device data is only read when it can be shown.
				SetControlVisibleState( buttonPortSettings, false );
				SetControlVisibleState( buttonReset, false );
				SetControlEnableState( buttonPortSettings, false );
				SetControlEnableState( buttonReset, false );
				return;
				}//else if
			else if(IoDevice is LantronixDevice)
				{
				// Lantronix devices are the only type that shows and enables both buttons; every
				// field of the default layout after the first three is copied from the device's
				// Setup, Server, Security, Expert and serial channel data.
				LantronixDevice device = IoDevice as LantronixDevice;

				SetControlVisibleState(buttonPortSettings, true);
				SetControlVisibleState(buttonReset, true);
				SetControlEnableState(buttonPortSettings, true);
				SetControlEnableState(buttonReset, true);

				Version = device.Setup.SoftwareVersion;
				MacAddress = device.Setup.MacAddress;
				SerialNumber = device.Setup.SerialNumber;
				Hardware = device.Server.Hardware;
				InternalIpAddress = device.Server.IpAddress;
				Netmask = device.Server.Netmask;
				Gateway = device.Server.Gateway;
				Snmp = device.Security.SnmpEnabled;
				SnmpCommunityName = device.Security.SnmpCommunityName;
				TelnetSetup = device.Security.TelnetSetupEnabled;
				TftpDownload = device.Security.TftpDownloadEnabled;
				Port77FEh = device.Security.Port77FEhEnabled;
				WebServer = device.Security.WebServerEnabled;
				Echo = device.Security.EchoEnabled;
				EnhancedPassword = device.Security.EnhancedPasswordEnabled;
				TcpKeepalive = device.Expert.TcpKeepalive;
				ArpCacheTimeout = device.Expert.ArpCacheTimeout;
				MonitorModeAtBootup = device.Expert.MonitorModeAtBootupEnabled;
				HttpPortNumber = device.Expert.HttpPortNumber;
				// Reads serial channels 0 and 1, so this branch expects the device to expose at
				// least two channels.
				Port1Baudrate = device.SerialPortChannel[ 0 ].Baudrate;
				Port1Port = device.SerialPortChannel[ 0 ].Port;
				Port2Baudrate = device.SerialPortChannel[ 1 ].Baudrate;
				Port2Port = device.SerialPortChannel[ 1 ].Port;

				// Columns are sized once, on the first update where the server IP address is
				// known, because earlier updates would size them to empty cells.
				if(!String.IsNullOrEmpty(device.Server.IpAddress) && !autosized)
					{
					AutoSizeDataGridViewColumnWidth();
					autosized = true;
					}//if
				}//else if
			else if(IoDevice is BarionetIoNetworkDevice)
				{
				// Barionet devices use the six-row Barionet layout; the MAC, Version and Hardware
				// properties write ordinals 3, 5 and 4, which are the same rows there.
				BarionetIoNetworkDevice device = IoDevice as BarionetIoNetworkDevice;

				SetControlVisibleState(buttonPortSettings, false);
				SetControlVisibleState(buttonReset, false);
				SetControlEnableState(buttonPortSettings, false);
				SetControlEnableState(buttonReset, false);

				Version = device.DeviceVersion;
				MacAddress = device.MacAddress;
				Hardware = device.HardwareType;
				}//else if
			else if( IoDevice is BarionetIoNetworkModbusDevice )
				{
				BarionetIoNetworkModbusDevice device = IoDevice as BarionetIoNetworkModbusDevice;

				SetControlVisibleState( buttonPortSettings, false );
				SetControlVisibleState( buttonReset, false );
				SetControlEnableState( buttonPortSettings, false );
				SetControlEnableState( buttonReset, false );

				Version = device.DeviceVersion;
				Hardware = device.HardwareType;
				}//else if
			else if (IoDevice is BatteryMonitorDevice)
				{
				// Each numeric reading gets a unit suffix; "F" gives fixed-point with the
				// culture's default decimals, for example 12.6 becomes "12.60 V" under the common
				// two-digit default, while Current uses an explicit two-decimal pattern.
				BatteryMonitorDevice device = IoDevice as BatteryMonitorDevice;

				SetControlVisibleState( buttonPortSettings, false );
				SetControlVisibleState( buttonReset, false );
				SetControlEnableState( buttonPortSettings, false );
				SetControlEnableState( buttonReset, false );
		
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Amp_Hours_From_Full_Battery	, device.AmpHoursFromFullBattery.ToString("F") + " Ah");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Current						, device.Current.ToString("0.00") + " A");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Days_Since_Battery_Was_Equalized				, device.DaysSinceBatteryWasEqualized.ToString("F") + " days");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Days_Since_Battery_Was_Fully_Charged			, device.DaysSinceBatteryWasFullyCharged.ToString("F") + " days");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Filtered_Current				, device.FilteredCurrent.ToString("F") + " A");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Filtered_Voltage				, device.FilteredVoltage.ToString("F") + " V");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Percent_Full					, device.PercentFull.ToString("F") + " %");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Power						, device.Power.ToString("F") + " W");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.PW							, device.PW.ToString("F"));
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.V2							, device.V2.ToString("F") + " V");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.Voltage						, device.Voltage.ToString("F") + " V");
				SetDataGridViewRowValue((int)BatteryMonitorStatusFieldType.X							, device.X);

				
				}//else if
			else if(IoDevice is WebRelayNetworkDevice)
				{
				SetControlVisibleState(buttonPortSettings, false);
				SetControlVisibleState(buttonReset, false);
				SetControlEnableState(buttonPortSettings, false);
				SetControlEnableState(buttonReset, false);

				// The hardware cell gets a fixed label, since nothing is read from this device
				// type here.
				SetDataGridViewRowValue((int)WebRelayStatusFieldType.Hardware, "WebRelay");
				}//else if
			else if( IoDevice is TristarDevice )
				{
				TristarDevice device = IoDevice as TristarDevice;

				SetControlVisibleState(buttonPortSettings, false);
				SetControlVisibleState(buttonReset, false);
				SetControlEnableState(buttonPortSettings, false);
				SetControlEnableState(buttonReset, false);

				// The MAC address is only available when the device also implements
				// INetworkDevice; otherwise the cell is cleared so no value from an earlier device
				// stays behind.
				if( device is INetworkDevice )
					{
					MacAddress = ((INetworkDevice)device).MacAddress;
					}//if
				else
					{
					MacAddress = string.Empty;
					}//else
				InternalIpAddress = device.IpAddress;
				Netmask = device.Netmask;
				Gateway = device.Gateway;

				SerialNumber = device.SerialNumber;
				Version = device.DeviceVersion;
				Hardware = device.HardwareVersion;

				// Rows past the shared network fields are written through the TriStar enum
				// directly, because the default enum has different names at those ordinals.
				SetDataGridViewRowValue((int)TriStarStatusFieldType.NetBiosName, device.NetBiosName);
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Model, device.Model);
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Charge_State, device.ChargeState.ToString());
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Battery_Voltage, device.BatteryVoltage.ToString("F") + " V");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Battery_Terminal_Voltage, device.BatteryTerminalVoltage.ToString("F") + " V");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Solar_Array_Voltage, device.SolarVoltage.ToString("F") + " V");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Battery_Current, device.BatteryCurrent.ToString("F") + " A");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Solar_Array_Current, device.SolarArrayCurrent.ToString("F") + " A");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Absorption_Voltage, device.AbsorptionVoltage.ToString("F") + " V");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Float_Voltage, device.FloatVoltage.ToString("F") + " V");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Target_Voltage, device.TargetVoltage.ToString("F") + " V");
				// Power values get a kW suffix without any scaling here, so the device property
				// must already be in kilowatts.
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Output_Power, device.OutputPower.ToString("F") + " kW");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Input_Power, device.InputPower.ToString("F") + " kW");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Hourmeter, device.Hourmeter.ToString() + " hr");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Heatsink_Temperature, device.Temperature.ToString() + "° C");
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Flags, device.FlagsDaily.ToString());
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Self_Diagnostic_Faults, device.SelfDiagnosticFaults.ToString());
				SetDataGridViewRowValue((int)TriStarStatusFieldType.Alarms, device.Alarms.ToString());
				// Shown as uppercase hex with at least two digits, for example 5 becomes "0x05"
				// and 171 becomes "0xAB".
				SetDataGridViewRowValue((int)TriStarStatusFieldType.DIP_Switch_Positions, "0x" + device.DipSwitchPositions.ToString("X02"));
				SetDataGridViewRowValue((int)TriStarStatusFieldType.LED_Indicators_State, device.LedIndicatorsState.ToString());
				}//else if

			// Columns are resized after every update so they fit the newly written values.
			DataGridViewMain.AutoResizeColumns();

			}//method

		/// <summary>
		/// Rebuilds columns and label rows for the current device type; called when the grid enters
		/// the connected state. Every branch clears autosized, empties the rows and adds one row
		/// per label, and the height is fitted at the end.
		/// </summary>
		protected override void InitializeDataGridView()
			{
			const string MethodName = className + "::" + nameof(InitializeDataGridView);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			if(IoDevice is BarionetIoNetworkDevice)
				{
				autosized = false;

				// Two-column layouts remove the extra columns if an earlier four-column layout
				// added them; the Contains checks make this a no-op when they are already gone.
				if (DataGridViewMain.Columns.Contains(Column3))
					DataGridViewMain.Columns.Remove(Column3);

				if (DataGridViewMain.Columns.Contains(Column4))
					DataGridViewMain.Columns.Remove(Column4);

				// Rows are cleared before labels are added, so a rebuild never appends to an
				// earlier layout.
				DataGridViewMain.Rows.Clear();

				String[] names = Enum.GetNames(typeof(Barionet100StatusFieldType));

				for (int i = 0; i < names.Length; i++)
					{
					// Each row gets its label and an empty value cell to be filled by
					// HandleDevicePropertyChanged.
					DataGridViewMain.Rows.Add(names[i].Replace('_', ' '), String.Empty);
					}//for
				}//if
			else if (IoDevice is BatteryMonitorDevice)
				{
				autosized = false;

				// Four-column layouts add the two extra columns only once; adding the same column
				// object a second time is not allowed by the grid.
				if (!DataGridViewMain.Columns.Contains(Column3))
					{
					DataGridViewMain.Columns.Add(Column3);
					// Pins the new column to third place in the on-screen order.
					DataGridViewMain.Columns[2].DisplayIndex = 2;
					}//if

				if (!DataGridViewMain.Columns.Contains(Column4))
					{
					DataGridViewMain.Columns.Add(Column4);
					DataGridViewMain.Columns[3].DisplayIndex = 3;
					}//if

				DataGridViewMain.Rows.Clear();

				String[] names = Enum.GetNames(typeof(BatteryMonitorStatusFieldType));

				for (int i = 0; i < names.Length; i++)
					{
					// Even ordinals start a new row with the label in the first cell; odd ordinals
					// put their label in the third cell of that same row. For example ordinals 0
					// and 1 share row 0, and ordinals 2 and 3 share row 1.
					if( ( i%2 ) == 0 )
						{
						DataGridViewMain.Rows.Add(names[i].Replace('_', ' '), String.Empty, String.Empty, String.Empty);
						}//if
					else
						{
						DataGridViewMain.Rows[DataGridViewMain.Rows.Count - 1].Cells[2].Value = names[i].Replace('_', ' ');
						}//else
					}//for
				}//else if
			else if (IoDevice is BarionetIoNetworkModbusDevice)
				{
				autosized = false;

				if (DataGridViewMain.Columns.Contains(Column3))
					DataGridViewMain.Columns.Remove(Column3);

				if (DataGridViewMain.Columns.Contains(Column4))
					DataGridViewMain.Columns.Remove(Column4);

				DataGridViewMain.Rows.Clear();

				// The Modbus Barionet variant reuses the Barionet label set and the same
				// two-column layout.
				String[] names = Enum.GetNames(typeof(Barionet100StatusFieldType));

				for (int i = 0; i < names.Length; i++)
					{
					DataGridViewMain.Rows.Add(names[i].Replace('_', ' '), String.Empty);
					}//for
				}//else if
			else if(IoDevice is WebRelayNetworkDevice)
				{
				autosized = false;

				if (DataGridViewMain.Columns.Contains(Column3))
					DataGridViewMain.Columns.Remove(Column3);

				if (DataGridViewMain.Columns.Contains(Column4))
					DataGridViewMain.Columns.Remove(Column4);

				DataGridViewMain.Rows.Clear();

				String[] names = Enum.GetNames(typeof(WebRelayStatusFieldType));

				for (int i = 0; i < names.Length; i++)
					{
					DataGridViewMain.Rows.Add(names[i].Replace('_', ' '), String.Empty);
					}//for
				}//else if
			else if(IoDevice is TristarDevice)
				{
				autosized = false;

				// TriStar uses the same paired four-column layout as the battery monitor, with its
				// own labels.
				if(!DataGridViewMain.Columns.Contains(Column3))
					{
					DataGridViewMain.Columns.Add(Column3);
					DataGridViewMain.Columns[2].DisplayIndex = 2;
					}//if

				if (!DataGridViewMain.Columns.Contains(Column4))
					{
					DataGridViewMain.Columns.Add(Column4);
					DataGridViewMain.Columns[3].DisplayIndex = 3;
					}//if

				DataGridViewMain.Rows.Clear();

				String[] names = Enum.GetNames(typeof(TriStarStatusFieldType));

				for (int i = 0; i < names.Length; i++)
					{
					if((i%2) == 0)
						{
						DataGridViewMain.Rows.Add(names[ i ].Replace( '_', ' ' ), String.Empty, String.Empty, String.Empty);
						}//if
					else
						{
						DataGridViewMain.Rows[DataGridViewMain.Rows.Count - 1].Cells[2].Value = names[i].Replace('_', ' '); 
						}//else
					}//for
				}//else if
				else
				{
				autosized = false;

				// Any other IO device, including Lantronix, gets the default serial port server
				// labels in the paired layout: 26 names in 13 rows.
				if (!DataGridViewMain.Columns.Contains(Column3))
					{
					DataGridViewMain.Columns.Add(Column3);
					DataGridViewMain.Columns[2].DisplayIndex = 2;
					}//if

				if (!DataGridViewMain.Columns.Contains(Column4))
					{
					DataGridViewMain.Columns.Add(Column4);
					DataGridViewMain.Columns[3].DisplayIndex = 3;
					}//if

				DataGridViewMain.Rows.Clear();

				String[] names = Enum.GetNames(typeof(SerialPortServerStatusFieldType));

				for (int i = 0; i < names.Length; i++)
					{
					if((i%2) == 0)
						{
						DataGridViewMain.Rows.Add(names[ i ].Replace( '_', ' ' ), String.Empty, String.Empty, String.Empty);
						}//if
					else
						{
						DataGridViewMain.Rows[DataGridViewMain.Rows.Count - 1].Cells[2].Value = names[i].Replace('_', ' '); 
						}//else
					}//for
				}//else


			// Fits the control height to the number of rows just created.
			AutoSizeDataGridViewHeight();
			}//method

		/// <summary>
		/// Switches the grid between its disconnected, connected and in-between forms and sets the
		/// connect button to match.
		/// </summary>
		protected override void OnDataGridViewStateChanged()
			{
			const string MethodName = className + "::" + nameof(OnDataGridViewStateChanged);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			switch(DataGridViewState)
				{
				// The disconnected form drops the extra columns and uses the base layout, not this
				// class's override, so device-specific labels are not shown while there is no
				// connection.
				case DataGridViewStateType.Not_Connected:
					{
					if(DataGridViewMain.Columns.Contains(Column3))
						DataGridViewMain.Columns.Remove(Column3);

					if(DataGridViewMain.Columns.Contains(Column4))
						DataGridViewMain.Columns.Remove(Column4);

					// While a connection is still being made the button reads Disconnect, so that
					// attempt can be stopped; otherwise it reads Connect.
					if( Device.ConnectionState == ConnectionStateType.Connecting )
						SetControlText( ButtonConnect, StringResourceManager.Instance.Disconnect );
					else
						SetControlText( ButtonConnect, StringResourceManager.Instance.Connect );

					SetControlEnableState(ButtonConnect, true);
					base.InitializeDataGridView();
					break;
					}//case
				// Only here is the device-specific layout built, through the override above.
				case DataGridViewStateType.Connected:
					{
					SetControlText( ButtonConnect, StringResourceManager.Instance.Disconnect );
					SetControlEnableState(ButtonConnect, true);

					InitializeDataGridView();
					break;
					}//case
				// In any other state the button is disabled and the table is emptied and shrunk
				// until a final state is reached.
				default:
					{
					SetControlEnableState(ButtonConnect, false);
					DataGridViewMain.Rows.Clear();
					AutoSizeDataGridViewHeight();

					break;
					}//case
				}//switch
			}//method

		/// <summary>
		/// Builds the web page address for WebRelay devices; every other type uses the base
		/// address.
		/// </summary>
		protected override string GetWebPageUriText()
			{
			const string MethodName = className + "::" + nameof(GetWebPageUriText);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			if(IoDevice is WebRelayNetworkDevice)
				{
				WebRelayNetworkDevice device = IoDevice as WebRelayNetworkDevice;
				// Prefers the IpAddress property and falls back to the device's remote address
				// when that is null or empty.
				string ipAddress = IpAddress;
				if( string.IsNullOrEmpty( IpAddress ) )
					ipAddress = device.RemoteIpAddress;
				string text ="http://" + ipAddress;
				// The port is left out when it is 0 or 80; for example port 8080 adds ":8080"
				// before the page path, while port 80 adds nothing.
				if (WebPagePort != 0 && WebPagePort != 80)
					text += ":" + WebPagePort.ToString();

				text += "/setup.html";

				return text;
				}//if
			return base.GetWebPageUriText();
			}//method

		/// <summary>
		/// Replaces the designer's fixed button titles with localized strings; needs the buttons
		/// created by InitializeComponent.
		/// </summary>
		private void initializeLocale()
			{
			#region controls

			buttonPortSettings.Text = StringResourceManager.GetString( "StringPortSettings" );
			buttonReset.Text = StringResourceManager.GetString( "StringReset" );

			#endregion
			}//method 

		#endregion

		#region Event Handlers

		/// <summary>
		/// Sizes the columns once the control is loaded, to fit whatever rows exist at that point.
		/// </summary>
		private void ioDeviceUserControlStatus_Load(object sender, EventArgs e)
			{
			const string MethodName = className + "::" + nameof(ioDeviceUserControlStatus_Load);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			DataGridViewMain.AutoResizeColumns();
			}//method

		/// <summary>
		/// Opens the port settings dialog modeless, owned by and centered on the containing form;
		/// later clicks bring the open dialog forward.
		/// </summary>
		private void buttonPortSettings_Click(object sender, EventArgs e)
			{
			const string MethodName = className + "::" + nameof(buttonPortSettings_Click);
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			// A closed modeless form is disposed, so a new dialog is built both before the first
			// show and after each close.
			if( serialPortServerDialogPortSettings == null || serialPortServerDialogPortSettings.IsDisposed )
				{
				Form form = FindForm();

				serialPortServerDialogPortSettings = new SerialPortServerDialogPortSettings();
				serialPortServerDialogPortSettings.Owner = form;
				// The dialog gets null here when the device does not implement
				// ISerialPortServerDevice.
				serialPortServerDialogPortSettings.SerialPortServer = IoDevice as ISerialPortServerDevice;
				serialPortServerDialogPortSettings.StartPosition = FormStartPosition.CenterParent;
				serialPortServerDialogPortSettings.Show(form);
				}//if
			else
				{
				serialPortServerDialogPortSettings.BringToFront();
				}//else
			}//method

		private void buttonReset_Click(object sender, EventArgs e)
			{
			const string MethodName = className + "::buttonDeviceReset_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);

			ShowNotImplementedDialog();
			}//method

		/// <summary>
		/// Disposes the designer components and the base control, then the port settings dialog if
		/// one was created, and clears the reference.
		/// </summary>
		protected override void Dispose(bool disposing)
			{
			if(disposing && (components != null))
				{
				components.Dispose();
				}//if

			base.Dispose(disposing);

			if(serialPortServerDialogPortSettings != null)
				{
				serialPortServerDialogPortSettings.Dispose();
				serialPortServerDialogPortSettings = null;
				}//if
			}//method

		#endregion

		}//class
}//namespace
