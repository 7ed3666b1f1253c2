using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// Laser device controller handles commands and communication
    /// with laser device through a serial interface.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot(TelvotecLaserSerialDevice.className)]
    public class TelvotecLaserSerialDevice : TelvotecLaserDevice, ILaserSerialDevice
    {
        /// <summary>
        /// Used as the XML root name, as the end element name for XML reads and as the prefix of
        /// every trace message, so renaming it changes both the serialized form and the logs.
        /// </summary>
        public const string className = "TelvotecLaserSerialDevice";
        public const int DEFAULT_BAUD_RATE = 9600;
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        ////////////////////////////////////////////////////////////////
        #region -- Constructors -- ///////////////////////////////////
        ////////////////////////////////////////////////////////////////

        /// <summary>
        /// Serial Laser constructor.
        /// </summary>
        public TelvotecLaserSerialDevice()
            : base()
        {
            string strMethod = "::TelvotecLaserSerialDevice";
            // Entry trace only. Property setup happens in InitializeProperties, which the base
            // constructor is expected to drive.
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Trace.TRACE_EVENT_ID.ENTER_METHOD, className + strMethod);
        }

        #endregion
        ////////////////////////////////////////////////////////////////
        #region -- Properties -- /////////////////////////////////////
        ////////////////////////////////////////////////////////////////

        /// <summary>
        /// Returns the serial port being operated on.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSerialControl SerialPort
        {
            // Null whenever InterfacePort is unset or is not a serial control. Every property
            // below then falls back to a sentinel on read (-1, None or an empty string), and its
            // setter silently does nothing.
            get { return InterfacePort as IInterfaceSerialControl; }
        }

        /// <summary>
        /// Gets or sets the baud rate for the serial port.
        /// </summary>
        [XmlIgnore]
        public int BaudRate
        {
            get
            {
                // -1 marks "no serial port", so callers can tell it apart from a real baud rate.
                if (this.SerialPort == null)
                    return -1;
                return this.SerialPort.BaudRate;
            }
            set
            {
                if (this.SerialPort == null)
                    return;
                this.SerialPort.BaudRate = value;
            }
        }

        /// <summary>
        /// Gets or sets the connection timeout in milliseconds for the serial port.
        /// </summary>
        [XmlIgnore]
        public int ConnectTimeout
        {
            get
            {
                if (this.SerialPort == null)
                    return -1;
                return this.SerialPort.ConnectTimeout;
            }
            set
            {
                if (this.SerialPort == null)
                    return;
                this.SerialPort.ConnectTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of data bits for the serial port.
        /// </summary>
        [XmlIgnore]
        public int DataBits
        {
            get
            {
                if (this.SerialPort == null)
                    return -1;
                return this.SerialPort.DataBits;
            }
            set
            {
                if (this.SerialPort == null)
                    return;
                this.SerialPort.DataBits = value;
            }
        }

        /// <summary>
        /// Gets or sets the handshake for the serial port.
        /// </summary>
        [XmlIgnore]
        public Handshake Handshake
        {
            get
            {
                if (this.SerialPort == null)
                    return Handshake.None;
                return this.SerialPort.Handshake;
            }
            set
            {
                if (this.SerialPort == null)
                    return;
                this.SerialPort.Handshake = value;
            }
        }

        /// <summary>
        /// Gets or sets the parity for the serial port.
        /// </summary>
        [XmlIgnore]
        public Parity Parity
        {
            get
            {
                if (this.SerialPort == null)
                    return Parity.None;
                return this.SerialPort.Parity;
            }
            set
            {
                if (this.SerialPort == null)
                    return;
                this.SerialPort.Parity = value;
            }
        }

        /// <summary>
        /// Gets or sets the port name for the serial port.
        /// </summary>
        [XmlIgnore]
        public string PortName
        {
            get
            {
                if (this.SerialPort == null)
                    return string.Empty;
                return this.SerialPort.PortName;
            }
            set
            {
                if (this.SerialPort == null)
                    return;
                this.SerialPort.PortName = value;
            }
        }

        /// <summary>
        /// Gets or sets the stop bits for the serial port.
        /// </summary>
        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                // StopBits.None is returned here rather than the One default, so a missing port
                // reads differently from a configured one.
                if (this.SerialPort == null)
                    return StopBits.None;
                return this.SerialPort.StopBits;
            }
            set
            {
                if (this.SerialPort == null)
                    return;
                this.SerialPort.StopBits = value;
            }
        }

        #endregion
        ////////////////////////////////////////////////////////////////
        #region -- Public Methods -- /////////////////////////////////
        ////////////////////////////////////////////////////////////////

        /// <summary>
        /// Connects to the Laser.
        /// </summary>
        /// <param name="portName">The name of the port to connect to.</param>
        /// <param name="baudRate">The baud rate for the serial communications.</param>
        public virtual void Connect(string portName, int baudRate)
        {
            string strMethod = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Trace.TRACE_EVENT_ID.ENTER_METHOD, className + strMethod);
            // The port must exist and must not already be connected. Both checks run before the
            // state changes, so a rejected call leaves ConnectionState untouched.
            if (this.SerialPort == null)
                throw new NullReferenceException(className + strMethod + ": SerialPort == null");
            if (this.SerialPort.Connected == true)
                throw new InvalidOperationException(className + strMethod + ": SerialPort.Connected == true");

            // set the new connection state
            this.ConnectionState = ConnectionStateType.Connecting;
            // A null property name tells listeners that all properties may have changed, so
            // bindings refresh for the Connecting state.
            this.OnPropertyChanged(null);
            try
            {   // try to connect
                this.SerialPort.Connect(portName, baudRate);
                // if connected set new connection state
                if (this.SerialPort.Connected == true)
                {
                    // If Connect returns without an exception but the port still reports not
                    // connected, the state stays Connecting.
                    this.ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {   // set new state on failed connect
                // Any failure marks the device Cannot_Connect before the exception propagates to
                // the caller.
                this.ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// Load option settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string strMethod = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information,
                (int)Trace.TRACE_EVENT_ID.LOAD_SETTINGS, className + strMethod);
            try
            {   // read configuration file
                base.LoadOptionSettings();
                // Runs after the base settings load. If the base call throws, the timeout is not
                // applied and the default stays in place. Errors are only logged, never rethrown,
                // so initialization always completes.
                this.ConnectTimeout = DataManager.Instance.SettingDefaultLaserSocketTimeout;
            }
            catch (Exception ex)
            {   // log error
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Trace.TRACE_EVENT_ID.CATCH_EXCEPTION,
                    className + strMethod + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the object as a string.
        /// </summary>
        /// <returns>A string representing the object.</returns>
        public override string ToString()
        {
            string strMethod = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Trace.TRACE_EVENT_ID.ENTER_METHOD, className + strMethod);
            // Appends the serial settings in a fixed order after the base text, for example
            // "...,COM1,9600,8,None,One,None" for port, baud, data bits, handshake, stop bits and
            // parity.
            return base.ToString()
                + "," + this.PortName
                + "," + this.BaudRate.ToString()
                + "," + this.DataBits.ToString()
                + "," + this.Handshake.ToString()
                + "," + this.StopBits.ToString()
                + "," + this.Parity.ToString();
        }

        #endregion
        ////////////////////////////////////////////////////////////////
        #region -- Protected Methods -- /////////////////////////////////
        ////////////////////////////////////////////////////////////////

        /// <summary>
        /// Initialize class properties to default and or base values.
        /// </summary>
        protected override void InitializeProperties()
        {
            string strMethod = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Trace.TRACE_EVENT_ID.ENTER_METHOD, className + strMethod);

            // call parent initialize properties
            base.InitializeProperties();
            // The port must exist and not be disposed before the serial defaults are assigned.
            // Otherwise every setter below would be a no-op and the defaults would be lost.
            if ((this.InterfacePort == null) || (this.InterfacePort.Disposed == true))
                this.InterfacePort = new InterfaceSerialControl();
            // set interface port type to serial
            this.InterfacePortType = InterfacePortTypes.serial_interface;

            // override default description
            this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // initialize serial port values
            this.BaudRate = DEFAULT_BAUD_RATE;
            // This default only holds until LoadOptionSettings runs at the end of initialization
            // and replaces it with the configured laser socket timeout.
            this.ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            this.DataBits = DEFAULT_DATA_BITS;
            this.Handshake = DEFAULT_HANDSHAKE;
            this.Parity = DEFAULT_PARITY;
            this.StopBits = DEFAULT_STOP_BITS;
            // XML read
            this.ReadXmlEndElementName = className;
            // option settings
            this.LoadOptionSettings();
        }

        /// <summary>
        /// Handle serial port property changed.
        /// </summary>
        /// <param name="sender">Sender issuing change.</param>
        /// <param name="e">Property arguments.</param>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string strMethod = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Trace.TRACE_EVENT_ID.ENTER_METHOD, className + strMethod);
            // Notifications without a property name carry nothing to forward and are ignored.
            if (e == null)
                return;
            if (string.IsNullOrEmpty(e.PropertyName) == true)
                return;

            // interface port may have been changed out
            // exclusion list does not contain Port so make
            // sure we copy the Port settings
            switch (e.PropertyName)
            {
                // Each serial setting is re-raised under the same name, so listeners bound to the
                // device see changes made directly on the port. Names not listed here go to the
                // base handler.
                case "BaudRate":
                    this.OnPropertyChanged("BaudRate");
                    break;
                case "ConnectTimeout":
                    this.OnPropertyChanged("ConnectTimeout");
                    break;
                case "DataBits":
                    this.OnPropertyChanged("DataBits");
                    break;
                case "Handshake":
                    this.OnPropertyChanged("Handshake");
                    break;
                case "Parity":
                    this.OnPropertyChanged("Parity");
                    break;
                case "PortName":
                    this.OnPropertyChanged("PortName");
                    break;
                case "StopBits":
                    this.OnPropertyChanged("StopBits");
                    break;
                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Returns whether the current instance of a device
        /// is equal to another devices settings.
        /// </summary>
        /// <param name="a">First opject to compare.</param>
        /// <param name="b">Second object to comare.</param>
        /// <returns>Returns true if the settings are equal.</returns>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            string strMethod = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                (int)Trace.TRACE_EVENT_ID.ENTER_METHOD, className + strMethod);
            // Base settings are compared first. Both objects must also be serial laser devices, so
            // comparing against any other device type gives false.
            if (base.Equals(a, b) == false)
                return false;
            TelvotecLaserSerialDevice fromA = a as TelvotecLaserSerialDevice;
            TelvotecLaserSerialDevice fromB = b as TelvotecLaserSerialDevice;
            if ((fromA == null) || (fromB == null))
                return false;
            // test for serial port equality: port name, baud rate, data bits, parity, stop bits and handshake
            if (fromA.BaudRate != fromB.BaudRate)
                return false;
            // The connect timeout counts toward equality too, so two devices on the same port with
            // different timeouts are not equal.
            if (fromA.ConnectTimeout != fromB.ConnectTimeout)
                return false;
            if (fromA.DataBits != fromB.DataBits)
                return false;
            if (fromA.Handshake != fromB.Handshake)
                return false;
            if (fromA.Parity != fromB.Parity)
                return false;
            // String inequality is ordinal and case-sensitive, so "COM1" and "com1" count as
            // different ports.
            if (fromA.PortName != fromB.PortName)
                return false;
            if (fromA.StopBits != fromB.StopBits)
                return false;
            return true;
        }

        #endregion
    }
}
