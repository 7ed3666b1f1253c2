/*
 * Wraps a HIPERFACE motor encoder device around a serial port. The port name, baud rate, data
 * bits, handshake, parity, stop bits and connect timeout are forwarded to the base InterfacePort
 * whenever it implements IInterfaceSerialControl. InitializeProperties ensures a usable serial
 * port, applies defaults of 9600 baud 8N1 and then loads option settings, which replace the
 * connect timeout. Connect reports progress through ConnectionState, and ToString adds the serial
 * settings to the base text.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace PanTiltLibrary.Devices.MotorEncoders
{
    #region HiperfaceSerialDevice class

    [ComVisible(false)]
    public class HiperfaceSerialDevice :
        HiperfaceDevice,
        ISerialDevice
    {
        #region Constants

        /// <summary>
        /// Prefix for the trace messages written by this class's methods.
        /// </summary>
        private const string className = "HiperfaceMotorEncoderSerialDevice";

        /// <summary>
        /// Written to the port by InitializeProperties; this device defaults to 9600 baud, half the
        /// EnDat serial default of 19200.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 9600;
        /// <summary>
        /// Only lasts until LoadOptionSettings replaces it with the configured socket timeout,
        /// unless reading that setting throws.
        /// </summary>
        private const int DEFAULT_CONNECT_TIMEOUT = 3000;
        private const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #endregion

        #region Properties

        /// <summary>
        /// The as cast yields null for a missing port or for a port that is not a serial control;
        /// each property below then returns a fallback value or drops the write.
        /// </summary>
        protected IInterfaceSerialControl SerialPort
        {
            get { return InterfacePort as IInterfaceSerialControl; }
        }

        /// <summary>
        /// Returns -1 and ignores writes when no serial port is attached, so setting it before
        /// InitializeProperties has no effect.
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

        /// <summary>
        /// Uses the same -1 and ignored-write rule; LoadOptionSettings overwrites whatever
        /// InitializeProperties put here.
        /// </summary>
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

        /// <summary>
        /// Parity.None is both the fallback and the default, so a None reading does not show
        /// whether a port is attached.
        /// </summary>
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

        /// <summary>
        /// Empty when there is no serial port, or when the attached port has no name.
        /// </summary>
        public string PortName
        {
            get
            {
                if (SerialPort == null) return string.Empty;
                return SerialPort.PortName;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.PortName = value;
            }
        }

        /// <summary>
        /// The fallback StopBits.None differs from the One default, so None appears only when no
        /// serial port is attached.
        /// </summary>
        public StopBits StopBits
        {
            get
            {
                if (SerialPort == null) return StopBits.None;
                return SerialPort.StopBits;
            }
            set
            {
                if (SerialPort == null) return;
                SerialPort.StopBits = value;
            }
        }

        #endregion

        #region Constructor

        public HiperfaceSerialDevice()
        {
            string MethodName = "::HiperfaceMotorEncoderSerialDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Throws before any state change if there is no serial port or if it is already connected.
        /// The arguments go directly to the port's Connect and bypass the PortName and BaudRate
        /// properties.
        /// </summary>
        public virtual void Connect(string portName, int baudRate)
        {
            string MethodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            if (SerialPort == null)
            {
                throw new NullReferenceException(className + MethodName + ": SerialPort == null");
            }
            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + MethodName + ": SerialPort.Connected == true");
            }

            // Listeners are told of the Connecting state through OnPropertyChanged(null) before
            // the port is opened.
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
                // A failure from the port sets Cannot_Connect, and the exception is passed on to
                // the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// Reads the connect timeout from DataManager after the base settings. Errors are traced
        /// and not passed on, leaving the values already on the port in place.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string MethodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, DebugManager.TRACE_INTERNAL_INFORMATION, className + MethodName);

            try
            {
                base.LoadOptionSettings();

                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, DebugManager.TRACE_INTERNAL_ERROR, className + MethodName + ": Error loading option settings: " + e.ToString());
            }
        }

        public override string ToString()
        {
            string MethodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            // Fields after the base text: PortName, BaudRate, DataBits, Handshake, StopBits,
            // Parity. At the defaults the text ends ",9600,8,None,One,None" after the port name;
            // with no port it ends ",,-1,-1,None,None,None".
            return base.ToString() + "," +
                PortName + "," +
                BaudRate.ToString() + "," +
                DataBits.ToString() + "," +
                Handshake.ToString() + "," +
                StopBits.ToString() + "," +
                Parity.ToString();
        }

        /// <summary>
        /// After base initialisation, the serial port must exist before the defaults are written,
        /// since the setters do nothing without one.
        /// </summary>
        protected override void InitializeProperties()
        {
            string MethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            base.InitializeProperties();

            // A disposed or missing port is replaced by a new InterfaceSerialControl, and a live
            // port is reused as it is.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }
            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // The defaults give 9600 baud, 8 data bits, no handshake, no parity and one stop bit.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = 8;
            Handshake = Handshake.None;
            Parity = Parity.None;
            StopBits = StopBits.One;

            // Runs last, so the configured timeout replaces the 3000 default.
            LoadOptionSettings();
        }
        #endregion
    }

    #endregion
}
