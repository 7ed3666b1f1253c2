/*
 * Models a serial-attached device whose line settings are held by an interface port that must be a
 * serial control. Each setting reads through SerialPort, returns a fallback and drops writes when
 * that port is missing or of another kind. InitializeProperties creates the serial port if needed,
 * applies constant line defaults and then calls LoadOptionSettings, which replaces the connect
 * timeout with a configured value. Connect moves ConnectionState to Connecting and then to
 * Connected or Cannot_Connect around the port's own Connect. Port change notices are re-raised
 * under the same names, and Equals adds seven line settings to the base comparison.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;

namespace SpotlightLibrary.Devices
{
    [XmlRoot("MaxaBeamSerialDevice")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MaxaBeamSerialDevice : MaxaBeamDevice, ISpotlightSerialDevice
    {
        public new const String className = "MaxaBeamSerialDevice";

        public const int DEFAULT_BAUD_RATE = 9600;
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;

        /// <summary>
        /// Assigned in InitializeProperties, then replaced in LoadOptionSettings by the configured
        /// socket timeout setting, unless the base load throws first.
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Uses an as-cast, so it is null when InterfacePort is missing or is not a serial control.
        /// Each setting below checks it.
        /// </summary>
        [XmlIgnore()]
        protected IInterfaceSerialControl SerialPort { [DebuggerStepThrough()] get { return InterfacePort as IInterfaceSerialControl; } }

        /// <summary>
        /// Returns -1 when there is no serial port, so callers can tell that case from a real rate.
        /// Writes are dropped.
        /// </summary>
        [XmlIgnore()]
        public int BaudRate
        {
            [DebuggerStepThrough()]
            get
            {
                if (SerialPort == null)
                    return -1;
                return SerialPort.BaudRate;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.BaudRate = value;
            }
        }

        /// <summary>
        /// Returns -1 when there is no serial port, and writes are dropped.
        /// </summary>
        [XmlIgnore()]
        public int ConnectTimeout
        {
            [DebuggerStepThrough()]
            get
            {
                if (SerialPort == null)
                    return -1;
                return SerialPort.ConnectTimeout;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.ConnectTimeout = value;
            }
        }

        /// <summary>
        /// Returns -1 when there is no serial port, and writes are dropped.
        /// </summary>
        [XmlIgnore()]
        public int DataBits
        {
            [DebuggerStepThrough()]
            get
            {
                if (SerialPort == null)
                    return -1;
                return SerialPort.DataBits;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.DataBits = value;
            }
        }

        /// <summary>
        /// Falls back to Handshake.None, which is also a valid setting, so a missing port cannot be
        /// told apart from no handshaking.
        /// </summary>
        [XmlIgnore()]
        public Handshake Handshake
        {
            [DebuggerStepThrough()]
            get
            {
                if (SerialPort == null)
                    return Handshake.None;
                return SerialPort.Handshake;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.Handshake = value;
            }
        }

        /// <summary>
        /// Falls back to Parity.None, which is also the default setting, so a missing port looks
        /// like no parity.
        /// </summary>
        [XmlIgnore()]
        public Parity Parity
        {
            [DebuggerStepThrough()]
            get
            {
                if (SerialPort == null)
                    return Parity.None;
                return SerialPort.Parity;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.Parity = value;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no serial port. InitializeProperties never assigns
        /// it, so any name comes from the port or a caller.
        /// </summary>
        [XmlIgnore()]
        public string PortName
        {
            [DebuggerStepThrough()]
            get
            {
                if (SerialPort == null)
                    return string.Empty;
                return SerialPort.PortName;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.PortName = value;
            }
        }

        /// <summary>
        /// Falls back to StopBits.None rather than DEFAULT_STOP_BITS, so a missing port is visible
        /// here.
        /// </summary>
        [XmlIgnore()]
        public StopBits StopBits
        {
            [DebuggerStepThrough()]
            get
            {
                if (SerialPort == null)
                    return StopBits.None;
                return SerialPort.StopBits;
            }
            [DebuggerStepThrough()]
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.StopBits = value;
            }
        }

        [DebuggerStepThrough()]
        public MaxaBeamSerialDevice()
            : base()
        {
            const String _procName = "::" + "MaxaBeamSerialDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);
        }

        [DebuggerStepThrough()]
        public virtual void Connect(String portName, int baudRate)
        {
            const String _procName = "::" + "Connect(String, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // A missing or non-serial port throws here, unlike the setters, which ignore it.
            if (SerialPort == null)
            {
                throw new NullReferenceException(className + _procName + ": SerialPort == null");
            }

            // Connecting a port that is already open is refused before ConnectionState changes.
            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + _procName + ": SerialPort.Connected == true");
            }

            // Connecting is published with a null property name before the attempt.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged(null);
            try
            {
                SerialPort.Connect(portName, baudRate);
                // Connected is set only if the port reports it. Otherwise the state remains
                // Connecting.
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // A failure marks the device Cannot_Connect and the exception is passed on to the
                // caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        [DebuggerStepThrough()]
        public override void LoadOptionSettings()
        {
            const String _procName = "::" + "LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + _procName);

            try
            {
                // If the base load throws, ConnectTimeout stays at DEFAULT_CONNECT_TIMEOUT. Errors
                // are traced and not rethrown.
                base.LoadOptionSettings();

                // Settings - Product Specific
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + _procName + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            const String _procName = "::" + "ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Appends port name, baud rate, data bits, handshake, stop bits and parity to the base
            // text, in that order. For example, with an empty port name and the default settings
            // the tail reads ",,9600,8,None,One,None".
            return base.ToString() + "," + PortName + "," + BaudRate.ToString() + "," + DataBits.ToString()
                + "," + Handshake.ToString() + "," + StopBits.ToString() + "," + Parity.ToString();
        }

        [DebuggerStepThrough()]
        protected override void InitializeProperties()
        {
            const String _procName = "::" + "InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            base.InitializeProperties();

            // A disposed port is replaced as well as a missing one. It must exist before the
            // setters below, which otherwise do nothing.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }

            // Constants are assigned first and LoadOptionSettings runs last, so configuration
            // overrides only ConnectTimeout. PortName is not set here.
            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            ReadXmlEndElementName = className;

            LoadOptionSettings();
        }

        /// <summary>
        /// Handles mapping InterfacePort property changed events to new events and to use from within this Interface.
        /// </summary>
        /// <param name="sender">Object that called their PropertyChanged event.</param>
        /// <param name="e">PropertyChangedEventArgs to indentify which properties have changed.</param>
        [DebuggerStepThrough()]
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string procName = "::" + "HandleInterfacePortPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + procName);

            // Events with no arguments or no property name are dropped and never reach the base
            // handler.
            if (e == null) { return; }
            if (string.IsNullOrEmpty(e.PropertyName)) { return; }

            string propertyName = e.PropertyName;

            // Property - Specific
            switch (propertyName)
            {
                // Serial settings are re-raised under the same names. Any other name goes to the
                // base handler.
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
                    // Fall through to handle property changes in other classes.
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }

            return;
        }

        /// <summary>
        /// Compares passed DeviceDescription to this to see if they are equal.
        /// </summary>
        /// <param name="a">Device Description to use in the comparison.</param>
        /// <param name="b">Device Description to compare 'a' to.  Usually 'this' Device Description.</param>
        /// <returns>True if the Device Descriptions are equal.</returns>
        [DebuggerStepThrough()]
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const String _procName = "::" + "Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + _procName);

            // Call real base.
            bool baseEquals = base.Equals(a, b);
            // A mismatch in the base comparison ends the check before the type tests.
            if (baseEquals == false)
            {
                return false;
            }

            // Test additional properties in this class
            MaxaBeamSerialDevice myA = a as MaxaBeamSerialDevice;
            // Both arguments must be this class, otherwise the result is false. The seven settings
            // are then compared in turn, the first difference returns false, and PortName uses
            // case-sensitive string equality.
            MaxaBeamSerialDevice myB = b as MaxaBeamSerialDevice;
            // Perform value comparisons
            if ((myA == null) || (myB == null))
            {
                return false;
            }
            else if (myA.BaudRate != myB.BaudRate)
            {
                return false;
            }
            else if (myA.ConnectTimeout != myB.ConnectTimeout)
            {
                return false;
            }
            else if (myA.DataBits != myB.DataBits)
            {
                return false;
            }
            else if (myA.Handshake != myB.Handshake)
            {
                return false;
            }
            else if (myA.Parity != myB.Parity)
            {
                return false;
            }
            else if (myA.PortName != myB.PortName)
            {
                return false;
            }
            else if (myA.StopBits != myB.StopBits)
            {
                return false;
            }
            else // All values match.
            {
                return true;
            }
        }
    }
}
