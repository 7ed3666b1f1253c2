/*
 * Gives a mass notification device a serial-port connection by viewing the inherited interface
 * port as a serial control. Each setting property passes through to that control; when the port is
 * missing or not a serial control, getters return a placeholder (-1, None or empty) and setters do
 * nothing. InitializeProperties marks the device as serial, creates a serial control if none is
 * usable, and applies the defaults. It then loads option settings, which replace the connect
 * timeout. Connect moves ConnectionState through Connecting to Connected or Cannot_Connect.
 * Setting changes raised by the port are re-raised under the same names, and equality also
 * compares all seven serial settings.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Devices
{
    [ComVisible(false)]
    public class TelvotecMassNotificationSerialDevice : TelvotecMassNotificationDevice, ISerialDevice
    {
        #region Private Members, Literals & Enums & Structs & Events & Event Handlers & Delegates & Properties & Interface Implementation

        /// <summary>
        /// Prefix for every trace message in this class, and also the value given to
        /// ReadXmlEndElementName in InitializeProperties.
        /// </summary>
        public const string className = "TelvotecMassNotificationSerialDevice";
        public const int DEFAULT_BAUD_RATE = 19200;
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        /// <summary>
        /// Applied in InitializeProperties, but LoadOptionSettings runs right after and overwrites
        /// it with the stored default socket timeout. The 3000 survives only if the base
        /// LoadOptionSettings throws before that assignment.
        /// </summary>
        private const int DEFAULT_CONNECT_TIMEOUT = 3000; // 3 seconds

        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #endregion Private Members, Literals & Enums & Structs & Events & Event Handlers & Delegates & Properties & Interface Implementation

        #region Public & Protected Members, Literals & Enums & Structs & Events & Event Handlers & Delegates & Properties & Interface Implementation

        /// <summary>
        /// The as-cast yields null both when no port exists and when the port does not implement
        /// IInterfaceSerialControl. Every property below checks for that null.
        /// </summary>
        protected IInterfaceSerialControl SerialPort
        {
            get
            {
                return InterfacePort as IInterfaceSerialControl;
            }
        }

        /// <summary>
        /// Returns -1 when there is no serial control, and a set is silently dropped in that case.
        /// The other setting properties follow the same pattern.
        /// </summary>
        public int BaudRate
        {
            get
            {
                if (SerialPort == null) return -1;
                return SerialPort.BaudRate;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.BaudRate = value;
            }
        }

        public int ConnectTimeout
        {
            get
            {
                if (SerialPort == null) return -1;
                return SerialPort.ConnectTimeout;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.ConnectTimeout = value;
            }
        }

        public int DataBits
        {
            get
            {
                if (SerialPort == null) return -1;
                return SerialPort.DataBits;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.DataBits = value;
            }
        }

        public Handshake Handshake
        {
            get
            {
                if (SerialPort == null) return Handshake.None;
                return SerialPort.Handshake;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.Handshake = value;
            }
        }

        public Parity Parity
        {
            get
            {
                if (SerialPort == null) return Parity.None;
                return SerialPort.Parity;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.Parity = value;
            }
        }

        public string PortName
        {
            get
            {
                if (SerialPort == null) return String.Empty;
                return SerialPort.PortName;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.PortName = value;
            }
        }

        public StopBits StopBits
        {
            get
            {
                // With no serial control this reports None rather than the One applied at
                // initialization, so ToString and Equals see None for such a device.
                if (SerialPort == null) return StopBits.None;
                return SerialPort.StopBits;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.StopBits = value;
            }
        }

        #endregion Public & Protected Members, Literals & Enums & Structs & Events & Event Handlers & Delegates & Properties & Interface Implementation

        #region Construction, Initialization, Destruction

        public TelvotecMassNotificationSerialDevice() : base()
        {
            string me = "::TelvotecMassNotificationSerialDevice"; Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + me);
        }

        /// <summary>
        /// Preconditions: a serial control must exist and must not already be connected. Both
        /// checks throw before ConnectionState is touched.
        /// </summary>
        public virtual void Connect(string portName, int baudRate)
        {
            string me = "::Connect(String, int)"; Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + me);
            if (SerialPort == null)
            {
                throw new NullReferenceException(className + me + ": SerialPort == null");
            }
            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + me + ": SerialPort.Connected == true");
            }
            // A null property name signals that all properties may have changed, so listeners
            // refresh before the possibly slow connect call.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged((string)null);
            try
            {
                SerialPort.Connect(portName, baudRate);
                // State becomes Connected only if the control reports a connection after the call
                // returns; otherwise it remains Connecting.
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // Any failure from the port marks the device Cannot_Connect and is rethrown to the
                // caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// Runs the base loading first, then takes the connect timeout from DataManager. Errors are
        /// logged at Error level and swallowed, so initialization continues with whatever values
        /// were already set.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string me = "::LoadOptionSettings"; Debugging.TRACE_EVENT(TraceEventType.Information, 0x8, className + me);
            try
            {
                base.LoadOptionSettings();
                // DEVICES
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + me + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Appends the serial settings to the base text in the order port, baud, data bits,
        /// handshake, stop bits, parity. For example, defaults on COM1 give base +
        /// ",COM1,19200,8,None,One,None". ConnectTimeout is not included.
        /// </summary>
        public override String ToString()
        {
            string me = "::ToString"; Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + me);
            return ((base.ToString() + "," + PortName + "," + BaudRate.ToString() + "," + DataBits.ToString() + "," + Handshake.ToString() + "," + StopBits.ToString() + "," + Parity.ToString()));
        }

        /// <summary>
        /// Port type and description are set before the base initialization so it sees a serial
        /// device. A new serial control is created only when the base left no port or a disposed
        /// one.
        /// </summary>
        protected override void InitializeProperties()
        {
            string me = "::InitializeProperties"; Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + me);
            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            base.InitializeProperties();
            // A live port that is not a serial control is kept, so the default assignments below
            // have no effect on it.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            // Takes the class name constant, the same string used in trace messages.
            ReadXmlEndElementName = className;
            // LOAD DEFAULTS
            LoadOptionSettings();
        }
        #endregion Construction, Initialization, Destruction

        #region Private & Protected & Internal Methods & Event Handlers
        /// <summary>
        /// Serial setting changes are re-raised under the same name and return early, so the base
        /// handler never receives them. Any other name falls through to the base. A null argument
        /// or empty name is dropped without reaching the base.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string me = "::HandleInterfacePortPropertyChanged"; Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + me);
            if (e == null) return;
            if (String.IsNullOrEmpty(e.PropertyName)) return;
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
            }
            base.HandleInterfacePortPropertyChanged(sender, e);
            return;
        }

        /// <summary>
        /// Both objects must first pass the base comparison, then both must be this type or derived
        /// from it. Finally all seven settings must match, including ConnectTimeout, which ToString
        /// omits.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            string me = "::Equals"; Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + me);
            if (!base.Equals(a, b)) return (false);
            var aDevice = (a as TelvotecMassNotificationSerialDevice);
            var bDevice = (b as TelvotecMassNotificationSerialDevice);
            if (aDevice == null || bDevice == null) return (false);
            if (aDevice.BaudRate != bDevice.BaudRate) return (false);
            if (aDevice.ConnectTimeout != bDevice.ConnectTimeout) return (false);
            if (aDevice.DataBits != bDevice.DataBits) return (false);
            if (aDevice.Handshake != bDevice.Handshake) return (false);
            if (aDevice.Parity != bDevice.Parity) return (false);
            // String == is an ordinal, case-sensitive comparison, so "COM1" and "com1" make the
            // devices unequal.
            if (aDevice.PortName != bDevice.PortName) return (false);
            if (aDevice.StopBits != bDevice.StopBits) return (false);
            return true;
        }

        #endregion Private & Protected & Internal Methods & Event Handlers
    }
}
