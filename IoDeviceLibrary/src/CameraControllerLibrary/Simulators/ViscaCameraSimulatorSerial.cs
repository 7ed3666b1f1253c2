/*
 * Simulates a VISCA camera that is reached over a serial port. Its line settings forward to the
 * serial listener held in InterfacePort, and without such a listener the getters return fallback
 * values and the setters do nothing. InitializeProperties creates the listener, applies 19200-baud
 * 8N1 defaults without handshaking and then loads the connect timeout from settings. Connect moves
 * ConnectionState through Connecting to Connected or Cannot_Connect, and listener change
 * notifications are re-raised under the same names.
 */
using CameraControllerLibrary.Protocol.Visca;
using CommonLibrary;
using static CommonLibrary.Debugging;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;

namespace CameraControllerLibrary.Simulators
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class ViscaCameraSimulatorSerial : ViscaCameraSimulator, ISerialDevice, IDisposable
    {
        public const string className = "ViscaCameraSimulatorSerial";
        public const int DEFAULT_BAUD_RATE = 19200;
        public const int DEFAULT_DATA_BITS = 8;
        public const System.IO.Ports.Handshake DEFAULT_HANDSHAKE = System.IO.Ports.Handshake.None;
        public const System.IO.Ports.Parity DEFAULT_PARITY = System.IO.Ports.Parity.None;
        public const System.IO.Ports.StopBits DEFAULT_STOP_BITS = System.IO.Ports.StopBits.One;
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        [System.Xml.Serialization.XmlIgnore]
        private IInterfaceSerialListener SerialPort { get { return this.InterfacePort as IInterfaceSerialListener; } }

        [XmlIgnore]
        public Int32 BaudRate
        {
            get
            {
                if (SerialPort != null)
                    return SerialPort.BaudRate;
                // -1 means there is no listener, not a baud rate.
                return -1;
            }
            set
            {
                if (SerialPort != null)
                    SerialPort.BaudRate = value;
            }
        }

        [XmlIgnore]
        public Int32 ConnectTimeout
        {
            get
            {
                if (SerialPort != null)
                    return SerialPort.ConnectTimeout;
                return -1;
            }
            set
            {
                if (SerialPort != null)
                    SerialPort.ConnectTimeout = value;
            }
        }

        [XmlIgnore]
        public Int32 DataBits
        {
            get
            {
                if (SerialPort != null)
                    return SerialPort.DataBits;
                return -1;
            }
            set
            {
                if (SerialPort != null)
                    SerialPort.DataBits = value;
            }
        }

        [XmlIgnore]
        public System.IO.Ports.Handshake Handshake
        {
            get
            {
                if (SerialPort != null)
                    return SerialPort.Handshake;
                return System.IO.Ports.Handshake.None;
            }
            set
            {
                if (SerialPort != null)
                    SerialPort.Handshake = value;
            }
        }

        [XmlIgnore]
        public System.IO.Ports.Parity Parity
        {
            get
            {
                if (SerialPort != null)
                    return SerialPort.Parity;
                // Returns Parity.None when there is no listener.
                return Parity.None;
            }
            set
            {
                if (SerialPort != null)
                    SerialPort.Parity = value;
            }
        }

        [XmlIgnore]
        public String PortName
        {
            get
            {
                if (SerialPort != null)
                    return SerialPort.PortName;
                return string.Empty;
            }
            set
            {
                if (SerialPort != null)
                    SerialPort.PortName = value;
            }
        }

        [XmlIgnore]
        public System.IO.Ports.StopBits StopBits
        {
            get
            {
                if (SerialPort != null)
                {
                    return SerialPort.StopBits;
                }
                // The fallback is StopBits.None, which differs from the One that
                // InitializeProperties applies, so None in ToString output can mean there is no
                // listener.
                return System.IO.Ports.StopBits.None;
            }
            set
            {
                if (SerialPort != null)
                    SerialPort.StopBits = value;
            }
        }

        public ViscaCameraSimulatorSerial() : base()
        {
            string methodName = "::ViscaCameraSimulatorSerial";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
        }

        public void Connect(string portName, int baudRate)
        {
            string methodName = "::Connect(String, int)";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The listener must exist and must not already be connected; either failure throws
            // before any state changes.
            if (SerialPort == null)
                throw new NullReferenceException(className + methodName + ": SerialPort == null");
            if (SerialPort.Connected)
                throw new InvalidOperationException(className + methodName + ": SerialPort.Connected == true");

            // A null name signals that every property may have changed. The state becomes
            // Connected only if the listener reports it after Connect. A return without a
            // connection leaves Connecting, and an exception sets Cannot_Connect and is rethrown.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged((string)null);

            try
            {
                SerialPort.Connect(portName, baudRate);
                if (SerialPort.Connected)
                    ConnectionState = ConnectionStateType.Connected;
            }
            catch (Exception e)
            {
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            TRACE_EVENT(TraceEventType.Information, 8, className + methodName);
            // Errors are logged and swallowed, so ConnectTimeout keeps its earlier value if
            // reading settings fails.
            try
            {
                base.LoadOptionSettings();
                // Read option settings from the APP.CONFIG file.
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception e)
            {
                TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <returns>String that represents this object.</returns>
        public override string ToString()
        {
            string methodName = "::ToString";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // With defaults this yields base text plus ",<port>,19200,8,None,One,None". Without a
            // listener it yields base text plus ",,-1,-1,None,None,None".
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
            string methodName = "::InitializeProperties";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            base.InitializeProperties();

            // A missing or disposed listener is replaced before the forwarding setters below run;
            // otherwise those setters would do nothing.
            if (this.InterfacePort == null || this.InterfacePort.Disposed)
            {
                this.InterfacePort = new InterfaceSerialListener();
            }

            // Marks the device as using a serial interface before the serial defaults are applied.
            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            BaudRate = DEFAULT_BAUD_RATE;
            // This 9000 ms default stays only if LoadOptionSettings fails; otherwise the
            // socket-timeout setting replaces it.
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;

            ReadXmlEndElementName = className;

            // Read option settings from the APP.CONFIG file.
            LoadOptionSettings();
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::HandleInterfacePortPropertyChanged";
            TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Null arguments and empty names are ignored. Serial property names are re-raised
            // unchanged on this object, and any other name goes to the base handler.
            if (e == null)
                return;

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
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

    } // End of class
} // End of namespace
