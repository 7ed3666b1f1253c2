using System;
using System.Xml.Serialization;
using System.IO.Ports;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.BaseTypes;

namespace NmeaLibrary.Devices
{
    /// <summary>
    /// Serial Device that implements a Nmea Radar Device.
    /// \includedoc "Contents.cd"
    /// </summary>
    [XmlRoot("NmeaRadarSerialDevice")]
    [ComVisible(false)]
    public sealed class NmeaRadarSerialDevice : NmeaRadarDevice, INmeaRadarSerialDevice
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public NmeaRadarSerialDevice()
        {
            const string THIS_METHOD = "::NmeaRadarSerialDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

        } // NmeaRadarSerialDevice



        #endregion // Constructors

        #region Constants


        /// <summary>
        /// The name of the class, for propogating custom <c>Exception</c> messages.
        /// </summary>
        new public const String className = "NmeaRadarSerialDevice";


        /// <summary>
        /// The default baud rate.
        /// </summary>
        public const Int32 DEFAULT_BAUD_RATE = 19200;


        /// <summary>
        /// The default data bit.
        /// </summary>
        public const Int32 DEFAULT_DATA_BITS = 8;


        /// <summary>
        /// The default handshake.
        /// </summary>
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;


        /// <summary>
        /// The default parity.
        /// </summary>
        public const Parity DEFAULT_PARITY = Parity.None;


        /// <summary>
        /// The default stop bit.
        /// </summary>
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;



        /// <summary>
        /// The default timeout.
        /// </summary>
        public const Int32 DEFAULT_CONNECT_TIMEOUT = 9000; /// 9 seconds.


        /// <summary>
        /// The default buffer size. 
        /// </summary>
        public const Int32 DEFAULT_SEND_BUFFER_SIZE = 1024 * 1; /// 1KB.



        #endregion // Constants


        #region Fields


        #endregion // Fields


        #region Properties


        /// <summary>
        /// Returns the SerialPort object class as a InterfaceSerial object class.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSerialControl SerialPort
        {
            get
            {
                // Null when InterfacePort is missing or is not a serial control. All serial
                // properties then fall back to defaults or ignore writes.
                return InterfacePort as IInterfaceSerialControl;

            } // get
      } // Property: SerialPort


