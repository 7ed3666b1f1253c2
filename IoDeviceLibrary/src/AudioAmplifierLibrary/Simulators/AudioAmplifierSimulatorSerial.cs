/*
 * Simulates an audio amplifier on a serial port and passes every command it receives to
 * AnswerRequest. Its serial settings pass straight through to InterfacePort viewed as an
 * IInterfaceSerialListener. With no such listener, reads return a fallback and writes are ignored.
 * InitializeProperties marks the port type as serial, creates a listener if needed and applies
 * fixed defaults, then LoadOptionSettings replaces the connect timeout from the stored settings.
 * Connect moves ConnectionState to Connecting and then to Connected or Cannot_Connect. Listener
 * property changes are re-raised under the same names on this simulator.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;

namespace AudioAmplifierLibrary.Simulators
{
    [XmlRootAttribute("AudioAmplifierSimulatorSerial")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class AudioAmplifierSimulatorSerial : AudioAmplifierLibrary.Devices.AudioAmplifierDevice, IAudioAmplifierSimulatorSerial
    {
        #region class fields

        /// <summary>
        /// Used in trace text and assigned to ReadXmlEndElementName, with the same text as the
        /// XmlRoot name.
        /// </summary>
        private const string className = "AudioAmplifierSimulatorSerial";

        public const int DEFAULT_BAUD_RATE = 19200;

        public const int DEFAULT_DATA_BITS = 8;

        public const System.IO.Ports.Handshake DEFAULT_HANDSHAKE = System.IO.Ports.Handshake.None;

        public const System.IO.Ports.Parity DEFAULT_PARITY = System.IO.Ports.Parity.None;

        public const System.IO.Ports.StopBits DEFAULT_STOP_BITS = System.IO.Ports.StopBits.One;

        /// <summary>
        /// Applied in InitializeProperties and then replaced by LoadOptionSettings with the stored
        /// socket timeout.
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000; // milliseconds

        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #endregion class fields

        #region class properties

        /// <summary>
        /// Resolved with an as-cast on each access, so it is null when InterfacePort is null or not
        /// a serial listener. Every property below checks for that.
        /// </summary>
        [XmlIgnore]
        private CommonLibrary.IO.IInterfaceSerialListener SerialPort
        {
            get { return this.InterfacePort as CommonLibrary.IO.IInterfaceSerialListener; }
        }

        #endregion class properties

        #region public properties

        /// <summary>
        /// -1 is the fallback without a listener, and ToString prints that value as it is.
        /// </summary>
        [XmlIgnore]
        public int BaudRate
        {
            get
            {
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

        [XmlIgnore]
        public int ConnectTimeout
        {
            get
            {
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

        [XmlIgnore]
        public int DataBits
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

        [XmlIgnore]
        public System.IO.Ports.Handshake Handshake
        {
            get
            {
                if (this.SerialPort == null)
                {
                    return System.IO.Ports.Handshake.None;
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

        [XmlIgnore]
        public System.IO.Ports.Parity Parity
        {
            get
            {
                if (this.SerialPort == null)
                {
                    return System.IO.Ports.Parity.None;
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
        /// Empty without a listener. Connect takes its own portName argument rather than reading
        /// this property.
        /// </summary>
        [XmlIgnore]
        public string PortName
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
        /// StopBits.None is returned when no listener is attached, while InitializeProperties sets
        /// One when a listener exists.
        /// </summary>
        [XmlIgnore]
        public System.IO.Ports.StopBits StopBits
        {
            get
            {
                if (this.SerialPort == null)
                {
                    return System.IO.Ports.StopBits.None;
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

        #endregion public properties

        #region public methods

        /// <summary>
        ///     Constructor
        /// </summary>
        public AudioAmplifierSimulatorSerial()
        {
            const string THIS_METHOD = "::AudioAmplifierSimulatorSerial";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + THIS_METHOD);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="baudRate"></param>
        public void Connect(string portName, int baudRate)
        {
            const string THIS_METHOD = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + THIS_METHOD);

            // Throws before touching ConnectionState when no serial listener is attached or it is
            // already connected.
            if (this.SerialPort == null)
            {
                throw new NullReferenceException(className + THIS_METHOD + ": SerialPort == null");
            }

            if (this.SerialPort.Connected)
            {
                throw new InvalidOperationException(className + THIS_METHOD + ": SerialPort.Connected == true");
            }

            // Intermediate (i.e., not CannotConnect) values:
            // Needed if the SerialInterface does not already have these values set:
            // 
            this.ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged();

            try
            {
                this.SerialPort.Connect(portName, baudRate);

                // If the listener's Connect returns without reporting a connection,
                // ConnectionState is left at Connecting here.
                if (this.SerialPort.Connected)
                {
                    this.ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // Cannot_Connect is recorded before the rethrow, so the device state shows the
                // failure even though the caller also gets the exception.
                this.ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string THIS_METHOD = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, 8, 
                className + THIS_METHOD);

            // Any exception while loading is only logged, and settings already applied stay in
            // effect.
            try
            {
                // Base settings load first. ConnectTimeout then takes the stored socket timeout
                // setting, replacing DEFAULT_CONNECT_TIMEOUT, and the value is dropped if no
                // listener is attached.
                base.LoadOptionSettings();

                // The current (i.e., not default) SerialPort settings will be returned:
                // 
                this.ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                    className + THIS_METHOD + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            const string THIS_METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + THIS_METHOD);

            // Base text followed by the serial settings. With no listener attached the suffix is
            // ",,-1,-1,None,None,None".
            return base.ToString() + ","
                + this.PortName + ","
                + this.BaudRate + ","
                + this.DataBits + ","
                + this.Handshake + ","
                + this.StopBits + ","
                + this.Parity;
        }

        #endregion public methods

        #region protected methods

        protected override void InitializeProperties()
        {
            const string THIS_METHOD = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, 
                className + THIS_METHOD);

            // Assigned before the base call, so anything the base initialisation reads from
            // InterfacePortType already says serial.
            this.InterfacePortType = InterfacePortTypes.serial_interface;

            base.InitializeProperties();

            // CommunicationsInterface is supplied by the Device base class:
            if (this.InterfacePort == null || InterfacePort.Disposed)
            {
                // Created only if the base left no live port, and before the setters below, which
                // would otherwise be dropped.
                this.InterfacePort = new InterfaceSerialListener();
            }
            
            // This class inherits from the ICommunicationsDevice and implements the ISerialDevice interface:
            this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            // Built-in serial defaults. Only ConnectTimeout is later overwritten, by
            // LoadOptionSettings.
            this.BaudRate = DEFAULT_BAUD_RATE;
            this.ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            this.DataBits = DEFAULT_DATA_BITS;
            this.Handshake = DEFAULT_HANDSHAKE;
            this.Parity = DEFAULT_PARITY;
            this.StopBits = DEFAULT_STOP_BITS;

            this.ReadXmlEndElementName = className;

            // Called last so the stored setting overrides the default timeout set above.
            LoadOptionSettings();
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string THIS_METHOD = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + THIS_METHOD);

            // A null argument or an empty property name is ignored and never reaches the base
            // handler.
            if (e == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            // Listener property names are re-raised under the same name on this simulator so
            // bindings see changes; any other name goes to the base handler.
            switch (e.PropertyName)
            {
                case "BaudRate": OnPropertyChanged("BaudRate"); break;
                case "ConnectTimeout": OnPropertyChanged("ConnectTimeout"); break;
                case "DataBits": OnPropertyChanged("DataBits"); break;
                case "Handshake": OnPropertyChanged("Handshake"); break;
                case "Parity": OnPropertyChanged("Parity"); break;
                case "PortName": OnPropertyChanged("PortName"); break;
                case "StopBits": OnPropertyChanged("StopBits"); break;
                default: base.HandleInterfacePortPropertyChanged(sender, e); break;
            }
        }

        /// <summary>A request received is answered as the board answers it.</summary>
        protected override void ProcessReceivedMessage(CommonLibrary.Protocol.IDeviceCommand command)
        {
            // No filtering happens here; each command received goes straight to AnswerRequest.
            AnswerRequest(command);
        }

        #endregion protected methods
    }
}
