using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

using SpotlightLibrary.Devices;

namespace SpotlightLibrary.Simulators
{
	/// <summary>
	/// Serial simulator of the laser; every connection setting is forwarded to the serial listener
	/// held in InterfacePort.
	/// </summary>
	[ComVisible( false )]
	[XmlRoot( "PriletraSystemsSimulatorSerial" )]
	public class PriletraSystemsSimulatorSerial : PriletraSystemsSimulator, ILaserSerialDevice, ISerialDevice
	{
		public const string className = "PriletraSystemsSimulatorSerial";

		public const int DEFAULT_BAUD_RATE = 9600;
		public const int DEFAULT_DATA_BITS = 8;
		public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
		public const Parity DEFAULT_PARITY = Parity.None;
		public const StopBits DEFAULT_STOP_BITS = StopBits.One;
		public const int DEFAULT_CONNECT_TIMEOUT = 9000;
		public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

		#region Properties ...

		/// <summary>
		/// Gets the serial interface port.
		/// </summary>
		[XmlIgnore]
		protected IInterfaceSerialListener SerialPort
		{
			get
			{
				// Null when InterfacePort is absent or is not a serial listener; all accessors
				// below fall back to defaults in that case.
				return InterfacePort as IInterfaceSerialListener;
			}
		}

		/// <summary>
		/// Accessor to the serial port property of the serial port interface.
		/// </summary>
		[XmlIgnore]
		public int BaudRate
		{
			get
			{
				// Minus one signals that no serial listener is attached.
				if ( SerialPort == null )
					return -1;
				return SerialPort.BaudRate;
			}
			set
			{
				// Setting any connection value before a serial listener exists is silently
				// ignored.
				if ( SerialPort == null || SerialPort == null )
					return;
				SerialPort.BaudRate = value;
			}
		}

		/// <summary>
		/// Accessor to the serial port property of the serial port interface.
		/// </summary>
		[XmlIgnore]
		public int ConnectTimeout
		{
			get
			{
				if ( SerialPort == null )
					return -1;
				return SerialPort.ConnectTimeout;
			}
			set
			{
				if ( SerialPort == null || SerialPort == null )
					return;
				SerialPort.ConnectTimeout = value;
			}
		}

		/// <summary>
		/// Accessor to the serial port property of the serial port interface.
		/// </summary>
		[XmlIgnore]
		public int DataBits
		{
			get
			{
				if ( SerialPort == null )
					return -1;
				return SerialPort.DataBits;
			}
			set
			{
				if ( SerialPort == null || SerialPort == null )
					return;
				SerialPort.DataBits = value;
			}
		}

		/// <summary>
		/// Accessor to the serial port property of the serial port interface.
		/// </summary>
		[XmlIgnore]
		public Handshake Handshake
		{
			get
			{
				if ( SerialPort == null )
					return DEFAULT_HANDSHAKE;
				return SerialPort.Handshake;
			}
			set
			{
				if ( SerialPort == null || SerialPort == null )
					return;
				SerialPort.Handshake = value;
			}
		}

		/// <summary>
		/// Accessor to the serial port property of the serial port interface.
		/// </summary>
		[XmlIgnore]
		public Parity Parity
		{
			get
			{
				if ( SerialPort == null )
					return DEFAULT_PARITY;
				return SerialPort.Parity;
			}
			set
			{
				if ( SerialPort == null || SerialPort == null )
					return;
				SerialPort.Parity = value;
			}
		}

		/// <summary>
		/// Accessor to the serial port property of the serial port interface.
		/// </summary>
		[XmlIgnore]
		public string PortName
		{
			get
			{
				if ( SerialPort == null )
					return string.Empty;
				return SerialPort.PortName;
			}
			set
			{
				if ( SerialPort == null || SerialPort == null )
					return;
				SerialPort.PortName = value;
			}
		}

		/// <summary>
		/// Accessor to the serial port property of the serial port interface.
		/// </summary>
		[XmlIgnore]
		public StopBits StopBits
		{
			get
			{
				// Without a listener this reports StopBits.None rather than the default of one
				// stop bit.
				if ( SerialPort == null )
					return System.IO.Ports.StopBits.None;
				return SerialPort.StopBits;
			}
			set
			{
				if ( SerialPort == null || SerialPort == null )
					return;
				SerialPort.StopBits = value;
			}
		}

		#endregion Properties

