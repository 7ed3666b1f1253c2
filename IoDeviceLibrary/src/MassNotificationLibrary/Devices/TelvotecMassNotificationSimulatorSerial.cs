/*
 * Drives a serial-connected mass notification simulator by keeping its serial settings on the
 * device's interface port and not in fields of its own. Each public serial property reads from and
 * writes to that port, with a fixed fallback value when the port is missing or is not a serial
 * listener. Setup fills in the defaults and then applies option settings, and Connect moves the
 * connection state through Connecting to Connected or Cannot_Connect. Settings are written out as
 * strings by ToStringArray and read back in the same order by
 * InitializeProperties(StringCollection, int).
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;

namespace MassNotificationLibrary.Devices
{
    [ComVisible(false)]
    public class TelvotecMassNotificationSimulatorSerial : TelvotecMassNotificationDevice, ISerialDevice {
	    #region Constants
        public const string className = "TelvotecMassNotificationSimulatorSerial";

        public const int DEFAULT_BAUD_RATE = 19200;
        private const int DEFAULT_CONNECT_TIMEOUT = 3000;
        private const int DEFAULT_SEND_BUFFER_SIZE = 1024;
	    #endregion

	    #region Protected Properties
        /// <summary>
        /// The "as" cast gives null both when InterfacePort is unset and when it holds a port that
        /// is not an IInterfaceSerialListener, so every property below treats both cases the same
        /// way.
        /// </summary>
        protected IInterfaceSerialListener SerialPort { 
		    get {
                return this.InterfacePort as IInterfaceSerialListener;
            }
        }

	    #endregion

	    #region Public Properties
        /// <summary>
        /// With no serial port, reads return -1 and writes are dropped without an error. The other
        /// settings below follow the same pattern with their own fallback values.
        /// </summary>
        public int BaudRate {
            get {
                if (this.SerialPort == null) {
                    return -1;
                }
                return this.SerialPort.BaudRate;
            }
            set {
                if (this.SerialPort == null) {
                } else {
                    this.SerialPort.BaudRate = value;
                }
            }
        }
	
        public int ConnectTimeout {
            get {
                if (this.SerialPort == null) {
                    return -1;
                }
                return this.SerialPort.ConnectTimeout;
            }
            set {
                if (this.SerialPort == null) {
                } else {
                    this.SerialPort.ConnectTimeout = value;
                }
            }
        }

        public int DataBits {
            get {
                if (this.SerialPort == null) {
                    return -1;
                }
                return this.SerialPort.DataBits;
            }
            set {
                if (this.SerialPort == null) {
                } else {
                    this.SerialPort.DataBits = value;
                }
            }
        }

        public Handshake Handshake {
            get {
                if (this.SerialPort == null) {
                    return Handshake.None;
                }
                return this.SerialPort.Handshake;
            }
            set {
                if (this.SerialPort == null) {
                } else {
                    this.SerialPort.Handshake = value;
                }
            }
        }

        public Parity Parity {
            get {
                if (this.SerialPort == null) {
                    return Parity.None;
                }
                return this.SerialPort.Parity;
            }
            set {
                if (this.SerialPort == null) {
                } else {
                    this.SerialPort.Parity = value;
                }
            }
        }

        /// <summary>
        /// With no serial port this returns string.Empty, so ToString then has an empty field
        /// between two commas.
        /// </summary>
        public string PortName {
            get {
                if (this.SerialPort == null) {
                    return string.Empty;
                }
                return this.SerialPort.PortName;
            }
            set {
                if (this.SerialPort == null) {
                } else {
                    this.SerialPort.PortName = value;
                }
            }
        }

        /// <summary>
        /// The fallback when there is no port is StopBits.None, which is not the StopBits.One that
        /// setup writes as the default.
        /// </summary>
        public StopBits StopBits {
            get {
                if (this.SerialPort == null) {
                    return StopBits.None;
                }
                return this.SerialPort.StopBits;
            }
            set {
                if (this.SerialPort == null) {
                } else {
                    this.SerialPort.StopBits = value;
                }
            }
        }
        #endregion

	    #region Constructors and Destructors
        public TelvotecMassNotificationSimulatorSerial() {
            string subName = "::TelvotecMassNotificationSimulatorSerial";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + subName);
        }
        #endregion

	    #region Methods
        /// <summary>
        /// Requires a serial port that is not yet connected, and throws before the state changes if
        /// either check fails.
        /// </summary>
        public virtual void Connect(String portName, int baudRate) {
            string subName = "::Connect(String, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + subName);

            if (this.SerialPort == null) {
                throw new NullReferenceException(className + subName + ": SerialPort == null");
            }

            if (SerialPort.Connected) {
                throw new InvalidOperationException(className + subName + ": SerialPort.Connected == true");
            }

            // The state is set before the change notification so listeners already see Connecting.
            // A null property name is passed, not one specific property.
            base.ConnectionState = ConnectionStateType.Connecting;

            /// update GUI
            this.OnPropertyChanged(null);

            try {
                this.SerialPort.Connect(portName, baudRate);
                // If Connect returns without an exception but the port still reports not
                // connected, the state stays Connecting.
                if (SerialPort.Connected) {
                    base.ConnectionState = ConnectionStateType.Connected;
                }
            } catch (Exception ex) {
                // A failed attempt is recorded as Cannot_Connect before the exception is passed on
                // to the caller.
                base.ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }
        /// <summary>
        /// Base settings load first, and then ConnectTimeout is replaced by the shared default
        /// socket timeout. Any exception is only traced, so a failure in the base call leaves
        /// ConnectTimeout at its earlier value.
        /// </summary>
        public override void LoadOptionSettings() {
            string subName = "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + subName);

        try {
                base.LoadOptionSettings();

                this.ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;

            } catch (Exception ex) {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + subName + ": Error loading option settings: " + ex.ToString());
            }
        }
        /// <summary>
        /// Writes a comma-joined line after the base text. ConnectTimeout is left out, and the
        /// field order differs from ToStringArray, so this output cannot be fed back to
        /// InitializeProperties.
        /// </summary>
        public override string ToString() {
            string subName = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + subName);

            return base.ToString() +
                "," + this.PortName +
                "," + this.BaudRate.ToString() +
                "," + this.DataBits.ToString() +
                "," + this.Handshake.ToString() +
                "," + this.StopBits.ToString() +
                "," + this.Parity.ToString();
        }
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
        public override string[] ToStringArray() {
            string subName = "::ToStringArray";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + subName);

            // The seven values added after the base entries must stay in the same order that
            // InitializeProperties(StringCollection, int) reads them.
            List<string> retList = new List<string>();
            String[] baseArray = base.ToStringArray();

            retList.AddRange(baseArray);

            retList.Add(this.BaudRate.ToString());
            retList.Add(this.ConnectTimeout.ToString());
            retList.Add(this.DataBits.ToString());
            retList.Add(this.Handshake.ToString());
            retList.Add(this.Parity.ToString());
            retList.Add(this.PortName);
            retList.Add(this.StopBits.ToString());

            return (retList.ToArray());
        }
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
        public override Int32 InitializeProperties(StringCollection propertiesList, int startIndex) {
            string subName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + subName);

            // The base returns how many entries it used counting from startIndex, and adding
            // startIndex gives an absolute index. For example, startIndex 2 with 5 base entries
            // gives consumed 7, and a list of 14 leaves unconsumed 7, which passes the check.
            int consumed = base.InitializeProperties(propertiesList, startIndex) + startIndex;
            int unconsumed = propertiesList.Count - consumed;

            if (unconsumed < 7) {
                throw new ArgumentException(
                    className + subName +
                    ": propertiesList.Count - startIndex < 7: " +
                    unconsumed.ToString());
            }

            String strValue = propertiesList[consumed++];
            int bRate = DEFAULT_BAUD_RATE;
            // When parsing fails, int.TryParse sets bRate to 0, so the preset 19200 is lost and 0
            // is what gets applied after the warning. The same happens with the other numeric
            // fields below.
            bool success = int.TryParse(strValue, out bRate);
            if (!success) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + subName + ": failed to parse BaudRate: " + strValue);
            }
            BaudRate = bRate;

            strValue = propertiesList[consumed++];
            int cTime = DEFAULT_CONNECT_TIMEOUT;
            success = int.TryParse(strValue, out cTime);
            if (!success) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + subName + ": failed to parse ConnectTimeout: " + strValue);
            }
            ConnectTimeout = cTime;

            strValue = propertiesList[consumed++];
            int dBits = 8;
            success = int.TryParse(strValue, out dBits);
            if (!success) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + subName + ": failed to parse DataBits: " + strValue);
            }
            DataBits = dBits;

            strValue = propertiesList[consumed++];
            Handshake handshake = Handshake.None;
            // When parsing fails, Enum.TryParse sets the output to the enum's zero value, and the
            // match on names ignores case.
            success = Enum.TryParse<Handshake>(strValue, true, out handshake);
            if (!success) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + subName + ": failed to parse Handshake: " + strValue);
            }
            Handshake = handshake;

            strValue = propertiesList[consumed++];
            Parity parity = Parity.None;
            success = Enum.TryParse<Parity>(strValue, true, out parity);
            if (!success) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + subName + ": failed to parse Parity: " + strValue);
            }
            Parity = parity;

            // The port name is taken as given, with no check.
            PortName = propertiesList[consumed++];

            strValue = propertiesList[consumed++];
            StopBits stopBits = StopBits.One;
            // When parsing fails, stopBits becomes the zero value StopBits.None, not the preset
            // StopBits.One.
            success = Enum.TryParse<StopBits>(strValue, true, out stopBits);
            if (!success) {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + subName + ": failed to parse StopBits: " + strValue);
            }
            StopBits = stopBits;

            // Returns the total count used by the base and this class from startIndex, for example
            // 5 + 7 = 12, so a caller can move on to the next record.
            return consumed - startIndex;
        }
        /// <summary>
        /// Marks the device as serial and sets its description before the base setup runs. It then
        /// makes sure a usable serial listener exists before writing the defaults, because the
        /// setters drop values when there is no port.
        /// </summary>
        protected override void InitializeProperties() {
            string subName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + subName);

            this.InterfacePortType = InterfacePortTypes.serial_interface;

            this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            base.InitializeProperties();

            // A disposed port is replaced as well, so setup run again after disposal still gets a
            // live listener to hold the settings.
            if (this.InterfacePort == null || this.InterfacePort.Disposed) {
                this.InterfacePort = new InterfaceSerialListener();
            }

            this.BaudRate = DEFAULT_BAUD_RATE;
            this.ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            this.DataBits = 8;
            this.Handshake = Handshake.None;
            this.Parity = Parity.None;
            this.StopBits = StopBits.One;

            // The end element name is set to the class name constant.
            this.ReadXmlEndElementName = className;

            // This call comes last so the configured socket timeout replaces
            // DEFAULT_CONNECT_TIMEOUT. The default only stays if loading fails.
            LoadOptionSettings();
        }
        #endregion
    }
}
