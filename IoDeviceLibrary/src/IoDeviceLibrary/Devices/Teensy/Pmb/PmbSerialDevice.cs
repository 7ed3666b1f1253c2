using System;
using System.ComponentModel;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices.Teensy.Pmb
{
    /// <summary>
    ///     Implements a serial-port connection to a PMB/PMBv2 device.
    /// </summary>
    [XmlRoot("PmbSerialDevice")]
    [ComVisible(false)]
    public class PmbSerialDevice : PmbDevice, IPmbSerialDevice
    {
        //
        // DEFINES
        //

        #region FIELDS

        /// <summary>
        ///     Class name constant.
        /// </summary>
        public new const string className = "PmbSerialDevice";

        /// <summary>
        ///     Default serial port baud rate.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 9600;

        /// <summary>
        ///     Default serial port data bits count.
        /// </summary>
        public const int DEFAULT_DATA_BITS = 8;

        /// <summary>
        ///     Default serial port handshake type.
        /// </summary>
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;

        /// <summary>
        ///     Default serial port parity type.
        /// </summary>
        public const Parity DEFAULT_PARITY = Parity.None;

        /// <summary>
        ///     Default serial port stop bits count.
        /// </summary>
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;

        /// <summary>
        ///     Default serial port connection timeout, in milliseconds.
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;

        /// <summary>
        ///     Default serial port read/write buffer size.
        /// </summary>
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #endregion FIELDS


        //
        // CLASS PROPERTIES
        //

        #region PROPERTIES

        [XmlIgnore]
        protected IInterfaceSerialControl SerialPort => InterfacePort as IInterfaceSerialControl;

        /// <summary>
        ///     Gets/sets the serial port communications rate, in bits/second.
        /// </summary>
        [XmlIgnore]
        public int BaudRate
        {
            // Until an interface port is set, every serial getter returns a sentinel (-1, None or
            // empty) rather than throwing, and every setter silently does nothing. Callers that
            // read these values before InitializeProperties has run get the sentinels.
            get => SerialPort?.BaudRate ?? -1;
            set
            {
                // Assignments made before the serial port exists are dropped, not deferred, so
                // they must be repeated once InterfacePort is assigned.
                if (SerialPort == null) return;
                SerialPort.BaudRate = value;
            }
        }

        /// <summary>
        ///     Gets/sets the serial port's connection timeout, in milliseconds.
        /// </summary>
        [XmlIgnore]
        public int ConnectTimeout
        {
            // -1 means that no serial port is attached, not a zero-length timeout.
            get => SerialPort?.ConnectTimeout ?? -1;
            set
            {
                if (SerialPort == null) return;
                SerialPort.ConnectTimeout = value;
            }
        }

        /// <summary>
        ///     Gets/sets the serial port number of the data bits.
        /// </summary>
        [XmlIgnore]
        public int DataBits
        {
            get => SerialPort?.DataBits ?? -1;
            set
            {
                if (SerialPort == null) return;
                SerialPort.DataBits = value;
            }
        }

        /// <summary>
        ///     Gets/sets the serial line handshake.
        /// </summary>
        [XmlIgnore]
        public Handshake Handshake
        {
            get => SerialPort?.Handshake ?? Handshake.None;
            set
            {
                if (SerialPort == null) return;
                SerialPort.Handshake = value;
            }
        }

        /// <summary>
        ///     Gets/sets the serial port's parity value.
        /// </summary>
        [XmlIgnore]
        public Parity Parity
        {
            get => SerialPort?.Parity ?? Parity.None;
            set
            {
                if (SerialPort == null) return;
                SerialPort.Parity = value;
            }
        }

        /// <summary>
        ///     Gets/sets the port for communications, including but not limited to all available COM ports.
        ///     Examples: "COM1", "COM2".
        /// </summary>
        [XmlIgnore]
        public string PortName
        {
            // An empty string means that no port is attached. Equals compares this value, so two
            // detached devices match on port name.
            get => SerialPort?.PortName ?? string.Empty;
            set
            {
                if (SerialPort == null) return;
                SerialPort.PortName = value;
            }
        }

        /// <summary>
        ///     Gets/sets the serial port's number of stop bits.
        /// </summary>
        [XmlIgnore]
        public StopBits StopBits
        {
            // With no port attached this returns StopBits.None, while the default applied in
            // InitializeProperties is StopBits.One, so a detached device never reports the
            // default.
            get => SerialPort?.StopBits ?? StopBits.None;
            set
            {
                if (SerialPort == null) return;
                SerialPort.StopBits = value;
            }
        }

        #endregion PROPERTIES


        //
        // CONSTRUCTION
        //

        #region CONSTRUCTION

        /// <summary>
        ///     Constructor.
        /// </summary>
        public PmbSerialDevice()
        {
            var MethodBase = "::PmbSerialDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
        }

        /// <summary>
        ///     Initializes a new connection between the specified computer port and the PMB device.
        /// </summary>
        /// <param name="portName">Computer port name/number.</param>
        /// <param name="baudRate">Serial communications baud rate.</param>
        /// <exception cref="System.NullReferenceException">
        ///     Thrown if interface port value has not
        ///     been properly set.
        /// </exception>
        /// <exception cref="System.InvalidOperationException">Thrown if already connected.</exception>
        /// <exception cref="System.Exception"></exception>
        public virtual void Connect(string portName, int baudRate)
        {
            /////////////////////////////
            // Initialize the address.
            /////////////////////////////
            var MethodBase = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            /////////////////////////////
            // Verify the port is set.
            /////////////////////////////
            if (SerialPort == null)
                throw new NullReferenceException(className + MethodBase + ": SerialPort == null");

            /////////////////////////////
            // Make certain not already connected.
            /////////////////////////////
            if (SerialPort.Connected)
                throw new InvalidOperationException(className + MethodBase + ": SerialPort.Connected == true");

            // The state moves to Connecting before any I/O, so a failed attempt is seen as the
            // path Connecting -> Cannot_Connect. Passing null to OnPropertyChanged signals that
            // every property may have changed.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged(null);

            /////////////////////////////
            // Connect to the board.
            // It really doesn't matter if we throw our comms exception or a .NET fx exception here...
            // ...It's all forwarded as a parameter to the notification handler.
            /////////////////////////////
            try
            {
                SerialPort.Connect(portName, baudRate);
                // If the call returns without throwing but the port still reports itself as not
                // connected, the state stays at Connecting, not Cannot_Connect.
                if (SerialPort.Connected) ConnectionState = ConnectionStateType.Connected;
            }
            catch (Exception e)
            {
                // Any exception, whether from the comms layer or the framework, marks the device
                // Cannot_Connect before it is rethrown. "throw e" resets the exception's stack
                // trace to this point.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        /// <summary>
        ///     Loads any C#fx settings from the application settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            var MethodBase = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + MethodBase);

            //
            // Load the value. if an exception occurs, log it.
            //
            try
            {
                base.LoadOptionSettings();
                // The base class loads its PMB settings first. The serial connect timeout is then
                // replaced by the APB socket-timeout setting, which overrides
                // DEFAULT_CONNECT_TIMEOUT applied earlier in InitializeProperties.
                ConnectTimeout = DataManager.Instance.SettingDefaultApbSocketTimeout;
            }
            catch (Exception ex)
            {
                // A failing settings source is only logged. Any values set before the failure stay
                // in place and the rest keep their defaults.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + MethodBase + ": Error loading option settings: " + ex);
            }
        }

        /// <summary>
        ///     Concatenates all device properties into a printable string.
        /// </summary>
        /// <returns>System.String containing a list of the device properties.</returns>
        public override string ToString()
        {
            var MethodBase = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
            // The serial fields are appended to the base string in a fixed comma-separated order:
            // port, baud, data bits, handshake, stop bits, parity. With no port attached, the
            // example output ends ",,-1,-1,None,None,None".
            return base.ToString() +
                   ","
                   + PortName
                   + "," + BaudRate
                   + "," + DataBits
                   + "," + Handshake
                   + "," + StopBits
                   + "," + Parity;
        }

        /// <summary>
        ///     Subclass InitializeProperties override.
        /// </summary>
        protected override void InitializeProperties()
        {
            var MethodBase = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);

            // The base initialisation runs first so that anything it does to the interface port
            // happens before this class decides whether to replace it.
            base.InitializeProperties();

            // Create a datasource object for the serial comms.
            if (InterfacePort == null || InterfacePort.Disposed)
                InterfacePort = new InterfaceSerialControl();
            // A new serial control is created only when there is no port or the current one is
            // disposed. A live port that is already assigned is kept as it is.
            InterfacePortType = InterfacePortTypes.serial_interface;

            // Set default values.
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            // These defaults only take effect after InterfacePort is set just above. Before that,
            // the setters discard their values.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;

            //============================
            // Diagnostic start/end events.
            //============================
            ReadXmlEndElementName = className;

            // Load user modified settings.
            LoadOptionSettings();
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var MethodBase = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
            // Events with no property name, including whole-object change notices, are dropped
            // here and never reach the base handler.
            if (e == null) return;
            if (string.IsNullOrEmpty(e.PropertyName)) return;
            var PropertyName = e.PropertyName;
            switch (PropertyName)
            {
                // Serial setting changes on the port are re-raised under the same name on this
                // device and stop here. Every other property name falls through to the base
                // handler.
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
            }

            base.HandleInterfacePortPropertyChanged(sender, e);
        }

        /// <summary>
        /// Two devices are equal only if the base comparison passes, both are PmbSerialDevice
        /// instances, and all seven serial settings match. A PmbSerialDevice never equals a plain
        /// PmbDevice.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            var MethodBase = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodBase);
            if (!base.Equals(a, b)) return false;
            var PmbSerialDeviceX = a as PmbSerialDevice;
            var PmbSerialDeviceY = b as PmbSerialDevice;
            if (PmbSerialDeviceX == null || PmbSerialDeviceY == null) return false;

            if (PmbSerialDeviceX.BaudRate != PmbSerialDeviceY.BaudRate) return false;
            if (PmbSerialDeviceX.ConnectTimeout != PmbSerialDeviceY.ConnectTimeout) return false;
            if (PmbSerialDeviceX.DataBits != PmbSerialDeviceY.DataBits) return false;
            if (PmbSerialDeviceX.Handshake != PmbSerialDeviceY.Handshake) return false;
            if (PmbSerialDeviceX.Parity != PmbSerialDeviceY.Parity) return false;
            if (PmbSerialDeviceX.PortName != PmbSerialDeviceY.PortName) return false;
            if (PmbSerialDeviceX.StopBits != PmbSerialDeviceY.StopBits) return false;
            return true;
        }

        #endregion CONSTRUCTION
    }
}
