/*
 * Models a relay device reached over a serial line. The line settings live on the serial control
 * held in InterfacePort and are exposed through forwarding properties that return fixed fallbacks
 * and drop writes when no serial control is attached. InitializeProperties marks the port type as
 * serial, creates the control and writes built-in line defaults, then lets LoadOptionSettings
 * override the connect timeout. Connect tracks ConnectionState around the control's own Connect,
 * and SetRelay queues a Modbus single-coil write. The two handler fields are attached to and
 * detached from the control's error and pin events, and setting changes the control reports are
 * re-raised under the device's own property names.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;

using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Serialized under the root element TristarSerialDevice, the same text that
    /// InitializeProperties stores in ReadXmlEndElementName.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot("TristarSerialDevice")]
    public sealed class TristarSerialDevice : TristarDevice, ITristarSerialDevice
    {
        /// <summary>
        /// Hides the base constant so that trace method names carry this class's name.
        /// </summary>
        private new const string className = "TristarSerialDevice";

        public const Int32 DEFAULT_BAUD_RATE = 9600;

        public const int DEFAULT_DATA_BITS = 8;

        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;

        public const Parity DEFAULT_PARITY = System.IO.Ports.Parity.None;

        public const StopBits DEFAULT_STOP_BITS = System.IO.Ports.StopBits.One;

        /// <summary>
        /// Written by InitializeProperties and then replaced with the socket timeout setting in
        /// LoadOptionSettings, so 9000 survives only if that step is never reached.
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;

        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Created once in InitializeProperties and kept, so the same delegates are added in
        /// SubscribeInterfacePortEvents and removed in UnsubscribeInterfacePortEvents; while still
        /// null, += and -= with them change nothing.
        /// </summary>
        private SerialErrorReceivedEventHandler serialErrorReceivedEventHandler;

        private SerialPinChangedEventHandler serialPinChangedEventHandler;

        #region Properties

        /// <summary>
        /// The as-cast is null when no port is attached or when the port is not a serial control.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSerialControl SerialPort { get { return InterfacePort as IInterfaceSerialControl; } }

        #region BaudRate property

        /// <summary>
        /// Every forwarding property here returns a fallback without a serial control (-1,
        /// Handshake.None, Parity.None, empty string, StopBits.None or false) and ignores writes.
        /// The Handshake.None and Parity.None fallbacks are also real settings, so those getters
        /// alone cannot show whether a control is attached.
        /// </summary>
        [XmlIgnore]
        public Int32 BaudRate
        {
            get
            {
                if (SerialPort == null)
                {
                    return -1;
                }

                return SerialPort.BaudRate;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.BaudRate = value;
            }
        }

        #endregion

        #region ConnectTimeout property

        [XmlIgnore]
        public Int32 ConnectTimeout
        {
            get
            {
                if (SerialPort == null)
                {
                    return -1;
                }

                return SerialPort.ConnectTimeout;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.ConnectTimeout = value;
            }
        }

        #endregion

        #region DataBits property

        [XmlIgnore]
        public Int32 DataBits
        {
            get
            {
                if (SerialPort == null)
                {
                    return -1;
                }

                return SerialPort.DataBits;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.DataBits = value;
            }
        }

        #endregion

        #region Handshake property

        [XmlIgnore]
        public Handshake Handshake
        {
            get
            {
                if (SerialPort == null)
                {
                    return Handshake.None;
                }

                return SerialPort.Handshake;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.Handshake = value;
            }
        }

        #endregion

        #region Parity property

        [XmlIgnore]
        public Parity Parity
        {
            get
            {
                if (SerialPort == null)
                {
                    return Parity.None;
                }

                return SerialPort.Parity;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.Parity = value;
            }
        }

        #endregion

        #region PortName property

        [XmlIgnore]
        public string PortName
        {
            get
            {
                if (SerialPort == null)
                {
                    return string.Empty;
                }

                return SerialPort.PortName;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.PortName = value;
            }
        }

        #endregion

        #region StopBits property

        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                if (SerialPort == null)
                {
                    return StopBits.None;
                }

                return SerialPort.StopBits;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.StopBits = value;
            }
        }

        #endregion

        #region DtrEnable property

        /// <summary>
        /// Unlike the line settings above, DtrEnable and RtsEnable have no XmlIgnore, are not
        /// relayed by HandleInterfacePortPropertyChanged, and are not compared in Equals.
        /// </summary>
        public bool DtrEnable
        {
            get
            {
                if (SerialPort == null)
                {
                    return false;
                }

                return SerialPort.DtrEnable;
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.DtrEnable = value;
            }
        }

        #endregion

        #region RtsEnable property

        public bool RtsEnable
        {
            get
            {
                if (SerialPort == null)
                {
                    return false;
                }

                return SerialPort.RtsEnable;
            }

            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.RtsEnable = value;
            }
        }

        #endregion

        #endregion

        #region Constructors and Destructor

        public TristarSerialDevice()
            : base()
        {
            string methodName = className + "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Port name and baud rate are passed explicitly instead of being read from PortName and
        /// BaudRate. Throws if there is no serial control or it is already connected. A Connect
        /// that returns while the control still reports not connected leaves the state at
        /// Connecting; a throwing Connect sets Cannot_Connect and passes the exception on.
        /// </summary>
        public void Connect(String portName, Int32 baudRate)
        {
            string methodName = className + "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);


            if (SerialPort == null)
            {
                throw new NullReferenceException(methodName + ": SerialPort == null");
            }

            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(methodName + ": SerialPort.Connected == true");
            }

            ConnectionState = ConnectionStateType.Connecting;

            OnPropertyChanged(null);

            try
            {
                SerialPort.Connect(portName, baudRate);

                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = ConnectionStateType.Cannot_Connect;

                throw ex;
            }
        }

        #region Relay Methods

        /// <summary>
        /// Same one-based to zero-based mapping as the network device: relay 3 writes coil 2.
        /// </summary>
        public override void SetRelay(int relayNumber, bool value)
        {
            string methodName = className + "::SetRelay";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_LEVEL_INFORMATION, methodName);

            // Add WriteSingleCoil command to the device's transmit queue.
            AddCommandToTransmitQueue(new WriteSingleCoil(
                relayNumber - 1, value, ModbusProtocolType.MODBUS_RTU, 1));
        }

        #endregion

        #region Serial Relay Methods

        /// <summary>
        /// Loads the base settings first; the serial connect timeout then takes the socket timeout
        /// setting, since no serial-specific timeout setting is read. A failure is logged and
        /// swallowed, and the timeout keeps its previous value.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = className + "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_LEVEL_INFORMATION, methodName);

            try
            {
                // Update device specific options:
                base.LoadOptionSettings();

                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeOut;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_LEVEL_ERROR, methodName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Appends port name, baud rate, data bits, handshake, stop bits and parity in that order.
        /// With the line defaults from InitializeProperties and port COM3 the tail reads
        /// ,COM3,9600,8,None,One,None. Without a serial control it reads ,,-1,-1,None,None,None.
        /// </summary>
        public override String ToString()
        {
            string methodName = className + "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            return
                base.ToString() + "," +
                PortName + "," +
                BaudRate.ToString() + "," +
                DataBits.ToString() + "," +
                Handshake.ToString() + "," +
                StopBits.ToString() + "," +
                Parity.ToString();
        }

        #endregion

        #region Protected Methods

        protected override void InitializeProperties()
        {
            string methodName = className + "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            // set the interface port type
            InterfacePortType = InterfacePortTypes.serial_interface;

            base.InitializeProperties();

            // The handlers exist before the serial control is attached below, so subscribing that
            // control adds real delegates rather than null ones.
            this.serialErrorReceivedEventHandler = new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
            this.serialPinChangedEventHandler = new SerialPinChangedEventHandler(serialPort_PinChanged);

            // A disposed port is replaced as well as a missing one. The control must be created
            // before the setters below, since each setter drops its value while SerialPort is
            // null.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }

            ControlPort.DiscardDuplicateCommands = false;

            // default device description
            this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // set device control socket port values
            BaudRate = DEFAULT_BAUD_RATE;

            // default timeout for connect request.
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;

            // These literals equal the DEFAULT_HANDSHAKE, DEFAULT_PARITY and DEFAULT_STOP_BITS
            // constants. DtrEnable is turned on here, while RtsEnable is not set.
            DataBits = DEFAULT_DATA_BITS;
            Handshake = Handshake.None;
            Parity = Parity.None;
            StopBits = StopBits.One;
            DtrEnable = true;

            ReadXmlEndElementName = className;

            // Load current option setting.
            this.LoadOptionSettings();

            // Initialize Relays:
            InitializeRelays(0);
        }

        /// <summary>
        /// Base subscriptions come first. The error and pin events are added only when the port is
        /// a serial control, and UnsubscribeInterfacePortEvents removes the same delegates under
        /// the same check.
        /// </summary>
        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            string methodName = className + "::SubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            base.SubscribeInterfacePortEvents(value);

            var port = value as IInterfaceSerialControl;
            if (port != null)
            {
                port.ErrorReceived += serialErrorReceivedEventHandler;
                port.PinChanged += serialPinChangedEventHandler;
            }
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            string methodName = className + "::OnUnsubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            base.UnsubscribeInterfacePortEvents(value);

            var port = value as IInterfaceSerialControl;
            if (port != null)
            {
                port.ErrorReceived -= serialErrorReceivedEventHandler;
                port.PinChanged -= serialPinChangedEventHandler;
            }
        }

        /// <summary>
        /// Relays seven serial setting names and returns before the base sees them. Null events and
        /// empty names are dropped, and any other name, including DtrEnable and RtsEnable, goes to
        /// the base handler.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = className + "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            if (e == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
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
            }

            base.HandleInterfacePortPropertyChanged(sender, e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Besides the base comparison, both sides must be TristarSerialDevice with identical baud
        /// rate, connect timeout, data bits, handshake, parity, port name and stop bits. PortName
        /// uses ordinal, case-sensitive string equality, so COM3 and com3 differ.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            string methodName = className + "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);

            if (!base.Equals(a, b))
            {
                return false;
            }

            var StA = a as TristarSerialDevice;
            var StB = b as TristarSerialDevice;

            if ((StA == null || StB == null))
            {
                return false;
            }

            if (StA.BaudRate != StB.BaudRate)
            {
                return false;
            }
            if (StA.ConnectTimeout != StB.ConnectTimeout)
            {
                return false;
            }
            if (StA.DataBits != StB.DataBits)
            {
                return false;
            }
            if (StA.Handshake != StB.Handshake)
            {
                return false;
            }
            if (StA.Parity != StB.Parity)
            {
                return false;
            }
            if (StA.PortName != StB.PortName)
            {
                return false;
            }
            if (StA.StopBits != StB.StopBits)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both serial event handlers only record a trace entry and change no device state; the
        /// error handler traces with Warning type but at verbose level.
        /// </summary>
        private void serialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            string methodName = className + "::serialPort_PinChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_LEVEL_VERBOSE, methodName);
        }

        private void serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            string methodName = className + "::serialPort_ErrorReceived";
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_LEVEL_VERBOSE, methodName);
        }

        #endregion

        #endregion
    }
}
