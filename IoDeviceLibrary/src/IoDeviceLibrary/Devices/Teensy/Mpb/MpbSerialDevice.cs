/*
 * Represents an MPB device reached over a serial line. Every serial setting is forwarded to the
 * IInterfaceSerialControl held in the inherited InterfacePort, and each one reads back a fixed
 * sentinel and ignores writes while no serial control is attached. InitializeProperties creates
 * the control if needed and applies the default settings. It then calls LoadOptionSettings, which
 * replaces the connect timeout with the stored setting. Connect moves ConnectionState through
 * Connecting to Connected or Cannot_Connect. Property-change events from the port are re-raised
 * under the same names, and equality adds a comparison of the serial settings to the base check.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO.Ports;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;

namespace IoDeviceLibrary.Devices.Teensy.Mpb
{
    [XmlRoot( MpbSerialDevice.className )]
    [System.Runtime.InteropServices.ComVisible( false )]
    public class MpbSerialDevice : MpbDevice, IMpbSerialDevice
    {
        // Class name for debugging
        public new const string className = "MpbSerialDevice";

        /// <summary>
        /// Defaults applied by InitializeProperties: 9600 baud, 8 data bits, no parity, one stop
        /// bit, no handshake.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 9600;
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Null when InterfacePort is unset or is not a serial control, and every property below
        /// tests for that case.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSerialControl SerialPort
        {
            get { return InterfacePort as IInterfaceSerialControl; }
        }

        [XmlIgnore]
        public int BaudRate
        {
            // -1 signals that no serial control is attached, and the setter then drops the value
            // silently. The DataBits and ConnectTimeout properties below follow the same pattern.
            get { if ( SerialPort == null ) return -1; else return SerialPort.BaudRate; }
            set { if ( SerialPort == null ) return; else SerialPort.BaudRate = value; }
        }

        [XmlIgnore]
        public int ConnectTimeout
        {
            get { if ( SerialPort == null ) return -1; else return SerialPort.ConnectTimeout; }
            set { if ( SerialPort == null ) return; else SerialPort.ConnectTimeout = value; }
        }

        [XmlIgnore]
        public int DataBits
        {
            get { if ( SerialPort == null ) return -1; else return SerialPort.DataBits; }
            set { if ( SerialPort == null ) return; else SerialPort.DataBits = value; }
        }

        [XmlIgnore]
        public Handshake Handshake
        {
            get { if ( SerialPort == null ) return Handshake.None; else return SerialPort.Handshake; }
            set { if ( SerialPort == null ) return; else SerialPort.Handshake = value; }
        }

        [XmlIgnore]
        public Parity Parity
        {
            get { if ( SerialPort == null ) return Parity.None; else return SerialPort.Parity; }
            set { if ( SerialPort == null ) return; else SerialPort.Parity = value; }
        }

        [XmlIgnore]
        public String PortName
        {
            // Returns an empty string with no port. Two port-less devices therefore compare equal
            // on this field.
            get { if ( SerialPort == null ) return string.Empty; else return SerialPort.PortName; }
            set { if ( SerialPort == null ) return; else SerialPort.PortName = value; }
        }

        [XmlIgnore]
        public StopBits StopBits
        {
            // Falls back to StopBits.None, unlike the One used by the default setting.
            get { if ( SerialPort == null ) return StopBits.None; else return SerialPort.StopBits; }
            set { if ( SerialPort == null ) return; else SerialPort.StopBits = value; }
        }

        // Constructors
        public MpbSerialDevice()
        {
            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16,
                className + "::MpbSerialDevice" );
        }

        // Public members
        public virtual void Connect( string portName, int baudRate )
        {
            string signatureString = "::Connect(String, int)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16,
                className + signatureString );

            // Connecting requires a serial control, created by InitializeProperties, and a port
            // that is not already open.
            if ( SerialPort == null )
                throw new NullReferenceException( className + signatureString + ": SerialPort == null" );

            if ( SerialPort.Connected )
                throw new InvalidOperationException( className + signatureString + ": SerialPort.Connected == true" );

            ConnectionState = ConnectionStateType.Connecting;
            // A null property name raises a change notification for the whole object, so listeners
            // reread every property.
            OnPropertyChanged( null );

            try
            {
                SerialPort.Connect( portName, baudRate );

                // If the port returns without reporting itself connected, no exception occurs and
                // the state stays at Connecting.
                if ( SerialPort.Connected )
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch ( Exception ex )
            {
                // Records the failure before rethrowing, so the state shows Cannot_Connect even
                // though the caller still sees the exception.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        public override void LoadOptionSettings()
        {
            string signatureString = "::LoadOptionSettings";
            Debugging.TRACE_EVENT( TraceEventType.Information, 8,
                className + signatureString );

            // Failures are only logged. If the base call throws, the connect timeout below is not
            // updated and keeps its previous value.
            try {
                base.LoadOptionSettings();

                // Replaces the DEFAULT_CONNECT_TIMEOUT set in InitializeProperties with the stored
                // setting. This works only because InitializeProperties calls this method after
                // setting the defaults.
                ConnectTimeout = DataManager.Instance.SettingDefaultApbSocketTimeout;
            }
            catch ( Exception ex ) {
                Debugging.TRACE_EVENT( TraceEventType.Error, 2,
                    className + signatureString + ": " +
                    "Error loading option settings: " + ex.ToString() );
            }
        }

        public override string ToString()
        {
            string signatureString = "::ToString";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16,
                className + signatureString );

            // Appends the serial settings, comma-separated, to the base text. With no port
            // attached the suffix is ",,-1,-1,None,None,None" (an empty port name followed by the
            // sentinels).
            return base.ToString() + ","
                + PortName + "," + BaudRate.ToString() + "," + DataBits.ToString() + "," + Handshake.ToString() + "," + StopBits.ToString() + "," + Parity.ToString();
        }

        protected override void InitializeProperties()
        {
            string signatureString = "::InitializeProperties";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16,
                className + signatureString );

            base.InitializeProperties();

            // A missing or disposed control is replaced; otherwise the setters below would be
            // no-ops and the defaults would be lost.
            if ( InterfacePort == null || InterfacePort.Disposed )
            {
                InterfacePort = new InterfaceSerialControl();
            }

            InterfacePortType = InterfacePortTypes.serial_interface;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            // Matches the XmlRoot name, so reading XML stops at this class's closing element.
            ReadXmlEndElementName = className;

            // Must come last, so the stored timeout overrides the default set above.
            LoadOptionSettings();
        }

        protected override void HandleInterfacePortPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            string signatureString = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16,
                className + signatureString );

            // A null event or an empty property name is ignored and is not passed to the base
            // class.
            if ( e == null )
                return;

            if ( String.IsNullOrEmpty( e.PropertyName ) )
                return;

            // Serial-setting changes are re-raised under the same name so that anything bound to
            // this device sees them. Other names fall through to the base handler.
            switch ( e.PropertyName )
            {
                case                     "BaudRate": OnPropertyChanged( "BaudRate" ); return;
                case              "ConnectTimeout": OnPropertyChanged( "ConnectTimeout" ); return;
                case                     "DataBits": OnPropertyChanged( "DataBits" ); return;
                case                    "Handshake": OnPropertyChanged( "Handshake" ); return;
                case                       "Parity": OnPropertyChanged( "Parity" ); return;
                case                     "PortName": OnPropertyChanged( "PortName" ); return;
                case                     "StopBits": OnPropertyChanged( "StopBits" ); return;
                default:
                    break;
            }

            // Let the base class handle the other events
            base.HandleInterfacePortPropertyChanged( sender, e );
        }

        // Protected members
        // Determines whether an object is equal to another object
        protected override bool Equals( InterfaceDevice a, ICommunicationsDevice b )
        {
            string signatureString = "::Equals";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16,
                className + signatureString );

            // The base comparison runs first. Both objects must then be MpbSerialDevice instances
            // with every serial setting equal. Devices without a port compare their sentinel
            // values, so two such devices match on all of these fields.
            if ( !base.Equals( a, b ) )
                return false;

            MpbSerialDevice x = a as MpbSerialDevice;
            MpbSerialDevice y = b as MpbSerialDevice;

            if ( x == null || y == null )
                return false;

            if ( x.BaudRate != y.BaudRate )
                return false;

            if ( x.ConnectTimeout != y.ConnectTimeout )
                return false;

            if ( x.DataBits != y.DataBits )
                return false;

            if ( x.Handshake != y.Handshake )
                return false;

            if ( x.Parity != y.Parity )
                return false;

            if ( x.PortName != y.PortName )
                return false;

            if ( x.StopBits != y.StopBits )
                return false;

            return true;
        }
    }
}