        /// <summary>
        /// Sets and gets the <c>BaudRate</c> value of the serial port.
        /// </summary>
        [XmlIgnore]
        public Int32 BaudRate
        {
            get
            {
                if (SerialPort == null)
                {
                    // -1 marks that no serial port is present. It is not a usable baud rate.
                    return -1;
                }

                return SerialPort.BaudRate;
            } // get


            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.BaudRate = value;

            } // set

        } // Property: BaudRate


        /// <summary>
        /// Sets and gets the <c>ConnectTimeout</c> value of the serial port.
        /// </summary>
        [XmlIgnore]
        new public Int32 ConnectTimeout
        {
            // Hides the base ConnectTimeout with "new", so a call through a base-typed reference
            // does not reach the serial port.
            get
            {
                if (SerialPort == null)
                {
                    return -1;
                }

                return SerialPort.ConnectTimeout;
            } // get


            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.ConnectTimeout = value;

            } // set

        } // Property: ConnectTimeout


        /// <summary>
        /// Sets and gets the <c>DataBits</c> value of the serial port.
        /// </summary>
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
            } // get


            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.DataBits = value;

            } // set

        } // Property: DataBits


        /// <summary>
        /// Sets and gets the <c>Handshake</c> value of the serial port.
        /// </summary>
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
            } // get


            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.Handshake = value;

            } // set

        } // Property: Handshake


        /// <summary>
        /// Sets and gets the <c>Parity</c> value of the serial port.
        /// </summary>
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
            } // get


            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.Parity = value;

            } // set

        } // Property: Parity


        /// <summary>
        /// Sets and gets the <c>PortName</c> of the serial port.
        /// </summary>
        [XmlIgnore]
        public String PortName
        {
            get
            {
                if (SerialPort == null)
                {
                    return String.Empty;
                }

                return SerialPort.PortName;
            } // get


            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.PortName = value;

            } // set

        } // Property: PortName


        /// <summary>
        /// Sets and gets the <c>StopBits</c> value of the serial port.
        /// </summary>
        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                if (SerialPort == null)
                {
                    // StopBits.None is returned as the "no port" value, which is different from
                    // the default of One.
                    return StopBits.None;
                }

                return SerialPort.StopBits;
            } // get


            set
            {
                if (SerialPort == null)
                {
                    return;
                }

                SerialPort.StopBits = value;

            } // set

        } // Property: StopBits


        /// <summary>
        /// Gets and sets <c>Serial Port</c> properties.
        /// </summary>
        [XmlIgnore]
        public SerialPortProperties SerialPortProperties
        {
            get
            {
                // The -1 and empty fallbacks are filtered out, so the defaults of
                // SerialPortProperties are kept when there is no port.
                SerialPortProperties spp = new SerialPortProperties();

                if (!String.IsNullOrEmpty(PortName)) { spp.PortName= PortName; }
                if (BaudRate > 0) {spp.BaudRate = BaudRate; }
                if (DataBits > 0) {spp.DataBits = DataBits; }
                spp.FlowControl = Handshake;
                spp.StopBits = StopBits;
                spp.Parity = Parity;

                return spp;

            } // get


            set
            {

                if (value == null)
                {
                    return;
                }

                // Zero, negative or empty values are skipped and the current port name, baud rate
                // and data bits stay. Handshake, stop bits and parity are always copied over.
                if (!String.IsNullOrEmpty(value.PortName)) { PortName = value.PortName; }
                if (value.BaudRate > 0) {BaudRate= value.BaudRate; }
                if (value.DataBits > 0) {DataBits = value.DataBits; }
                Handshake = value.FlowControl;
                StopBits = value.StopBits;
                Parity = value.Parity;

            } // set

        } // Property: SerialPortProperties


        #endregion // Properties


        #region Methods


        /// <summary>
        /// Connects the software to the Hardware by the serial port name and baud rate that are passed.
        /// </summary>
        /// <param name="portName">Input.  The name of the serial port to connect the control interface to.</param>
        /// <param name="baudRate">Input.  The baud rate of the serial port.</param>
        /// <exception cref="System.NullReferenceException">Thrown when the Control serial port is null.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when control port is already opened.</exception>
        /// <exception cref="System.Exception">Thrown when any other error occurred while connected.</exception>
        public void Connect(String portName, Int32 baudRate)
        {
            const string THIS_METHOD = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // NullReferenceException is raised on purpose when InterfacePort is not a serial
            // control, because the documented contract promises it.
            if (SerialPort == null)
            {
                throw new NullReferenceException(className + THIS_METHOD + ": SerialPort == null");
            }

            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + THIS_METHOD + ": SerialPort.Connected == true");
            }


            // Observers see Connecting before the attempt. A null property name signals that all
            // properties changed.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged((String)null);

            try
            {
                SerialPort.Connect(portName, baudRate);

                // If the port is not yet connected on return, the state stays Connecting.
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception e)
            {
                // The state is set before rethrowing. "throw e" resets the stack trace to this
                // frame.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }

        } // Connect


        /// <summary>
        /// Adds options settings defined in project properties.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string THIS_METHOD = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, MSGTYPE_INFORMATION, className + THIS_METHOD);

            try
            {
                // Failures in the base load are logged and swallowed, so construction continues
                // with the defaults already set.
                base.LoadOptionSettings();

            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, MSGTYPE_ERROR, className + THIS_METHOD + ": Error loading option settings: " + e.ToString());
            }

        } // LoadOptionSettings


        #region Overridden Methods


        /// <summary>
        /// Returns a <c>String</c> containing the class information in a comma-delimited list.
        /// </summary>
        /// <returns>Returns a comma-delimited <c>String</c> array.</returns>
        public override String ToString()
        {
            const string THIS_METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // Appends the serial settings to the base text. With no port they appear as -1 and the
            // fallback enum values.
            return (base.ToString() + "," +
                PortName + "," +
                BaudRate.ToString() + "," +
                DataBits.ToString() + "," +
                Handshake.ToString() + "," +
                StopBits.ToString() + "," +
                Parity.ToString());
        } // ToString


        #endregion // Overridden Methods


        #region Methods - Protected


        /// <summary>
        /// Initializes the object's properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string THIS_METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // Must be set before initializing.
            InterfacePortType = InterfacePortTypes.serial_interface;

            // The base initialization reads InterfacePortType, so the type has to be set on the
            // line above before this call.
            base.InitializeProperties();

            // A disposed port is also replaced with a new serial control.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // Each default needs the serial control assigned above, otherwise it is dropped. The
            // options loaded afterwards can override these values.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;

            // Needed to fix Serializable/Deserialization error.
            ReadXmlEndElementName = className;

            // Load values from Project Options.
            LoadOptionSettings();

        } // InitializeProperties


        /// <summary>
        /// Handle property changed events from the InterfacePort.
        /// </summary>
        /// <param name="sender">The object that has updated.</param>
        /// <param name="e">The event parameters have been changed.</param>
        protected override void HandleInterfacePortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            const string THIS_METHOD = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            if (e == null)
            {
                return;
            }

            // A null or empty name means "all properties" and is not forwarded here.
            if (String.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
                // Serial port property names are re-raised unchanged on the device so that
                // bindings on this device refresh.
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

        } // HandleInterfacePortPropertyChanged


        #endregion // Methods - Protected


        #region Methods - Equals

        /// <summary>
        /// Compares two <c>SerialDevice</c> objects.
        /// </summary>
        /// <param name="a">Required.  A <c>SerialDevice</c> class.</param>
        /// <param name="b">Required.  A second <c>SerialDevice</c> class.</param>
        /// <returns>Returns true when the objects are equal.</returns>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const string THIS_METHOD = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, MSGTYPE_VERBOSE, className + THIS_METHOD);

            // Both objects must pass the base check and be this exact type. Then all seven serial
            // settings must match.
            if (!base.Equals(a, b))
            {
                return false;
            }

            NmeaRadarSerialDevice d1 = a as NmeaRadarSerialDevice;
            NmeaRadarSerialDevice d2 = b as NmeaRadarSerialDevice;
            if (d1 == null || d2 == null)
            {
                return false;
            }

            if (
                    !(d1.BaudRate == d2.BaudRate) ||
                    !(d1.ConnectTimeout == d2.ConnectTimeout) ||
                    !(d1.DataBits == d2.DataBits) || 
                    !(d1.Handshake == d2.Handshake) ||
                    !(d1.Parity == d2.Parity) ||
                    !(d1.PortName == d2.PortName) ||
                    !(d1.StopBits == d2.StopBits)
               )
            {
                return false;
            }

            return true;
        } // Equals

        #endregion // Methods - Equals


        #endregion // Methods

    } // class
} // Namespace: NmeaLibrary.Devices