		/// <summary>
		/// Initializes a new instance of the PriletraSystemsSimulatorSerial class.
		/// </summary>
		public PriletraSystemsSimulatorSerial()
			: base()
		{
			string methodName = "::PriletraSystemsSimulatorSerial";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );
		}

		/// <summary>
		/// Connects to a device using the serial port.
		/// </summary>
		/// <param name="portName">A string containing the COM port name to connect on</param>
		/// <param name="baudRate">An integer containing the baud rate for the serial connection</param>
		public virtual void Connect( string portName, int baudRate )
		{
			string methodName = "::Connect(String, int)";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			// Connect requires a listener created by InitializeProperties and refuses to reconnect
			// an already open port.
			if ( SerialPort == null )
				throw new NullReferenceException( className + methodName + ": SerialPort == null" );
			if ( SerialPort.Connected )
				throw new InvalidOperationException( className + methodName + ": SerialPort.Connected == true" );

			// Listeners are told with a null property name that the whole object may have changed.
			ConnectionState = ConnectionStateType.Connecting;
			OnPropertyChanged( null );

			try
			{
				SerialPort.Connect( portName, baudRate );
				// If the port call returns without error but is still not connected, the state
				// stays at Connecting.
				if ( SerialPort.Connected )
					ConnectionState = ConnectionStateType.Connected;
			}
			catch ( Exception ex )
			{
				// The state is set before rethrowing so bound views show the failure.
				ConnectionState = ConnectionStateType.Cannot_Connect;
				throw ex;
			}
		}

		/// <summary>
		/// Load control device specific option settings.
		/// </summary>
		public override void LoadOptionSettings()
		{
			string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.TRACE_INFORMATION, className + methodName );

			try
			{
				// Load all settings available ...
				base.LoadOptionSettings();

				// Laser Connection settings ...
				ConnectTimeout = DataManager.Instance.SettingDefaultLaserSocketTimeout;
			}
			catch ( Exception ex )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.TRACE_WARNING, className + methodName + ": Error loading option settings: " + ex.ToString() );
			}
		}

		/// <summary>
		/// Retrieves string of laser configuration.
		/// </summary>
		/// <returns>A string containing the laser configuration.</returns>
		public override string ToString()
		{
			string methodName = "::ToString";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			// Comma separated after the base text, for example "...,COM1,9600,8,None,One,None".
			return ( base.ToString() + "," + PortName + "," + BaudRate.ToString() + "," + DataBits.ToString() + "," + Handshake.ToString() + "," + StopBits.ToString() + "," + Parity.ToString() );
		}

		/// <summary>
		/// Initializes laser class properties
		/// </summary>
		protected override void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			base.InitializeProperties();

			// A disposed listener is replaced so a re-initialized simulator never keeps a dead
			// port.
			if ( InterfacePort == null || InterfacePort.Disposed )
				InterfacePort = new InterfaceSerialListener();

			InterfacePortType = InterfacePortTypes.serial_interface;
			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			// Defaults must be applied after the listener exists, because the setters ignore
			// values while SerialPort is null.
			BaudRate = DEFAULT_BAUD_RATE;
			ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
			DataBits = DEFAULT_DATA_BITS;
			Handshake = DEFAULT_HANDSHAKE;
			Parity = DEFAULT_PARITY;
			StopBits = DEFAULT_STOP_BITS;
			ReadXmlEndElementName = className;

			// Runs last so stored options override the hard-coded defaults above.
			LoadOptionSettings();
		}

		protected override void HandleInterfacePortPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			string methodName = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			if ( e == null )
				return;

			if ( string.IsNullOrEmpty( e.PropertyName ) )
				return;

			string propertyName = e.PropertyName;
			// Port property changes are re-raised under the same name on this device; other names
			// go to the base handler.
			switch ( propertyName )
			{
				case "BaudRate":
					OnPropertyChanged( "BaudRate" );
					break;
				case "ConnectTimeout":
					OnPropertyChanged( "ConnectTimeout" );
					break;
				case "DataBits":
					OnPropertyChanged( "DataBits" );
					break;
				case "Handshake":
					OnPropertyChanged( "Handshake" );
					break;
				case "Parity":
					OnPropertyChanged( "Parity" );
					break;
				case "PortName":
					OnPropertyChanged( "PortName" );
					break;
				case "StopBits":
					OnPropertyChanged( "StopBits" );
					break;
				default:
					base.HandleInterfacePortPropertyChanged( sender, e );
					break;
			}
		}
	}
}
