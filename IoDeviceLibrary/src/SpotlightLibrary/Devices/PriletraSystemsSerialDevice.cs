/*
 * Represents a laser device reached over a serial line. Each serial setting passes through to
 * InterfacePort when that object is an IInterfaceSerialControl; otherwise reads return
 * placeholders and writes are dropped. InitializeProperties keeps a live port or creates a serial
 * interface, then sets 9600 baud, 8 data bits, no parity, one stop bit, no handshake and a connect
 * timeout. After that, LoadOptionSettings replaces the timeout with DataManager's laser socket
 * timeout. Connect tracks ConnectionState the same way as the network device, and port property
 * changes are re-raised under the device's property names.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;

//Alias.
using IO = System.IO;
using X = System.Xml;
using DIAG = System.Diagnostics;

namespace SpotlightLibrary.Devices
{
    [XmlRoot("PriletraSystemsSerialDevice")]
    [ComVisible(false)]
    public class PriletraSystemsSerialDevice
        : PriletraSystemsDevice, 
        ILaserSerialDevice,
        ISpotlightSerialDevice
    {
        //SerialPort.
        public const String className = "PriletraSystemsSerialDevice";
        /// <summary>
        /// Applied in InitializeProperties; DEFAULT_CONNECT_TIMEOUT is replaced straight afterwards
        /// when LoadOptionSettings succeeds.
        /// </summary>
        public const Int32 DEFAULT_BAUD_RATE = 9600;
        public const Int32 DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        public const Int32 DEFAULT_CONNECT_TIMEOUT = 9000;
        public const Int32 DEFAULT_SEND_BUFFER_SIZE = 1024;


#region Properties

        /// <summary>
        /// The SerialPort interface.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSerialControl SerialPort
        {
            get
            {
                // Null when InterfacePort is missing or is another kind of control; every property
                // below checks it.
                return InterfacePort as IInterfaceSerialControl;
            }
        }

        /// <summary>
        /// The serial port baud rate.
        /// </summary>
        [XmlIgnore]
        public Int32 BaudRate
        {
            get
            {
                // -1 marks a missing port, so ToString shows -1 for the baud rate in that case.
                if (this.SerialPort == null)
                {
                    return -1;
                }

                return this.SerialPort.BaudRate;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.BaudRate = value;
            }
        }

        /// <summary>
        /// Port connect timeout.
        /// </summary>
        [XmlIgnore]
        public Int32 ConnectTimeout
        {
            get
            {
                // LoadOptionSettings fills this from the laser socket timeout setting, so serial
                // and network devices share that option.
                if (this.SerialPort == null)
                {
                    return -1;
                }

                return this.SerialPort.ConnectTimeout;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.ConnectTimeout = value;
            }
        }

        /// <summary>
        /// The serial port data bits.
        /// </summary>
        [XmlIgnore]
        public Int32 DataBits
        {
            get
            {
                if (this.SerialPort == null)
                {
                    return -1;
                }

                return this.SerialPort.DataBits;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.DataBits = value;
            }
        }

        /// <summary>
        /// The serial port handshake.
        /// </summary>
        [XmlIgnore]
        public Handshake Handshake
        {
            get
            {
                // Handshake.None is also the default, so a missing port can't be told apart from a
                // real port by this value.
                if (this.SerialPort == null)
                {
                    return Handshake.None;
                }

                return this.SerialPort.Handshake;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.Handshake = value;
            }
        }

        /// <summary>
        /// The serial port parity.
        /// </summary>
        [XmlIgnore]
        public Parity Parity
        {
            get
            {
                if (this.SerialPort == null)
                {
                    return Parity.None;
                }

                return this.SerialPort.Parity;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.Parity = value;
            }
        }

        /// <summary>
        /// The serial port name: COM1 or COM2 for example.
        /// </summary>
        [XmlIgnore]
        public String PortName
        {
            get
            {
                if (this.SerialPort == null)
                {
                    return String.Empty;
                }

                return this.SerialPort.PortName;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.PortName = value;
            }
        }

        /// <summary>
        /// The serial port stop bits.
        /// </summary>
        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                // StopBits.None here differs from the default of One, so a portless device reports
                // None.
                if (this.SerialPort == null)
                {
                    return StopBits.None;
                }

                return this.SerialPort.StopBits;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.StopBits = value;
            }
        }

        /// <summary>
        /// The serial port delay between Transmit events.
        /// </summary>
        [XmlIgnore]
        public Int32 DelayBetweenTransmits
        {
            get
            {
                // Not set by InitializeProperties and not included in ToString or Equals.
                if (this.SerialPort == null)
                {
                    return 0;
                }

                return this.SerialPort.DelayBetweenTransmits;
            }
            set
            {
                if (this.SerialPort == null)
                {
                    return;
                }

                this.SerialPort.DelayBetweenTransmits = value;
            }
        }

#endregion
        #region Constructors

        /// <summary>
        /// Only traces; the serial defaults are applied by the InitializeProperties override.
        /// </summary>
        public PriletraSystemsSerialDevice()
            : base()
        {
            String mName = "::PriletraSystemsSerialDevice";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Preconditions are checked before ConnectionState changes: no serial control throws
        /// NullReferenceException and an open port throws InvalidOperationException.
        /// </summary>
        public virtual void Connect(String portName, Int32 baudRate)
        {
            String mName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            if (this.SerialPort == null)
            {
                throw new NullReferenceException(className + mName + ": SerialPort == null");
            }

            if (this.SerialPort.Connected)
            {
                throw new InvalidOperationException(className + mName + ": SerialPort.Connected == true");
            }

            this.ConnectionState = ConnectionStateType.Connecting;
            // A null name signals that every property may have changed.
            OnPropertyChanged(null);

            if (this.SerialPort != null)
            {
                try
                {
                    this.SerialPort.Connect(portName, baudRate);

                    // If Connect returns while the port is still closed, ConnectionState stays at
                    // Connecting.
                    if (this.SerialPort.Connected)
                    {
                        this.ConnectionState = ConnectionStateType.Connected;
                    }
                }
                catch (Exception ex)
                {
                    // The failed state is recorded before the exception propagates to the caller.
                    this.ConnectionState = ConnectionStateType.Cannot_Connect;
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Only the connect timeout is taken from options; any exception, including one from the
        /// base, is traced and swallowed.
        /// </summary>
        public override void LoadOptionSettings()
        {
            String mName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Information, DebugLevels.Lvl3_General, className + mName);

            try
            {
                base.LoadOptionSettings();

                ConnectTimeout = DataManager.Instance.SettingDefaultLaserSocketTimeout;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(DIAG.TraceEventType.Error, DebugLevels.Lvl4_Errors, className + mName + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Joins base text with port name, baud rate, data bits, handshake, stop bits and parity,
        /// for example ",COM1,9600,8,None,One,None" after the base part with the defaults.
        /// </summary>
        public override String ToString()
        {
            String mName = "::ToString";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            return 
                base.ToString() + "," + 
                this.PortName + "," + 
                this.BaudRate.ToString() + "," +
                this.DataBits.ToString() + "," +
                this.Handshake.ToString() + "," +
                this.StopBits.ToString() + "," +
                this.Parity.ToString();
        }

        #endregion
        #region Protected Methods

        protected override void InitializeProperties()
        {
            String mName = "::InitializeProperties";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            base.InitializeProperties();

            // A live, undisposed port is kept; otherwise a new serial control is created before
            // the setters below, which do nothing without one. PortName isn't assigned here.
            if (this.InterfacePort == null || this.InterfacePort.Disposed == true)
            {
                this.InterfacePort = new InterfaceSerialControl();
            }

            InterfacePortType = InterfacePortTypes.serial_interface;

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            ReadXmlEndElementName = className;
            // Runs last so the stored timeout overrides DEFAULT_CONNECT_TIMEOUT.
            LoadOptionSettings();
        }

        /// <summary>
        /// Re-raises serial property changes under the device's names; unlisted names, such as
        /// DelayBetweenTransmits, go to the base handler, while a null argument or an empty name is
        /// dropped.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            String mName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            if (e == null) { return; }
            if (String.IsNullOrEmpty(e.PropertyName) == true) { return; }

            String propertyName = e.PropertyName;
            switch (propertyName)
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
        /// Requires the base check to pass and both objects to be this type, then compares seven
        /// serial settings. PortName uses ordinal string comparison, so "COM1" and "com1" differ;
        /// DelayBetweenTransmits isn't compared.
        /// </summary>
        protected override Boolean Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            String mName = "::Equals";
            Debugging.TRACE_EVENT(DIAG.TraceEventType.Verbose, DebugLevels.Lvl8_NetworkSockets, className + mName);

            if (base.Equals(a, b) == false)
            {
                return false;
            }

            PriletraSystemsSerialDevice device_1 = a as PriletraSystemsSerialDevice;
            PriletraSystemsSerialDevice device_2 = b as PriletraSystemsSerialDevice;
            if (device_1 == null || device_2 == null)
            {
                return false;
            }

            if (device_1.BaudRate != device_2.BaudRate) { return false; }

            if (device_1.ConnectTimeout != device_2.ConnectTimeout) { return false; }

            if (device_1.DataBits != device_2.DataBits) { return false; }

            if (device_1.Handshake != device_2.Handshake) { return false; }

            if (device_1.Parity != device_2.Parity) { return false; }

            if (device_1.PortName != device_2.PortName) { return false; }

            if (device_1.StopBits != device_2.StopBits) { return false; }
  
            return true;
        }

        #endregion
    }
}
