/*
 * Presents an audio amplifier reached over a serial line, adding serial settings to the inherited
 * amplifier device. Each serial setting passes through to the interface port when that port is an
 * IInterfaceSerialControl; without one, getters return fixed fallbacks and setters do nothing.
 * InitializeProperties creates a serial control if needed, applies the defaults declared here, and
 * then calls LoadOptionSettings, which can replace the connect timeout from shared settings.
 * Connect moves ConnectionState around the port's own connect call, and change notices from the
 * port are raised again under this device's property names. Equality compares and ToString lists
 * the serial settings on top of the base results.
 */
using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace AudioAmplifierLibrary.Devices
{
    using CommonLibrary.Devices;
    using CommonLibrary.IO;
    using CommonLibrary.Protocol;

    /// <summary>
    /// The root element name is the same text as className, which InitializeProperties also assigns
    /// to ReadXmlEndElementName. The serial settings are marked XmlIgnore, so they are not part of
    /// the serialized form.
    /// </summary>
    [XmlRoot("AudioAmplifierSerialDevice")]
    [ComVisible(false)]
    public sealed class AudioAmplifierSerialDevice :
        AudioAmplifierDevice, IAudioAmplifierSerialDevice
    {
        // public constants
        public const string className = "AudioAmplifierSerialDevice";

        /// <summary>
        /// InitializeProperties applies this to the port, so a new device starts at 19200 until
        /// something later changes it.
        /// </summary>
        public const int    DEFAULT_BAUD_RATE       = 19200;                        // 19.2 kbaud

        public const int    DEFAULT_DATA_BITS       = 8;

        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;

        public const Parity DEFAULT_PARITY = Parity.None;

        public const StopBits DEFAULT_STOP_BITS = StopBits.One;

        /// <summary>
        /// This is only the starting connect timeout. LoadOptionSettings, run at the end of
        /// InitializeProperties, replaces it with the shared socket timeout setting when that load
        /// succeeds.
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;

        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;                   // 1 k of characters

        // private properties
        [XmlIgnore]
        private IInterfaceSerialControl SerialPort
        {
            get
            {
                // The as-cast gives null when no port is set or the port is not a serial control.
                // Every property below and Connect test for that null.
                return (InterfacePort as IInterfaceSerialControl);
            }
        }

        // public properties
        [XmlIgnore]
        public int BaudRate
        {
            get
            {
                // Without a serial port this getter reports -1, which is not a real baud rate, and
                // the setter drops the value. The other settings follow the same pattern with -1,
                // None or an empty name.
                if (SerialPort == null)
                {
                    return -1;
                }
                else
                {
                    return SerialPort.BaudRate;
                }
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }
                else
                {
                    SerialPort.BaudRate = value;
                }
            }
        }
        [XmlIgnore]
        public int ConnectTimeout
        {
            get
            {
                if (SerialPort == null)
                {
                    return -1;
                }
                else
                {
                    return SerialPort.ConnectTimeout;
                }
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }
                else
                {
                    SerialPort.ConnectTimeout = value;
                }
            }
        }

        [XmlIgnore]
        public int DataBits
        {
            get
            {
                if (SerialPort == null)
                {
                    return -1;
                }
                else
                {
                    return SerialPort.DataBits;
                }
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }
                else
                {
                    SerialPort.DataBits = value;
                }
            }
        }

        [XmlIgnore]
        public Handshake Handshake
        {
            get
            {
                if (SerialPort == null)
                {
                    return Handshake.None;
                }
                else
                {
                    return SerialPort.Handshake;
                }
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }
                else
                {
                    SerialPort.Handshake = value;
                }
            }
        }

        [XmlIgnore]
        public Parity Parity
        {
            get
            {
                if (SerialPort == null)
                {
                    return Parity.None;
                }
                else
                {
                    return SerialPort.Parity;
                }
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }
                else
                {
                    SerialPort.Parity = value;
                }
            }
        }

        [XmlIgnore]
        public string PortName
        {
            get
            {
                if (SerialPort == null)
                {
                    return string.Empty;
                }
                else
                {
                    return SerialPort.PortName;
                }
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }
                else
                {
                    SerialPort.PortName = value;
                }
            }
        }

        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                if (SerialPort == null)
                {
                    // With no port this reports None, not the DEFAULT_STOP_BITS value of One.
                    return StopBits.None;
                }
                else
                {
                    return SerialPort.StopBits;
                }
            }
            set
            {
                if (SerialPort == null)
                {
                    return;
                }
                else
                {
                    SerialPort.StopBits = value;
                }
            }
        }

        // constructor
        public AudioAmplifierSerialDevice()
            : base()
        {
            const string THIS_METHOD = "::AudioAmplifierSerialDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, LoggingLevel.Device, className + THIS_METHOD);
        }

        // public methods
        public void Connect(
            string  portName,
            int     baudRate)
        {
            const string THIS_METHOD = "::Connect(String, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, LoggingLevel.Device, className + THIS_METHOD);

            // Both checks run before ConnectionState changes, so a missing or already connected
            // port leaves the state as it was.
            if (SerialPort == null)
            {
                throw new NullReferenceException(className + THIS_METHOD + ": SerialPort == null");
            }
            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + THIS_METHOD + ": SerialPort.Connected == true");
            }

            ConnectionState = ConnectionStateType.Connecting;
            // Passing null as the name is the PropertyChangedEventArgs convention for all
            // properties. It is raised after the state moves to Connecting and before the port is
            // opened.
            OnPropertyChanged(null);
            try
            {
                SerialPort.Connect(
                    portName      : portName,
                    baudRate      : baudRate);

                // If the port returns without throwing but does not report Connected, the state
                // stays at Connecting.
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // Any failure from the port marks the device Cannot_Connect, and the same
                // exception is then thrown on to the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        public override void LoadOptionSettings()
        {
            const string THIS_METHOD = "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Information, LoggingLevel.Application, className + THIS_METHOD);

            // Errors from the base load or from the timeout assignment are logged and swallowed.
            // An exception in base.LoadOptionSettings therefore also skips the connect timeout
            // update.
            try
            {
                base.LoadOptionSettings();

                    // timing settings
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, LoggingLevel.System, className + THIS_METHOD + ": Error loading option settings: " + ex.ToString());
            }
        }

        public override string ToString()
        {
            const string THIS_METHOD = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, LoggingLevel.Device, className + THIS_METHOD);

            // Settings are joined by commas in the order port, baud, data bits, handshake, stop
            // bits, parity, and ConnectTimeout is not included. With no serial port the result is
            // the base text followed by ",,-1,-1,None,None,None".
            return
                base.ToString() + "," +
                PortName + "," +
                BaudRate.ToString() + "," +
                DataBits.ToString() + "," +
                Handshake.ToString() + "," +
                StopBits.ToString() + "," +
                Parity.ToString();
        }

        protected override void InitializeProperties()
        {
            const string THIS_METHOD = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, LoggingLevel.Device, className + THIS_METHOD);

            // This is set before the base call, so the port type is already serial while
            // base.InitializeProperties runs.
            InterfacePortType = InterfacePortTypes.serial_interface;

            base.InitializeProperties();

            // Without a live serial control the setters below would silently drop the defaults, so
            // a missing or disposed port is replaced first.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

                // serial port settings
            BaudRate        = DEFAULT_BAUD_RATE;

                // timing settings
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;

            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;

                // reader/writer settings
            ReadXmlEndElementName = className;

            // This runs last so that the connect timeout from shared settings overrides the value
            // of 9000 set above.
            LoadOptionSettings();
        }

        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string THIS_METHOD = "::HandleInterfacePortPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, LoggingLevel.Device, className + THIS_METHOD);

            // Null events and empty names stop here and are not passed to the base handler.
            if (e == null)
            {
                return;
            }
            if (String.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            // Each serial setting the port reports is raised again under this device's property of
            // the same name and returns without calling the base. Any other name falls through to
            // the base handler.
            switch (e.PropertyName)
            {
                case nameof(InterfaceSerialControl.BaudRate):
                {
                    OnPropertyChanged("BaudRate");
                    return;
                }

                case nameof(InterfaceSerialControl.ConnectTimeout):
                {
                    OnPropertyChanged("ConnectTimeout");
                    return;
                }

                case nameof(InterfaceSerialControl.DataBits):
                {
                    OnPropertyChanged("DataBits");
                    return;
                }

                case nameof(InterfaceSerialControl.Handshake):
                {
                    OnPropertyChanged(nameof(Handshake));
                    return;
                }

                case nameof(InterfaceSerialControl.Parity):
                {
                    OnPropertyChanged(nameof(Parity));
                    return;
                }

                case nameof(InterfaceSerialControl.PortName):
                {
                    OnPropertyChanged(nameof(PortName));
                    return;
                }

                case nameof(InterfaceSerialControl.StopBits):
                {
                    OnPropertyChanged(nameof(StopBits));  
                    return;
                }
            }

            base.HandleInterfacePortPropertyChanged(sender, e);
        }

        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const string THIS_METHOD = "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, LoggingLevel.Device, className + THIS_METHOD);

            // The base comparison runs first, and then both sides must be this serial type, so
            // here a serial device never equals a device of another type.
            if (!base.Equals(a, b))
            {
                return false;
            }

            AudioAmplifierSerialDevice aDevice = a as AudioAmplifierSerialDevice;
            AudioAmplifierSerialDevice bDevice = b as AudioAmplifierSerialDevice;
            if (aDevice == null || bDevice == null)
            {
                return false;
            }

            // Settings are compared through the property getters. Two devices that both lack a
            // serial port therefore match on all seven settings, because each side gives the same
            // fallbacks.
            if (aDevice.BaudRate != bDevice.BaudRate)
            {
                return false;
            }
            if (aDevice.ConnectTimeout != bDevice.ConnectTimeout)
            {
                return false;
            }

            if (aDevice.DataBits != bDevice.DataBits)
            {
                return false;
            }
            if (aDevice.Handshake != bDevice.Handshake)
            {
                return false;
            }
            if (aDevice.Parity!= bDevice.Parity)
            {
                return false;
            }
            if (aDevice.PortName != bDevice.PortName)
            {
                return false;
            }
            if (aDevice.StopBits != bDevice.StopBits)
            {
                return false;
            }

            return true;
        }
    }
}
