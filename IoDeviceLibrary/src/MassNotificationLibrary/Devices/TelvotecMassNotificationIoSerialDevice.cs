/*
 * Drives a mass notification I/O device over a serial link by adapting the shared I/O device base
 * to a serial port interface. The serial settings are not stored here: each property reads or
 * writes through InterfacePort when it is a serial control, and falls back to a sentinel value
 * otherwise. InitializeProperties must run before the settings mean anything, since it creates the
 * port, applies defaults and then loads option settings that replace the connect timeout. Once
 * connected, each status timer tick queues an I/O values poll command unless a device reset is
 * under way, and serial setting changes on the port are relayed to this object's listeners.
 */
namespace MassNotificationLibrary.Devices
{
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using System.IO.Ports;
    using System.Timers;
    using Microsoft.CSharp;
    using CommonLibrary;
    using CommonLibrary.Devices;
    using CommonLibrary.Protocol.JSON;
    using CommonLibrary.IO;

    /// <summary>
    /// Not exposed to COM; adds serial port settings and connection handling to the base I/O
    /// device, and equality between two instances includes every serial setting.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecMassNotificationIoSerialDevice : TelvotecMassNotificationIoDevice, ISerialDevice
    {
        /// <summary>
        /// Prefix for every trace message in this class; also used as the XML end element name, so
        /// renaming it changes which serialized element ends a read.
        /// </summary>
        public const string className = "TelvotecMassNotificationIoSerialDevice";
        // defaults taken from the Barix Exstreamer_110_User_manual_V1.2.pdf defaults
        public const int DEFAULT_BAUD_RATE = 19200;
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        /// <summary>
        /// Applied by InitializeProperties but then replaced by LoadOptionSettings with the data
        /// manager's default socket timeout, unless that load fails.
        /// </summary>
        private const int DEFAULT_CONNECT_TIMEOUT = 3000;
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #region Properties

        /// <summary>
        /// Null whenever InterfacePort is missing or is not a serial control; every property below
        /// checks for that instead of throwing.
        /// </summary>
        protected IInterfaceSerialControl SerialPort
        {
            get { return InterfacePort as IInterfaceSerialControl; }
        }

        public int BaudRate
        {
            // Returns -1 when there is no serial port, and the setter then drops the value
            // silently, so settings made before the port exists are lost.
            get { return (SerialPort == null) ? -1 : SerialPort.BaudRate; }
            set { if (SerialPort != null) SerialPort.BaudRate = value; }
        }

        /// <summary>
        /// Gets or sets the amount of time a client should wait for the server to respond
        /// </summary>
        public int ConnectTimeout
        {
            get { return (SerialPort == null) ? -1 : SerialPort.ConnectTimeout; }
            set { if (SerialPort != null) SerialPort.ConnectTimeout = value; }
        }

        public int DataBits
        {
            get { return (SerialPort == null) ? -1 : SerialPort.DataBits; }
            set { if (SerialPort != null) SerialPort.DataBits = value; }
        }

        public Handshake Handshake
        {
            get { return (SerialPort == null) ? Handshake.None : SerialPort.Handshake; }
            set { if (SerialPort != null) SerialPort.Handshake = value; }
        }

        public Parity Parity
        {
            get { return (SerialPort == null) ? Parity.None : SerialPort.Parity; }
            set { if (SerialPort != null) SerialPort.Parity = value; }
        }

        public string PortName
        {
            get { return (SerialPort == null) ? string.Empty : SerialPort.PortName; }
            set { if (SerialPort != null) SerialPort.PortName = value; }
        }

        public StopBits StopBits
        {
            // Uses StopBits.None as the no-port value, which differs from the StopBits.One default
            // applied in InitializeProperties.
            get { return (SerialPort == null) ? StopBits.None : SerialPort.StopBits; }
            set { if (SerialPort != null) SerialPort.StopBits = value; }
        }

        #endregion // Properties

        #region Constructors / Destructor

        public TelvotecMassNotificationIoSerialDevice()
        {
            string TAG = "::TelvotecMassNotificationIoSerialDevice";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Events.ClassConstructor, className + TAG);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initiates a connection
        /// </summary>
        public virtual void Connect(string portName, int baudRate)
        {
            string TAG = "::Connect(String, int)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Events.MethodCall, className + TAG);

            // Both checks run before any state change, so a missing or already connected port
            // leaves ConnectionState untouched.
            if (SerialPort == null)
            {
                throw new NullReferenceException(className + TAG + ": SerialPort == null");
            }

            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + TAG + ": SerialPort.Connected == true");
            }

            // Connecting is announced with a null property name before the port is asked to
            // connect.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged(null);

