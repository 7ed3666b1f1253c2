/*
 * Serial-port variant of the inverter device, where every serial setting lives on the interface
 * port rather than in this class. The public properties pass reads and writes through to the port.
 * InitializeProperties attaches a new serial port control when the current one is missing or
 * disposed, then writes the default settings through those properties. Connect checks the port,
 * moves ConnectionState through Connecting to Connected or Cannot_Connect, and lets the port do
 * the opening. Change notifications from the port are re-raised under the same setting names, and
 * Equals extends the base comparison with all seven serial settings.
 */
using System;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using System.Windows;
using System.IO.Ports;
using System.ComponentModel;
using System.Diagnostics;
using static IoDeviceLibrary.Devices.Device;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol.JSON;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// MeanwellInverterDevice utilizing a serial port for communications.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot("MeanwellInverterSerialDevice")]
    public class MeanwellInverterSerialDevice : MeanwellInverterDevice, CommonLibrary.Devices.ISerialControlDevice
    {
        /// <summary>
        /// Name of class
        /// </summary>
        public new const string className = "MeanwellInverterSerialDevice";

        /// <summary>
        /// Default BaudRate for serial communications device
        /// </summary>
        public new const int DEFAULT_BAUD_RATE = 9600;
        /// <summary>
        /// Default DataBits for communications device (8).
        /// </summary>
        public new const int DEFAULT_DATA_BITS = 8;
        /// <summary>
        /// Default Handshake setting for communications device (None).
        /// </summary>
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        /// <summary>
        /// Default Parity setting for communications device (None).
        /// </summary>
        public const Parity DEFAULT_PARITY = Parity.None;
        /// <summary>
        /// Default StopBits setting for communications device (One)
        /// </summary>
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        /// <summary>
        /// Default Connect Timeout
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;
        /// <summary>
        /// Default Send Buffer Size
        /// </summary>
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        // returns a ubiquitous serial port
        /// <summary>
        /// Returns the InterfacePort as an IInterfaceSerialControl
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSerialControl SerialPort { get { return InterfacePort as IInterfaceSerialControl; } }

        /// <summary>
        /// BaudRate for the communications interface port.
        /// </summary>
        [XmlIgnore]
        public int BaudRate
        {
            // The `as` cast in SerialPort yields null both when InterfacePort is null and when it
            // is not a serial control. In either case the getter returns -1 and the setter
            // silently drops the value.
            get { if (SerialPort == null) return -1; return SerialPort.BaudRate; }
            set { if (SerialPort == null) return; SerialPort.BaudRate = value; }
        }

        /// <summary>
        /// Connection timeout in milliseconds.
        /// </summary>
        [XmlIgnore]
        public int ConnectTimeout
        {
            // Same pass-through pattern: -1 marks a missing serial port, and writes are discarded
            // without one.
            get { if (SerialPort == null) return -1; return SerialPort.ConnectTimeout; }
            set { if (SerialPort == null) return; SerialPort.ConnectTimeout = value; }
        }

        /// <summary>
        /// Data Bits for the communications interface port.
        /// </summary>
        [XmlIgnore]
        public int DataBits
        {
            // -1 means no serial port is attached, and a value set with no port is lost rather
            // than kept for later.
            get { if (SerialPort == null) return -1; return SerialPort.DataBits; }
            set { if (SerialPort == null) return; SerialPort.DataBits = value; }
        }

        /// <summary>
        /// Handshake for the communications interface port.
        /// </summary>
        [XmlIgnore]
        public Handshake Handshake
        {
            // Without a port this returns None, which cannot be told apart from a port really
            // configured with no handshake.
            get { if (SerialPort == null) return Handshake.None; return SerialPort.Handshake; }
            set { if (SerialPort == null) return; SerialPort.Handshake = value; }
        }

        /// <summary>
        /// Parity for the communications interface port.
        /// </summary>
        [XmlIgnore]
        public Parity Parity
        {
            // Without a port this returns None, the same value as the default parity, so the two
            // cases look identical.
            get { if (SerialPort == null) return Parity.None; return SerialPort.Parity; }
            set { if (SerialPort == null) return; SerialPort.Parity = value; }
        }

        /// <summary>
        /// Port Name for the communications interface port.
        /// </summary>
        [XmlIgnore]
        public string PortName
        {
            // An empty string stands for "no serial port" here, not for an unnamed port.
            get { if (SerialPort == null) return string.Empty; return SerialPort.PortName; }
            set { if (SerialPort == null) return; SerialPort.PortName = value; }
        }

        /// <summary>
        /// Stop Bits for the communications interface port.
        /// </summary>
        [XmlIgnore]
        public StopBits StopBits
        {
            // Without a port this returns StopBits.None, which differs from the default One, so a
            // detached device reports None.
            get { if (SerialPort == null) return StopBits.None; return SerialPort.StopBits; }
            set { if (SerialPort == null) return; SerialPort.StopBits = value; }
        }

        /// <summary>
        /// Default MeanwellInverterSerialDevice Constructor
        /// </summary>
        public MeanwellInverterSerialDevice()
            : base()
        {
            const string MethodBaseName = "::MeanwellInverterSerialDevice";
            // Traces construction only; all property setup happens in InitializeProperties.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Devices.Device.DEBUG_CONSTRUCTORS_EVENT_ID, MeanwellInverterSerialDevice.className + MethodBaseName);
        }

        /// <summary>
        /// Connect the device.
        /// </summary>
        public virtual new void Connect(string portName, int baudRate)
        {
            const string MethodBaseName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Devices.Device.DEBUG_CONSTRUCTORS_EVENT_ID, MeanwellInverterSerialDevice.className + MethodBaseName);

            // SerialPort is null when InterfacePort is unset or is not a serial control, so the
            // explicit throw names the cause.
            if (SerialPort == null)
                throw new NullReferenceException(MeanwellInverterSerialDevice.className + MethodBaseName + ": SerialPort == null");
            // A second connect while connected is refused before ConnectionState is touched, so
            // the current state survives.
            if (SerialPort.Connected == true)
                throw new InvalidOperationException(MeanwellInverterSerialDevice.className + MethodBaseName + ": SerialPort.Connected == true");

            // connect the port
            ConnectionState = ConnectionStateType.Connecting;
            // Raises a change notification with no property name after the state moves to
            // Connecting.
            OnPropertyChanged(null);

            try
            {
                // The port receives the name and rate passed in here, not necessarily the values
                // in PortName and BaudRate.
                SerialPort.Connect(portName, baudRate);
                // If the port call returns without throwing but reports not connected,
                // ConnectionState is left at Connecting.
                if (SerialPort.Connected == true)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
                return;
            }
            catch (Exception E)
            {
                // Any exception from the port marks the device Cannot_Connect before the exception
                // is thrown on to the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw E;
            }
        }

        /// <summary>
        /// Load settings that require additional planning outside of the constructor
        /// to complete the OptionSettings class.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string MethodBaseName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, DEBUG_INFORMATION_EVENT_ID, MeanwellInverterSerialDevice.className + MethodBaseName);
            // Failures in the base loading are traced and swallowed, so the InitializeProperties
            // call that ends with this method still completes.
            try
            {
                base.LoadOptionSettings();
                return;
            }
            catch (Exception e)
            {
                // The full exception text goes to the error trace because nothing is rethrown.
                Debugging.TRACE_EVENT(TraceEventType.Error, DEBUG_ERROR_EVENT_ID, MeanwellInverterSerialDevice.className + MethodBaseName + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <summary>
        /// Overridden ToString method
        /// </summary>
        /// <returns>A detailed string.</returns>
        public override string ToString()
        {
            const string MethodBaseName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Devices.Device.DEBUG_CONSTRUCTORS_EVENT_ID, MeanwellInverterSerialDevice.className + MethodBaseName);

            // Appends port name, baud rate, data bits, handshake, stop bits and parity to the base
            // text, comma separated. With no serial port attached the suffix reads
            // ",,-1,-1,None,None,None", from the sentinel values of the getters.
            return base.ToString() + "," +
                 PortName + "," +
                         BaudRate.ToString() + "," +
                         DataBits.ToString() + "," +
                         Handshake.ToString() + "," +
                         StopBits.ToString() + "," +
                         Parity.ToString();
        }


        protected override void InitializeProperties()
        {
            const string MethodBaseName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DEBUG_CONSTRUCTORS_EVENT_ID, className + MethodBaseName);

            // Base initialization runs first so the serial-specific values below override whatever
            // it set.
            base.InitializeProperties();

            // override the base InterfacePort
            if (InterfacePort == null || InterfacePort.Disposed)
                InterfacePort = new InterfaceSerialControl();
            
            // initialize properties
            InterfacePortType = InterfacePortTypes.serial_interface;
            // The serial defaults that follow go through the pass-through properties, so they land
            // on the port object assigned just above.
            DeviceDescription = MeanwellInverterSerialDevice.DEFAULT_DEVICE_DESCRIPTION;
            // 9600 baud, 8 data bits, no handshake, no parity and one stop bit form the default
            // line setup.
            BaudRate = MeanwellInverterSerialDevice.DEFAULT_BAUD_RATE;
            ConnectTimeout = MeanwellInverterSerialDevice.DEFAULT_CONNECT_TIMEOUT;
            DataBits = MeanwellInverterSerialDevice.DEFAULT_DATA_BITS;
            Handshake = MeanwellInverterSerialDevice.DEFAULT_HANDSHAKE;
            Parity = MeanwellInverterSerialDevice.DEFAULT_PARITY;
            StopBits = MeanwellInverterSerialDevice.DEFAULT_STOP_BITS;
            // Matches the XmlRoot name, so XML reading of this type stops at its own end element.
            ReadXmlEndElementName = MeanwellInverterSerialDevice.className;
            // Option settings load last, after all defaults are in place, so they can override
            // them.
            LoadOptionSettings();
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string MethodBaseName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DEBUG_CONSTRUCTORS_EVENT_ID, className + MethodBaseName);

            // Events with no property name are dropped here and never reach the base handler.
            if (e == null) return;
            if (string.IsNullOrEmpty(e.PropertyName)) return;

            // The call with two strings resolves to the static object.Equals, a case-sensitive
            // value comparison. Only these seven serial names are re-raised, and everything else
            // falls through to the base handler.
            if (Equals(e.PropertyName, "BaudRate")) OnPropertyChanged("BaudRate");
            else
            if (Equals(e.PropertyName, "ConnectTimeout")) OnPropertyChanged("ConnectTimeout");
            else
            if (Equals(e.PropertyName, "DataBits")) OnPropertyChanged("DataBits");
            else
            if (Equals(e.PropertyName, "Handshake")) OnPropertyChanged("Handshake");
            else
            if (Equals(e.PropertyName, "Parity")) OnPropertyChanged("Parity");
            else
            if (Equals(e.PropertyName, "PortName")) OnPropertyChanged("PortName");
            else
            if (Equals(e.PropertyName, "StopBits")) OnPropertyChanged("StopBits");
            else
                base.HandleInterfacePortPropertyChanged(sender, e);
        }

        /// <summary>
        /// Tests the equality of the given objects
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const string MethodBaseName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DEBUG_CONSTRUCTORS_EVENT_ID, className + MethodBaseName);

            // The base comparison must pass first; the serial checks only add conditions on top of
            // it.
            if (!base.Equals(a, b))
                return false;

            MeanwellInverterSerialDevice x = a as MeanwellInverterSerialDevice;
            MeanwellInverterSerialDevice y = b as MeanwellInverterSerialDevice;
            // Both sides must cast to this type; a null or any other device type makes them
            // unequal.
            if (x == null || y == null)
                return false;

            // Settings are read through the pass-through properties, so two devices that both lack
            // a serial port compare equal on the sentinel values.
            if (x.BaudRate != y.BaudRate)
                return false;

            if (x.ConnectTimeout != y.ConnectTimeout)
                return false;

            if (x.DataBits != y.DataBits)
                return false;

            if (x.Handshake != y.Handshake)
                return false;

            if (x.Parity != y.Parity)
                return false;

            // String inequality compares by value and ordinal, so port names differing only in
            // letter case make the devices unequal.
            if (x.PortName != y.PortName)
                return false;

            if (x.StopBits != y.StopBits)
                return false;

            // All seven serial settings matched after the base comparison succeeded.
            return true;
        }
    }
}
