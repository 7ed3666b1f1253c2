/*
 * Wraps an EnDat motor encoder device around a serial port. Each serial setting (port name, baud
 * rate, data bits, handshake, parity, stop bits and connect timeout) is forwarded to the base
 * class's InterfacePort when that port implements IInterfaceSerialControl. InitializeProperties
 * makes sure such a port exists, writes the serial defaults to it and then calls
 * LoadOptionSettings, so the stored timeout setting replaces the default. Connect moves
 * ConnectionState to Connecting, then to Connected, or to Cannot_Connect when the port throws.
 * ToString adds the current serial settings to the base description as comma-separated fields.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using PanTiltLibrary.Protocol.HIPERFACE.Commands;
using PanTiltLibrary.Protocol.HIPERFACE.Responses;

using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace PanTiltLibrary.Devices.MotorEncoders
{
    #region EnDatSerialDevice class

    [ComVisible(false)]
    public class EnDatSerialDevice :
        EnDatDevice,
        ISerialDevice
    {
        #region Constants

        /// <summary>
        /// Prefix for the trace messages written by this class's methods.
        /// </summary>
        private const string className = "EnDatMotorEncoderSerialDevice";

        /// <summary>
        /// Written to the port by InitializeProperties; public so callers can refer to this
        /// device's default of 19200 baud.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 19200;
        /// <summary>
        /// Applied by InitializeProperties, but LoadOptionSettings then overwrites it with the
        /// configured socket timeout unless reading that setting throws.
        /// </summary>
        private const int DEFAULT_CONNECT_TIMEOUT = 3000;
        private const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #endregion

        #region Properties

        /// <summary>
        /// Null when InterfacePort is null or is not a serial control, because of the as cast; each
        /// property below checks this and then returns a fallback value or ignores the write.
        /// </summary>
        protected IInterfaceSerialControl SerialPort
        {
            get { return InterfacePort as IInterfaceSerialControl; }
        }

        /// <summary>
        /// Reads -1 when no serial port is attached, and writes are dropped without error in that
        /// case, so values set before InterfacePort exists do not stick.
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
        /// Follows the same -1 fallback and dropped-write rule; LoadOptionSettings writes it after
        /// InitializeProperties has set the default.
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

        /// <summary>
        /// Falls back to Handshake.None with no serial port, so the reading matches the default and
        /// cannot show that no port is attached.
        /// </summary>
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

        /// <summary>
        /// An empty string here means that no serial port is attached, or that the port has no name
        /// yet.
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
        /// The fallback is StopBits.None, while InitializeProperties sets One, so ToString shows
        /// None for stop bits only when there is no serial port.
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

        public EnDatSerialDevice()
        {
            string MethodName = "::EnDatMotorEncoderSerialDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Requires an attached serial port that is not yet connected; otherwise it throws before
        /// ConnectionState changes. portName and baudRate go straight to the port's Connect and do
        /// not pass through the PortName and BaudRate properties.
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

            // Connecting is announced through OnPropertyChanged(null) before the attempt, so
            // listeners can show the pending state while the port opens.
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
                // Any exception from the port marks the device Cannot_Connect, and the exception
                // is then passed on to the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// Adds the connect timeout, read from DataManager's default socket timeout setting, to the
        /// base settings. An error from either step is traced and swallowed, so values already on
        /// the port stay in effect.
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

            // Fields follow the base text in this order: PortName, BaudRate, DataBits, Handshake,
            // StopBits, Parity. With no serial port the text ends in ",,-1,-1,None,None,None"; at
            // the defaults it ends in ",19200,8,None,One,None" after the port name.
            return base.ToString() + "," +
                PortName + "," + 
                BaudRate.ToString() + "," + 
                DataBits.ToString() + "," + 
                Handshake.ToString() + "," + 
                StopBits.ToString() + "," + 
                Parity.ToString();
        }

        /// <summary>
        /// Base initialisation runs first. The serial port is then created before any setter runs,
        /// since the setters do nothing without it.
        /// </summary>
        protected override void InitializeProperties()
        {
            string MethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, DebugManager.TRACE_INTERNAL_METHOD_TRACE, className + MethodName);

            base.InitializeProperties();

            // A null or disposed port is replaced with a new InterfaceSerialControl. A live port
            // is kept, so if it is not a serial control the setters below have no effect.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }
            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // The defaults give 19200 baud, 8 data bits, no handshake, no parity and one stop bit.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = 8;
            Handshake = Handshake.None;
            Parity = Parity.None;
            StopBits = StopBits.One;

            // Runs last, so the configured timeout replaces the 3000 default set just above.
            LoadOptionSettings();
        }
        #endregion
    }

    #endregion
}
