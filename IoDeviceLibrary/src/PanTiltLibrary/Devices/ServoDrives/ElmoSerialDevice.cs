/*
 * Exposes a servo drive device over a serial port. Each serial property reads and writes through
 * InterfacePort viewed as IInterfaceSerialControl; when that view is null, reads give a fixed
 * fallback and writes are dropped. InitializeProperties first runs the ElmoDevice setup, then
 * creates a serial port if none is usable and assigns line defaults. It ends by calling
 * LoadOptionSettings, which replaces the description, timer settings and ConnectTimeout with
 * configured values. Connect moves ConnectionState through Connecting to Connected or
 * Cannot_Connect, and HandleInterfacePortPropertyChanged re-raises port notifications under this
 * device's own property names.
 */
using System;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.IO;
using System.Diagnostics;
using System.IO.Ports;
using System.ComponentModel;

namespace PanTiltLibrary.Devices.ServoDrives
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ElmoSerialDevice : ElmoDevice, ISerialDevice
    {
        public const string className = "ElmoServoDriveSerialDevice";

        #region Constants
        /// <summary>
        /// Initial BaudRate assigned by InitializeProperties; LoadOptionSettings here does not
        /// touch the baud rate, so this value remains after initialization.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 19200;
        /// <summary>
        /// Initial ConnectTimeout; the LoadOptionSettings call at the end of InitializeProperties
        /// replaces it with the configured socket timeout setting.
        /// </summary>
        private const int DEFAULT_CONNECT_TIMEOUT = 3000;
        private const int DEFAULT_SEND_BUFFER_SIZE = 1024;
        #endregion

        #region Properties that call InterfacePort

        /// <summary>
        /// Null both when no port exists and when InterfacePort does not implement
        /// IInterfaceSerialControl, because of the as cast; every property below checks for that
        /// null.
        /// </summary>
        protected IInterfaceSerialControl SerialPort
        {
            get { return InterfacePort as IInterfaceSerialControl; }
        }

        /// <summary>
        /// Returns -1 with no serial port. As with the other properties here, writes are silently
        /// dropped then.
        /// </summary>
        public int BaudRate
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

        public int ConnectTimeout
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

        public int DataBits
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

        /// <summary>
        /// Returns None with no port, which cannot be told apart from a port that is actually set
        /// to no handshake.
        /// </summary>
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

        /// <summary>
        /// Returns None with no port, just as a port set to no parity would.
        /// </summary>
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

        /// <summary>
        /// StopBits.None is only the no-port fallback; InitializeProperties assigns One to a real
        /// port.
        /// </summary>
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

        #region Constructor and destructor

        public ElmoSerialDevice()
        {
            string mn = "::ElmoServoDriveSerialDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);
        }
        #endregion

        #region Public methods update property values

        public virtual void Connect(string portName, int baudRate)
        {
            string mn = "::Connect(String, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // A missing port or one that is already connected is rejected before ConnectionState
            // changes, so a failed precondition leaves the state untouched.
            if (SerialPort == null)
            {
                throw new NullReferenceException(className + mn + ": SerialPort == null");
            }
            else if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + mn + ": SerialPort.Connected == true");
            }

            // Assume the worst, and set ConnectionState to Connecting here
            ConnectionState = ConnectionStateType.Connecting;

            // Trigger PropertyChanged event
            OnPropertyChanged((string)null);

            // If the port's Connect returns without throwing but Connected is false,
            // ConnectionState stays Connecting. Only an exception sets Cannot_Connect, and that
            // exception is rethrown.
            try
            {
                // Connect the port
                ((IInterfaceSerial)SerialPort).Connect(portName, baudRate);

                // If the port successfully connected, make sure ConnectionState updates to Connected
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception e)
            {
                ConnectionState = ConnectionStateType.Cannot_Connect;

                throw e;
            }
        }

        /// <summary>
        /// For loading settings that are the same for every new Communications instance.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string mn = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + mn);

            try
            {
                // ElmoDevice.LoadOptionSettings names the device "Elmo" if it is unnamed. It swaps
                // in the configured description when the current one is empty or the default.
                // Because InitializeProperties assigns DEFAULT_DEVICE_DESCRIPTION just before
                // calling here, the configured description replaces it during initialization.
                base.LoadOptionSettings();

                // The serial connect timeout comes from the socket timeout setting and overrides
                // DEFAULT_CONNECT_TIMEOUT. An exception here or in the base is logged, and values
                // already set are kept.
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    2, className + mn + ": Error loading option settings: " + e.ToString());
            }
        }

        public override string ToString()
        {
            string mn = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // Example with no serial port: the base text followed by ",,-1,-1,None,None,None".
            return base.ToString() + "," + 
                PortName + "," +
                BaudRate.ToString() + "," +
                DataBits.ToString() + "," +
                Handshake.ToString() + "," +
                StopBits.ToString() + "," +
                Parity.ToString();
        }
        #endregion

        protected override void InitializeProperties()
        {
            string mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // The ElmoDevice setup runs first. It sets the status and response timer intervals and
            // the device type, and fills in an empty description, all before the serial port
            // exists.
            base.InitializeProperties();

            // Instantiate the serial port during the next messaging cycle to prepare for communication with the device
            if (null == InterfacePort || InterfacePort.Disposed)
			{
                // Created before the line settings below, because each setter drops its value
                // while SerialPort is null; an existing, undisposed port is reused.
                InterfacePort = new InterfaceSerialControl();
            }

			InterfacePortType = InterfacePortTypes.serial_interface;

            //// Set defaults as convenient
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            // Line defaults are 19200 baud, 8 data bits, no handshake, no parity and one stop bit;
            // LoadOptionSettings leaves all of these unchanged.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = 8;
            Handshake = Handshake.None;
            Parity = Parity.None;
            StopBits = System.IO.Ports.StopBits.One;

            // Called last so configured values win; for example, the response timeout, retry count
            // and status interval set by ElmoDevice.InitializeProperties are replaced with
            // configured ones.
            LoadOptionSettings();
        }

        /// <summary>
        /// Raise the event from derived class containing values that the derived class should not have access.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void HandleInterfacePortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string mn = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // Null arguments and null or empty property names stop here and never reach the base
            // handler.
            if (null == e)
            {
                return;
            }
            else if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }
            else
            {
                // Serial property names, including ConnectTimeout, are re-raised under this
                // device's matching properties; any other name goes to the base handler.
                switch (e.PropertyName)
                {
                    case "PortName":
                        OnPropertyChanged(nameof(PortName));
                        break;
                    case "BaudRate":
                        OnPropertyChanged(nameof(BaudRate));
                        break;
                    case "DataBits":
                        OnPropertyChanged(nameof(DataBits));
                        break;
                    case "Handshake":
                        OnPropertyChanged(nameof(Handshake));
                        break;
                    case "StopBits":
                        OnPropertyChanged(nameof(StopBits));
                        break;
                    case "Parity":
                        OnPropertyChanged(nameof(Parity));
                        break;
                    case "ConnectTimeout":
                        OnPropertyChanged(nameof(ConnectTimeout));
                        break;
                    default:
                        base.HandleInterfacePortPropertyChanged(sender, e);
                        break;

                }   // END switch (e.PropertyName)

            }   // END else

        }

    }

}
