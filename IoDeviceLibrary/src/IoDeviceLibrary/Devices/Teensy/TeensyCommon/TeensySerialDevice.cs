// ----------------------------------------------------------------------------------
#region Using directives
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
#endregion
// ----------------------------------------------------------------------------------
namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    /// <summary>
    /// Describes a Teensy board reached over a serial link, exposing the serial line settings of
    /// its interface port as its own properties. Each setting property reads and writes through the
    /// port's serial control, falling back to fixed values or doing nothing when the port offers no
    /// serial control, so the port must exist before settings stick. InitializeProperties creates
    /// that port, applies the defaults and then loads option settings, which may replace the
    /// connect timeout. Connect opens the link and records the result in ConnectionState. Port
    /// property changes are re-raised as this device's own notifications, and Equals and ToString
    /// cover the same serial settings.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot("TeensySerialDevice")]
    public class TeensySerialDevice : TeensyDevice, ITeensySerialDevice
    {
        #region Public constants
        /// <summary>
        /// Used as the prefix of every trace message here and as the XML end element name that
        /// reading stops at.
        /// </summary>
        public const string className = "TeensySerialDevice";
        public const int DEFAULT_BAUD_RATE = 9600; // For Teensy / Arduino
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        /// <summary>
        /// In milliseconds, so 9000 is nine seconds; InitializeProperties applies it, but the
        /// LoadOptionSettings call that follows overwrites it when that call succeeds.
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000; // ms
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;
        #endregion
        #region Public properties
        /// <summary>
        /// The 'as' cast yields null whenever InterfacePort is missing or is not a serial control,
        /// and every setting property below checks for that null and falls back instead of
        /// throwing.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSerialControl SerialPort
        {
            get
            {
                return InterfacePort as IInterfaceSerialControl;
            }
        }
        /// <summary>
        /// Reads -1 when there is no serial control, and a write is dropped silently in that case,
        /// so a value set before the port exists is lost.
        /// </summary>
        [XmlIgnore]
        public int BaudRate
        {
            get
            {
                if (SerialPort == null)
                    return -1;
                return SerialPort.BaudRate;
            }
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.BaudRate = value;
            }
        }
        [XmlIgnore]
        public int ConnectTimeout
        {
            get
            {
                if (SerialPort == null)
                    return -1;
                return SerialPort.ConnectTimeout;
            }
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.ConnectTimeout = value;
            }
        }
        [XmlIgnore]
        public int DataBits
        {
            get
            {
                if (SerialPort == null)
                    return -1;
                return SerialPort.DataBits;
            }
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.DataBits = value;
            }
        }
        [XmlIgnore]
        public Handshake Handshake
        {
            get
            {
                if (SerialPort == null)
                    return Handshake.None;
                return SerialPort.Handshake;
            }
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.Handshake = value;
            }
        }
        [XmlIgnore]
        public Parity Parity
        {
            get
            {
                if (SerialPort == null)
                    return Parity.None;
                return SerialPort.Parity;
            }
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.Parity = value;
            }
        }
        /// <summary>
        /// Unlike the other settings, the name is stored in this device's own field before the port
        /// check. It survives without a port, and the getter always reports that field rather than
        /// the port's value.
        /// </summary>
        [XmlIgnore]
        public string PortName
        {
            get
            {
                return this.portName;
            }
            set
            {
                this.portName = value;
                if (SerialPort == null)
                    return;
                SerialPort.PortName = value;
            }
        }
        /// <summary>
        /// The fallback here is StopBits.None, which differs from DEFAULT_STOP_BITS (One), so a
        /// port-less device reports None.
        /// </summary>
        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                if (SerialPort == null)
                    return StopBits.None;
                return SerialPort.StopBits;
            }
            set
            {
                if (SerialPort == null)
                    return;
                SerialPort.StopBits = value;
            }
        }
        #endregion
        #region Construction
        /// <summary>
        /// constructor
        /// </summary>
        public TeensySerialDevice()
            : base()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General,
                className + "::TeensySerialDevice");
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Requires a serial control that is not yet connected and throws otherwise. The state
        /// moves to Connecting and listeners are notified before the port is asked to connect. It
        /// becomes Connected only if the port then reports Connected, so a call that returns
        /// without connecting leaves the state at Connecting.
        /// </summary>
        public virtual void Connect(string portName, int baudRate)
        {
            const string modName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General,
                className + modName);
            if (SerialPort == null)
                throw new NullReferenceException(className + modName + ": SerialPort == null");
            if (SerialPort.Connected)
                throw new InvalidOperationException(className + modName
                    + ": SerialPort.Connected == true");
            ConnectionState = ConnectionStateType.Connecting;
            // Raised with no property name, so listeners see a general change rather than one
            // named property.
            OnPropertyChanged(null);
            try
            {
                SerialPort.Connect(portName, baudRate);
                if (SerialPort.Connected)
                    ConnectionState = ConnectionStateType.Connected;
            }
            catch (Exception e)
            {
                // The failure is recorded in ConnectionState before the exception is passed on to
                // the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }
        /// <summary>
        /// Applies the stored socket timeout setting as the serial connect timeout. Any exception
        /// is traced and swallowed, so a failure in the base load also skips the timeout assignment
        /// and leaves the earlier value, such as the 9000 ms default, in place.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string modName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information,
                            TraceEvents.Initialization,
                className + modName);
            try
            {
                base.LoadOptionSettings();
                ConnectTimeout = DataManager.Instance.SettingDefaultApbSocketTimeout;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEvents.Exceptions,
                    className + modName + ": Error loading option settings: " + e.ToString());
            }
        }
        /// <summary>
        /// Appends the serial settings to the base text, separated by commas, for example
        /// ",COM3,9600,8,None,One,None". With no serial control and a null port name, the values
        /// come from the fallbacks and the result ends ",,-1,-1,None,None,None".
        /// </summary>
        public override string ToString()
        {
            const string modName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                            TraceEvents.General,
                className + modName);
            return base.ToString() + ","
                + PortName + ","
                + BaudRate.ToString() + ","
                + DataBits.ToString() + ","
                + Handshake.ToString() + ","
                + StopBits.ToString() + ","
                + Parity.ToString();
        }
        #endregion
        #region Protected methods
        /// <summary>
        /// Initialize this object's properties.
        /// Can be overridden by a derived class to extend the intialization process.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string modName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                            TraceEvents.General,
                className + modName);
            // The base initialization runs first, and a port that is missing or disposed is
            // replaced next. The setting assignments below depend on a serial control being
            // present and would otherwise be silently ignored.
            base.InitializeProperties();
            if (InterfacePort == null
                || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }
            // PortName is not reset here, so a name assigned earlier is kept through
            // reinitialization.
            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            ReadXmlEndElementName = className;
            // Runs last, so the stored timeout option takes precedence over
            // DEFAULT_CONNECT_TIMEOUT.
            LoadOptionSettings();
        }
        /// <summary>
        /// NOTE: This handler is invoked as the interface port changes state. This method
        /// simply passes those notifications upward through the device, 
        /// and notifies its owner, if any, by OnPropertyChanged.
        /// NOTE: This method should be overridden by any device having additional 
        /// interface port properties to monitor beyond those already monitored here. 
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            const string modName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                            TraceEvents.General,
                className + modName);
            // A notification with a null or empty name is dropped here and does not reach the base
            // handler.
            if (e == null)
                return;
            if (String.IsNullOrEmpty(e.PropertyName))
                return;
            string propertyName = e.PropertyName;
            // The seven serial settings are re-raised under the same name, so binding to this
            // device's property follows the port. Every other name goes to the base handler.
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
        /// Compares common device properties between one device (a) and another (b).
        /// Can be overridden by devices that have additional properties to compare.
        /// It need only call the next base class implementation when the properties
        /// it is comparing match.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            // The base comparison runs first, and both objects must be TeensySerialDevice
            // instances.
            const string modName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                            TraceEvents.General,
                className + modName);
            if (!base.Equals(a, b))
                return false;
            TeensySerialDevice deviceA = a as TeensySerialDevice;
            TeensySerialDevice deviceB = b as TeensySerialDevice;
            if ((deviceA == null) || (deviceB == null))
                return false;
            // These settings are read through each device's serial control. Two devices that both
            // lack a serial control compare as equal here, since both read -1 or the same fallback
            // values, and only their stored port names can then differ.
            if (deviceA.BaudRate != deviceB.BaudRate)
                return false;
            if (deviceA.ConnectTimeout != deviceB.ConnectTimeout)
                return false;
            if (deviceA.DataBits != deviceB.DataBits)
                return false;
            if (deviceA.Handshake != deviceB.Handshake)
                return false;
            if (deviceA.Parity != deviceB.Parity)
                return false;
            // String inequality compares the names by value and case, so "COM3" and "com3" count
            // as different.
            if (deviceA.PortName != deviceB.PortName)
                return false;
            if (deviceA.StopBits != deviceB.StopBits)
                return false;
            return true;
        }
        #endregion
    }
}
