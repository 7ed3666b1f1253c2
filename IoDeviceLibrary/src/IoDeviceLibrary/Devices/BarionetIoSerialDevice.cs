/*
 * Models a Barionet controller reached over a serial line, where every serial setting passes
 * through to the interface port cast to IInterfaceSerialControl. When that port is missing or of
 * another kind, getters give fixed fallbacks and setters are dropped. InitializeProperties marks
 * the port type as serial and lets the base set up. It then makes sure a serial control exists,
 * writes the code defaults, and finally lets LoadOptionSettings lay stored settings over them.
 * Connect moves ConnectionState from Connecting to Connected or Cannot_Connect. StartupQuery
 * queues the version and I/O list commands, port change notifications are raised again under this
 * device's names, and Equals adds every serial setting to the base comparison.
 */
#region using

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Timers;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;


using IoDeviceLibrary.Protocol.Barix;
using System.Linq;

#endregion

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Serial variant of the Barionet controller. Serial properties forward to the interface port
    /// when it is an IInterfaceSerialControl; otherwise getters return fixed fallbacks and setters
    /// do nothing.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [XmlRoot("BarionetIoSerialDevice")]
    public sealed class BarionetIoSerialDevice : BarionetIoDevice
                                                  , IBarionetIoSerialDevice
    {
        #region Public Constants

        /// <summary>
        /// The same string is the trace prefix and the ReadXmlEndElementName set in
        /// InitializeProperties, and it matches the XmlRoot name, so all three should change
        /// together.
        /// </summary>
        private const string className = "BarionetIoSerialDevice";

        /// <see cref="SerialPort.BaudRate"/>
        public const int DEFAULT_BAUD_RATE = 19200;

        /// <see cref="SerialPort.DataBits"/>
        public const int DEFAULT_DATA_BITS = 8;

        /// <see cref="SerialPort.Handshake"/>
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;

        /// <see cref="SerialPort.Parity"/>
        public const Parity DEFAULT_PARITY = Parity.None;

        /// <see cref="SerialPort.StopBits"/>
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;

        /// <see cref="SerialPort.ReadTimeout"/>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;

        /// <see cref="SerialPort.WriteBufferSize"/>
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #endregion

        #region Barionet Iserial Port Properties

        /// <summary>
        /// Null when InterfacePort is missing or is not serial. Every property below checks this
        /// first.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSerialControl SerialPort
        {
            get
            {
                // Each access reads InterfacePort again, so a port swapped in later is seen at
                // once; no reference to the control is kept in this class.
                var controlPort = InterfacePort as IInterfaceSerialControl;
                // The as-cast gives null instead of throwing when the port is some other control
                // type, and that null is what sends every property below to its fallback.
                if (controlPort != null)
                    return (controlPort);
                else
                    return (null);
            }
        }

        [XmlIgnore]
        public int BaudRate
        {
            get
            {
                // -1 means there is no serial control, not a baud rate.
                if (SerialPort == null)
                    return (-1);
                else
                    return (SerialPort.BaudRate);
            }
            // Without a serial control the write is lost with no trace or exception, so values set
            // before a serial control exists are not kept anywhere; this holds for every setter in
            // this class.
            set
            {
                if (SerialPort == null)
                    return;
                else
                    SerialPort.BaudRate = value;
            }
        }

        /// <see cref="SerialPort.ReadTimeout"/>
        [XmlIgnore]
        public int ConnectTimeout
        {
            get
            {
                // The value -1 means there is no serial control.
                if (SerialPort == null)
                    return (-1);
                else
                    return (SerialPort.ConnectTimeout);
            }
            set
            {
                if (SerialPort == null)
                    return;
                else
                    SerialPort.ConnectTimeout = value;
            }
        }

        [XmlIgnore]
        public int DataBits
        {
            get
            {
                // As with BaudRate, -1 marks a missing serial control, and ToString prints it as
                // it is.
                if (SerialPort == null)
                    return (-1);
                else
                    return (SerialPort.DataBits);
            }
            set
            {
                if (SerialPort == null)
                    return;
                else
                    SerialPort.DataBits = value;
            }
        }

        [XmlIgnore]
        public Handshake Handshake
        {
            get
            {
                // None is both the fallback and DEFAULT_HANDSHAKE, so this value alone can't tell
                // a missing serial control from a configured one.
                if (SerialPort == null)
                    return Handshake.None;
                else
                    return (SerialPort.Handshake);
            }
            set
            {
                if (SerialPort == null)
                    return;
                else
                    SerialPort.Handshake = value;
            }
        }

        [XmlIgnore]
        public Parity Parity
        {
            get
            {
                // None is also DEFAULT_PARITY, so the same ambiguity as Handshake applies.
                if (SerialPort == null)
                    return Parity.None;
                else
                    return (SerialPort.Parity);
            }
            set
            {
                if (SerialPort == null)
                    return;
                else
                    SerialPort.Parity = value;
            }
        }

        [XmlIgnore]
        public string PortName
        {
            get
            {
                // The empty fallback compares equal under the string inequality in Equals, so two
                // devices that both lack a serial control match on PortName.
                if (SerialPort == null)
                    return (string.Empty);
                else
                    return (SerialPort.PortName);
            }
            set
            {
                if (SerialPort == null)
                    return;
                else
                    SerialPort.PortName = value;
            }
        }

        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                // StopBits.None is the fallback when there is no serial control, even though the
                // default setting is One.
                if (SerialPort == null)
                    return StopBits.None;
                else
                    return (SerialPort.StopBits);
            }
            set
            {
                if (SerialPort == null)
                    return;
                else
                    SerialPort.StopBits = value;
            }
        }

        #endregion

        #region Public Members

        #region ICommunicationsDevice 

        /// <summary>
        /// Only the trace happens here; none of the serial defaults are written in this
        /// constructor.
        /// </summary>
        public BarionetIoSerialDevice()
            : base()
        {
            var methodName = @"::" + nameof(BarionetIoSerialDevice);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            return;
        }

        /// <remarks>
        /// Do Not use m_InterfacePort in this Method.  A race condition exists if you do.
        /// Use the InterfacePort property!
        /// </remarks>
        public void Connect(string portName, int baudRate)
        {
            var methodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            // Fails before ConnectionState changes, so an unusable port leaves the state as it
            // was.
            if (SerialPort == null)
                throw new NullReferenceException(className + methodName +
                    ": SerialPort == null");

            // An open port is refused with InvalidOperationException, so changing portName or
            // baudRate through this method only works while the port is closed.
            if (SerialPort.Connected)
                throw new InvalidOperationException(className + methodName +
                    ": SerialPort.Connected == true");

            ConnectionState = ConnectionStateType.Connecting;

            // Listeners are told about Connecting before the call that may block; no explicit
            // OnPropertyChanged call follows the Connected or Cannot_Connect assignments below.
            OnPropertyChanged();

            try
            {
                // The arguments go straight to the control; PortName and BaudRate are not written
                // through this class's setters first.
                SerialPort.Connect(portName, baudRate);

                // If the port is still not open after Connect returns, the state stays at
                // Connecting.
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                ConnectionState = ConnectionStateType.Cannot_Connect;

                // The state is set before rethrowing. "throw ex" restarts the stack trace here.
                throw ex;
            }

            return;
        }

        /// <summary>
        /// Exceptions are logged and swallowed so that construction can continue with the code
        /// defaults.
        /// </summary>
        public override void LoadOptionSettings()
        {
            var methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, SourcelID.SettingsFile, className + methodName);

            try
            {
                // If the base load throws, the catch also skips the ConnectTimeout step, which
                // then keeps DEFAULT_CONNECT_TIMEOUT, 9000. Otherwise ConnectTimeout takes the
                // socket timeout setting, because no serial-specific timeout is read here.
                base.LoadOptionSettings();

                // Specific LoadOptionSettings() for BarionetIoSerialDevice Settings.
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeOut;

            }
            catch (Exception ex)
            {
                // The full exception text goes to the error trace; nothing is rethrown, so
                // InitializeProperties always completes.
                Debugging.TRACE_EVENT(TraceEventType.Error, SourcelID.Errors,
                    className + methodName + ": Error loading option settings: " + ex.ToString());
            }

            return;
        }

        public override string ToString()
        {
            var methodName = @"::ToString";
            // The fields come after the base text in a fixed order: port name, baud rate, data
            // bits, handshake, stop bits, parity.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            // A missing serial control shows up here as an empty port name, -1 values and None
            // enums.
            return (
                      base.ToString()
                    + "," + PortName
                    + "," + BaudRate.ToString()
                    + "," + DataBits.ToString()
                    + "," + Handshake.ToString()
                    + "," + StopBits.ToString()
                    + "," + Parity.ToString()
                );
        }

        #endregion

        #endregion

        #region Protected Members

        /// <summary>
        /// The order is port type, base setup, serial control, code defaults, then stored settings.
        /// For example, with a stored socket timeout of 5000, ConnectTimeout is 9000 after the
        /// defaults step and 5000 after LoadOptionSettings.
        /// </summary>
        protected override void InitializeProperties()
        {
            var methodName = @"::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            // Set before base.InitializeProperties, which may depend on the port type when it sets
            // up its own state.
            InterfacePortType = InterfacePortTypes.serial_interface;

            base.InitializeProperties();

            // A disposed or missing port is replaced, so that the serial setters below have
            // something to write to.
            if (InterfacePort == null || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialControl();
            }

            // These setters take effect only because the step above guarantees a serial control.
            // PortName gets no default here, so it keeps whatever the control starts with.
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;

            // The class name doubles as the XML end element name, matching the XmlRoot name on
            // this class.
            ReadXmlEndElementName = className;

            // This needs to be called after all of the defaults are set, otherwise
            //   the defaults from teh settings file are overwritten!
            LoadOptionSettings();

            return;
        }

        protected override void StartupQuery()
        {
            var methodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            // The base queries go first, then Version, then Iolist, and all are queued in that
            // order on every startup.
            base.StartupQuery();

            IoDeviceLibrary.Protocol.Barix.Commands.Version deviceVersion;
            deviceVersion = new IoDeviceLibrary.Protocol.Barix.Commands.Version();
            AddCommandToTransmitQueue(deviceVersion);

            IoDeviceLibrary.Protocol.Barix.Commands.Iolist ioSettings;
            ioSettings = new IoDeviceLibrary.Protocol.Barix.Commands.Iolist();
            AddCommandToTransmitQueue(ioSettings);

            return;
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Each serial setting change on the port is raised again as a change of this device under
        /// the same name. Every other name goes to the base handler.
        /// </summary>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var methodName = @"::HandleInterfacePortPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            // A null event or an empty name is dropped here and never reaches the base handler.
            if (e == null)
                return;

            if (string.IsNullOrEmpty(e.PropertyName))
                return;

            switch (e.PropertyName)
            {
                // nameof gives the plain member name, such as BaudRate, so a match depends on the
                // port raising exactly those strings.
                case (nameof(CommonLibrary.Devices.ISerialDevice.BaudRate)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.ISerialDevice.BaudRate));
                    break;
                case (nameof(CommonLibrary.Devices.ISerialDevice.ConnectTimeout)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.ISerialDevice.ConnectTimeout));
                    break;
                case (nameof(CommonLibrary.Devices.ISerialDevice.DataBits)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.ISerialDevice.DataBits));
                    break;
                case (nameof(CommonLibrary.Devices.ISerialDevice.Handshake)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.ISerialDevice.Handshake));
                    break;
                case (nameof(CommonLibrary.Devices.ISerialDevice.Parity)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.ISerialDevice.Parity));
                    break;
                case (nameof(CommonLibrary.Devices.ISerialDevice.PortName)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.ISerialDevice.PortName));
                    break;
                case (nameof(CommonLibrary.Devices.ISerialDevice.StopBits)):
                    OnPropertyChanged(nameof(CommonLibrary.Devices.ISerialDevice.StopBits));
                    break;
                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }

            return;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Compares every serial setting including ConnectTimeout, after base equality. Objects
        /// that are not both serial devices are never equal.
        /// </summary>
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, SourcelID.DeviceErrors, className + methodName);

            var baseEquals = base.Equals(a, b);
            if (baseEquals == false)
            {
                return (false);
            }

            // The cast is to the concrete serial class, so any other ICommunicationsDevice is
            // unequal, even one with the same serial settings.
            var device1 = a as BarionetIoSerialDevice;
            var device2 = b as BarionetIoSerialDevice;

            if (device1 == null || device2 == null)
            {
                return (false);
            }

            // Fallback values take part too: two devices that both lack a serial control match on
            // every field below (-1, empty string, None).
            if (device1.BaudRate != device2.BaudRate)
            {
                return (false);
            }
            if (device1.ConnectTimeout != device2.ConnectTimeout)
            {
                return (false);
            }
            if (device1.DataBits != device2.DataBits)
            {
                return (false);
            }
            if (device1.Handshake != device2.Handshake)
            {
                return (false);
            }
            if (device1.Parity != device2.Parity)
            {
                return (false);
            }
            if (device1.PortName != device2.PortName)
            {
                return (false);
            }
            if (device1.StopBits != device2.StopBits)
            {
                return (false);
            }

            return (true);
        }

        #endregion
    }
}
