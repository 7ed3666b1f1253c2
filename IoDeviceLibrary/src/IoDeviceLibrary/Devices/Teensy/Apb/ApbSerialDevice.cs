namespace IoDeviceLibrary.Devices.Teensy.Apb
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO.Ports;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Xml.Serialization;

	using CommonLibrary;
	using DataManager = IoDeviceLibrary.DataManager;
	using CommonLibrary.BaseTypes;
	using CommonLibrary.Devices;
	using CommonLibrary.IO;
	using CommonLibrary.Protocol;
	using CommonLibrary.Protocol.JSON;

	/// <summary>
	/// Summary description for <see cref="ApbSerialDevice"/>
	/// </summary>
	[ComVisible(false)]
	[XmlRoot("ApbSerialDevice")]
	public class ApbSerialDevice : ApbDevice,  IApbSerialDevice
	{
		#region fields

		/// <summary>
		/// The class name.
		/// </summary>
		public const string className = "ApbSerialDevice";

		/// <summary>
		/// The default baud rate.
		/// </summary>
		public const int DEFAULT_BAUD_RATE = 9600;

		/// <summary>
		/// The default data bits value
		/// </summary>
		public const int DEFAULT_DATA_BITS = 8;

		/// <summary>
		/// Default handshake mode.
		/// </summary>
		public const Handshake DEFAULT_HANDSHAKE = System.IO.Ports.Handshake.None;

		/// <summary>
		/// Default parity mode.
		/// </summary>
		public const Parity DEFAULT_PARITY = System.IO.Ports.Parity.None;

		/// <summary>
		/// The default number of stop bits.
		/// </summary>
		public const StopBits DEFAULT_STOP_BITS = System.IO.Ports.StopBits.One;

		/// <summary>
		/// The default device connect timeout value, in milliseconds.
		/// </summary>
		public const int DEFAULT_CONNECT_TIMEOUT = 9000;

        /// <summary>
        /// The default device send buffer size, in bytes
        /// </summary>
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

		#endregion

		#region properties
		/// <summary>
		/// Gets the <see cref="IInterfaceSerialControl"/>
		/// </summary>
		[XmlIgnore]
		protected IInterfaceSerialControl SerialPort => InterfacePort as IInterfaceSerialControl;

		/// <summary>
		/// Gets or sets the baud rate value.
		/// </summary>
		[XmlIgnore]
		public int BaudRate
		{
			get
			{
				// Minus one marks "no serial port", and setters are silently ignored in that case.
				if(this.SerialPort == null) { return -1; }
				return this.SerialPort.BaudRate;
			}
			set
			{
				if(this.SerialPort == null) { return; }
				this.SerialPort.BaudRate = value;
			}
		}

		/// <summary>
		/// Gets or sets the connect timeout value, in milliseconds.
		/// </summary>
		[XmlIgnore]
		public int ConnectTimeout
		{
			get
			{
				if(this.SerialPort == null) { return -1; }
				return this.SerialPort.ConnectTimeout;
			}
			set
			{
				if(this.SerialPort == null) { return; }
				this.SerialPort.ConnectTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of data bits.
		/// </summary>
		[XmlIgnore]
		public int DataBits
		{
			get
			{
				if(this.SerialPort == null) { return -1; }
				return this.SerialPort.DataBits;
			}
			set
			{
				if(this.SerialPort == null) { return; }
				this.SerialPort.DataBits = value;
			}
		}

		/// <summary>
		/// Gets or sets the handshake mode.
		/// </summary>
		[XmlIgnore]
		public Handshake Handshake
		{
			get
			{
				if(this.SerialPort == null) { return System.IO.Ports.Handshake.None; }
				return this.SerialPort.Handshake;
			}
			set
			{
				if(this.SerialPort == null) { return; }
				this.SerialPort.Handshake = value;
			}
		}

		/// <summary>
		/// Gets or sets the parity mode.
		/// </summary>
		[XmlIgnore]
		public Parity Parity
		{
			get
			{
				if(this.SerialPort == null) { return System.IO.Ports.Parity.None; }
				return this.SerialPort.Parity;
			}
			set
			{
				if(this.SerialPort == null) { return; }
				this.SerialPort.Parity = value;
			}
		}

		/// <summary>
		/// Gets or sets the port name.
		/// </summary>
		[XmlIgnore]
		public string PortName
		{
			get
			{
				if(this.SerialPort == null) { return string.Empty; }
				return this.SerialPort.PortName;
			}
			set
			{
				if(this.SerialPort == null) { return; }
				this.SerialPort.PortName = value;
			}
		}

		/// <summary>
		/// Gets or sets the setting of stop bits.
		/// </summary>
		[XmlIgnore]
		public StopBits StopBits
		{
			get
			{
				// With no serial port this returns StopBits.None, which differs from the default
				// of one stop bit.
				if(this.SerialPort == null) { return System.IO.Ports.StopBits.None; }
				return this.SerialPort.StopBits;
			}
			set
			{
				if(this.SerialPort == null) { return; }
				this.SerialPort.StopBits = value;
			}
		}
		#endregion

		#region constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ApbSerialDevice"/> class.
		/// </summary>
		/// <param name="apbIndex">The apb index number.</param>
		public ApbSerialDevice(int apbIndex) : base(apbIndex)
		{
			const string mn = "::ApbSerialDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
		}
		#endregion

		#region methods
		/// <summary>
		/// Open a serial connection and connect to the remote device.
		/// </summary>
		/// <param name="portName">The name of the com port.</param>
		/// <param name="baudRate">The baud rate to operate with.</param>
		public virtual void Connect(string portName, int baudRate)
		{
			const string mn = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
			// The serial port is checked before the connected check, so a wrong interface type
			// throws before any state change.
			if (this.SerialPort == null)
			{
				throw new NullReferenceException(className + mn + ": SerialPort == null");
			}

			if (this.SerialPort.Connected)
			{
				throw new InvalidOperationException(className + mn + ": SerialPort.Connected == true");
			}

			// A null property name tells listeners that every property may have changed before the
			// blocking open.
			ConnectionState = ConnectionStateType.Connecting;
			OnPropertyChanged(null);
			try
			{
				this.SerialPort.Connect(portName, baudRate);
				// If the open call returns but the port is not connected, the state is left at
				// Connecting.
				if (this.SerialPort.Connected)
				{
					ConnectionState = ConnectionStateType.Connected;
				}
			}
			catch (Exception ex)
			{
				ConnectionState = ConnectionStateType.Cannot_Connect;
				// The failure state is set first; rethrowing the caught instance resets its stack
				// trace to this method.
				throw ex;
			}
		}

		/// <summary>
		/// Load the device option settings from persistent storage.
		/// </summary>
		public override void LoadOptionSettings()
		{
			const string mn              = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)EventMessageType.Init, className + mn);
			try
			{
				base.LoadOptionSettings();

				// The connect timeout is taken from the shared socket timeout setting and replaces
				// the default set during initialization.
				ConnectTimeout = DataManager.Instance.SettingDefaultApbSocketTimeout;
			}
			catch (Exception ex)
			{
				// Failures are only traced, so the timeout keeps its previous value if loading
				// fails.
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)EventMessageType.Default, className + mn + ": Error loading option settings: " + ex);
			}
		}

		/// <summary>
		/// Convert object to string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			const string mn              = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
			// The fields are added after the base text in a fixed comma order; without a serial
			// port the numbers read minus one.
			return base.ToString() + "," + PortName + "," + BaudRate.ToString()+ "," + DataBits.ToString() + "," + Handshake.ToString() + "," + StopBits.ToString() + "," + Parity.ToString();
		}

		/// <summary>
		/// Initialize this device.
		/// </summary>
		protected override void InitializeProperties()
		{
			const string mn              = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
			base.InitializeProperties();
			// A fresh serial control replaces only a missing or disposed port, so a live port
			// keeps its connection.
			if (this.InterfacePort == null || this.InterfacePort.Disposed)
			{
				InterfacePort = new InterfaceSerialControl();
			}

			InterfacePortType = InterfacePortTypes.serial_interface;
			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			// These defaults go through the serial port, so they apply only once the port above
			// exists.
			BaudRate          = DEFAULT_BAUD_RATE;
			ConnectTimeout    = DEFAULT_CONNECT_TIMEOUT;
			DataBits          = DEFAULT_DATA_BITS;
			Handshake         = DEFAULT_HANDSHAKE;
			Parity            = DEFAULT_PARITY;
			StopBits          = DEFAULT_STOP_BITS;
			// This must match the XmlRoot name so XML reading stops at this element's end tag.
			ReadXmlEndElementName = className;
			// Stored option settings load last and override the defaults above, including
			// ConnectTimeout.
			LoadOptionSettings();
		}

		/// <summary>
		/// Handle serial port property change events.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			const string                     mn = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
			if (e == null) { return; }
			// Serial settings are re-raised under the same name; any other name goes to the base
			// handler.
			if (string.IsNullOrEmpty(e.PropertyName)) { return; }

			switch (e.PropertyName)
			{
				case nameof(SerialPort.BaudRate):
					OnPropertyChanged(nameof(SerialPort.BaudRate));
					break;

				case nameof(SerialPort.ConnectTimeout):
					OnPropertyChanged(nameof(SerialPort.ConnectTimeout));
					break;

				case nameof(SerialPort.DataBits):
					OnPropertyChanged(nameof(SerialPort.DataBits));
					break;

				case nameof(SerialPort.Handshake):
					OnPropertyChanged(nameof(SerialPort.Handshake));
					break;

				case nameof(SerialPort.Parity):
					OnPropertyChanged(nameof(SerialPort.Parity));
					break;

				case nameof(SerialPort.PortName):
					OnPropertyChanged(nameof(SerialPort.PortName));
					break;

				case nameof(SerialPort.StopBits):
					OnPropertyChanged(nameof(SerialPort.StopBits));
					break;

				default:
					base.HandleInterfacePortPropertyChanged(sender, e);
					break;
			}
		}

		/// <summary>
		/// Do the two devices match ?
		/// </summary>
		/// <param name="a">The first device.</param>
		/// <param name="b">The second device.</param>
		/// <returns><c>true</c> if the devices match otherwise false.</returns>
		protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
		{
			const string mn              = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)EventMessageType.AllMessageType, className + mn);
			// After the base check, both objects must be serial devices, and all seven serial
			// settings must match.
			if(!base.Equals(a,b)) { return false; } // Base members don't match

			var device1 = a as ApbSerialDevice;
			var device2 = b as ApbSerialDevice;
			// ReSharper disable once PossibleNullReferenceException
			if(device1 == null || device2 == null) { return false; } // Not the same object type

			if(device1.BaudRate != device2.BaudRate        ) { return false; }
			if(device1.ConnectTimeout != device2.ConnectTimeout) { return false; }
			if(device1.DataBits != device2.DataBits        ) { return false; }
			if(device1.Handshake != device2.Handshake      ) { return false; }
			if(device1.Parity != device2.Parity            ) { return false; }
			// Port names are compared as exact strings, so differences in case count as different
			// devices.
			if(device1.PortName != device2.PortName        ) { return false; }
			if(device1.StopBits != device2.StopBits        ) { return false; }

			return true;
		}

		#endregion
	}
}