            try
            {
                SerialPort.Connect(portName, baudRate);
                // State becomes Connected only if the port confirms it after the call returns.
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (System.Exception ex)
            {
                // A failing port call marks the device Cannot_Connect and passes the exception on
                // to the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        public override void LoadOptionSettings()
        {
            string TAG = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.Events.MethodCall, className + TAG);

            try
            {
                base.LoadOptionSettings();

                // Runs only if the base load succeeds; any exception from either step is logged
                // and swallowed, so the timeout then keeps its earlier value.
                ConnectTimeout = MassNotificationLibrary.DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.Events.Trap, className + TAG + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            string TAG = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Events.MethodCall, className + TAG);

            // Example with the defaults: the base text followed by ",<port
            // name>,19200,8,None,One,None". Stop bits come before parity here, unlike the property
            // order.
            return base.ToString() + "," + this.PortName + ","
                + this.BaudRate.ToString() + ","
                + this.DataBits.ToString() + ","
                + this.Handshake.ToString() + ","
                + this.StopBits.ToString() + ","
                + this.Parity.ToString()
                ;
        }

        #endregion

        #region Protected Methods

        protected override void InitializeProperties()
        {
            string TAG = "::InitializeProperties";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonLibrary.Debugging.Events.MethodCall, className + TAG);

            // Port type and description are set before the base initializer runs, so the base sees
            // the serial values.
            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            base.InitializeProperties();

            // Create the serial port interface
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                // A port is created only when none exists or the old one was disposed, so a live
                // port is reused, though the defaults below still overwrite its settings.
                InterfacePort = new InterfaceSerialControl();
            }

            // Set BarixExstreamer default setting values
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;

            // Override the base values with the serial device ones
            this.ReadXmlEndElementName = className;

            // Runs last so the configured timeout replaces DEFAULT_CONNECT_TIMEOUT.
            LoadOptionSettings();
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string TAG = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Events.MethodCall, className + TAG);

            // Null or unnamed events are dropped here and never reach the base handler.
            if (e == null)
                return;

            if (String.IsNullOrEmpty(e.PropertyName))
                return;

            // Each serial setting change on the port is re-raised under the same name, since this
            // object's properties read straight from the port; any other name goes to the base
            // handler.
            switch (e.PropertyName)
            {
                case "BaudRate":
                    OnPropertyChanged("BaudRate");
                    break;

                case "ConnectTimeout":
                    OnPropertyChanged("ConnectTimeout");
                    break;

                case "DataBits":
                    OnPropertyChanged("DataBits");
                    break;

                case "Handshake":
                    OnPropertyChanged("Handshake");
                    break;

                case "Parity":
                    OnPropertyChanged("Parity");
                    break;

                case "PortName":
                    OnPropertyChanged("PortName");
                    break;

                case "StopBits":
                    OnPropertyChanged("StopBits");
                    break;

                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Serial status timer polling the device I/O values.
        /// </summary>
        /// <param name="e"></param>
        protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string TAG = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Events.MethodCall, className + TAG);
            // The base handler runs first on every tick, before the connection and reset checks.
            base.HandleStatusTimerElapsed(e);

            // Not being connected is only logged; the poll below is still queued.
            if (NotConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.Events.Problem, className + TAG + ": NotConnected");
            }

            if (DeviceResetInProgress)
            {
                return;
            }

            // Queues one I/O values command on each tick that gets past the reset check.
            AddCommandToTransmitQueue(new IoDeviceLibrary.Protocol.Barix.Commands.IoValues());
        }

        /// <summary>
        /// Determines whether two objects have the same basic property settings
        /// </summary>
        /// <param name="a">An _object instance being compared for equality</param>
        /// <param name="b">Another object instance being compared for equality</param>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            string TAG = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.Events.MethodCall, className + TAG);

            // Quick check the base classes
            if (!base.Equals(a, b))
                return false;

            // Safely cast the objects to the serial device type
            TelvotecMassNotificationIoSerialDevice ase = a as TelvotecMassNotificationIoSerialDevice;
            TelvotecMassNotificationIoSerialDevice bse = b as TelvotecMassNotificationIoSerialDevice;

            // Exit if either are not of the serial device type or are null
            if (ase == null || bse == null)
                return false;

            // Check the class members
            if (ase.BaudRate != bse.BaudRate)
                return false;

            if (ase.ConnectTimeout != bse.ConnectTimeout)
                return false;

            if (ase.DataBits != bse.DataBits)
                return false;

            if (ase.Handshake != bse.Handshake)
                return false;

            if (ase.Parity != bse.Parity)
                return false;

            if (ase.PortName != bse.PortName)
                return false;

            if (ase.StopBits != bse.StopBits)
                return false;

            return true;
        }

        #endregion
    }
}
