/*
 * Models a battery monitor that is reached over a serial link. The serial settings are not stored
 * here; each one is read from or written to the interface port object, and only when that object
 * is a serial control. The protected InitializeProperties makes sure a serial control exists,
 * applies the DEFAULT_ values and then loads option settings, which replace the connect timeout.
 * Connect moves ConnectionState from Connecting to either Connected or Cannot_Connect. The older
 * string-list format is written by ToStringArray and read back by
 * InitializeProperties(StringCollection, int), and both use the same fixed order after the base
 * class's values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

namespace IoDeviceLibrary.Devices
{
    /// <summary>
    /// Adds serial port settings to the battery monitor device and can be serialized through XML,
    /// JSON and the obsolete string-list methods.
    /// </summary>
    [ComVisible(false)]
    [XmlRoot(BatteryMonitorSerialDevice.className)]
    public sealed class BatteryMonitorSerialDevice : BatteryMonitorDevice, ISerialDevice, IJsonSerializable
    {
        #region members

        private const string className = nameof(BatteryMonitorSerialDevice);

        /// <summary>
        /// The DEFAULT_ values are pushed to the port by the protected InitializeProperties, and
        /// the string-list parser uses some of them as starting values.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 2400;
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = System.IO.Ports.Handshake.None;
        public const Parity DEFAULT_PARITY = System.IO.Ports.Parity.None;
        public const StopBits DEFAULT_STOP_BITS = System.IO.Ports.StopBits.One;
        /// <summary>
        /// This value is applied during initialization, but LoadOptionSettings runs right after and
        /// replaces it with the configured socket timeout.
        /// </summary>
        public const int DEFAULT_CONNECT_TIMEOUT = 9000;
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

        #endregion members

        #region properties

        /// <summary>
        /// The cast yields null when InterfacePort is null or is some other kind of port, so every
        /// property below checks it before use.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSerialControl SerialPort
        {
            get
            {
                return InterfacePort as IInterfaceSerialControl;
            }
        }

        /// <summary>
        /// With no serial control, the getter returns -1 and the setter does nothing, so a value
        /// set at that point is lost. The other int properties work the same way.
        /// </summary>
        [XmlIgnore]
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

        [XmlIgnore]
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

        [XmlIgnore]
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
        /// With no serial control, the enum properties return their None member and drop any value
        /// that is set.
        /// </summary>
        [XmlIgnore]
        public Handshake Handshake
        {
            get
            {
                if (SerialPort == null)
                {
                    return System.IO.Ports.Handshake.None;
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

        [XmlIgnore]
        public Parity Parity
        {
            get
            {
                if (SerialPort == null)
                {
                    return System.IO.Ports.Parity.None;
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

        /// <summary>
        /// Returns an empty string when there is no serial control.
        /// </summary>
        [XmlIgnore]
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

        [XmlIgnore]
        public StopBits StopBits
        {
            get
            {
                if (SerialPort == null)
                {
                    // This fallback is StopBits.None, which is not the same as DEFAULT_STOP_BITS
                    // (One).
                    return System.IO.Ports.StopBits.None;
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

        #endregion properties

        /// <summary>
        /// Only traces here; setting up the properties is left to the protected
        /// InitializeProperties.
        /// </summary>
        public BatteryMonitorSerialDevice()
        {
            string cmethodName = nameof(BatteryMonitorSerialDevice);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_MODE.ASPECT, className + "::" + cmethodName);
        }

        #region methods

        #region actions

        /// <summary>
        /// Requires an existing serial control that is not yet connected, and throws otherwise.
        /// Both arguments are passed straight to the port.
        /// </summary>
        public void Connect(string portName, int baudRate)
        {
            string cmethodName = nameof(Connect) + "(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_MODE.ASPECT, className + "::" + cmethodName);
            if (SerialPort == null)
            {
                throw new NullReferenceException(className + "::" + cmethodName + ": " + "SerialPort == null");
            }

            if (SerialPort.Connected)
            {
                throw new InvalidOperationException(className + "::" + cmethodName + ": " + "SerialPort.Connected == true");
            }

            // The Connecting state is set, and change listeners are notified with a null argument,
            // before the port attempt begins. No further notification is raised once the final
            // state is known.
            ConnectionState = ConnectionStateType.Connecting;
            OnPropertyChanged(null);
            try
            {
                SerialPort.Connect(portName, baudRate);
                // If the port returns without an exception but is still not connected,
                // ConnectionState stays at Connecting.
                if (SerialPort.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception e)
            {
                // A failed attempt is recorded as Cannot_Connect, and the exception is then passed
                // on to the caller.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw e;
            }
        }

        /// <summary>
        /// Base settings are loaded first. Any exception is logged and swallowed, so when the base
        /// call throws, ConnectTimeout keeps its earlier value.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string cmethodName = nameof(LoadOptionSettings);
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_MODE.INTENSIVE, className + "::" + cmethodName);
            try
            {
                base.LoadOptionSettings();
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeOut;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_MODE.ERROR_WARNING, className + "::" + cmethodName + ": Error loading option settings: " + e.ToString());
            }
        }

        #endregion actions

        #region casts

        public override string ToString()
        {
            string cmethodName = nameof(ToString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_MODE.ASPECT, className + "::" + cmethodName);
            // Comma-joined summary that appends the serial settings after the base text.
            // ConnectTimeout is left out, and the field order differs from ToStringArray.
            return base.ToString() + "," + PortName + "," + BaudRate.ToString() + "," + DataBits.ToString() + "," + Handshake.ToString() + "," + StopBits.ToString() + "," + Parity.ToString();
        }

        [Obsolete("ToStringArray is deprecated, please use " + nameof(Stringify) + " instead.")]
        public override string[] ToStringArray()
        {
            string cmethodName = nameof(ToStringArray);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_MODE.ASPECT, className + "::" + cmethodName);
            // The seven serial values are appended after the base values in this exact order: baud
            // rate, timeout, data bits, handshake, parity, port name, stop bits.
            // InitializeProperties reads them back by position, so both methods must keep the same
            // order.
            List<string> propertiesList = new List<string>();
            string[] baseArray = base.ToStringArray();
            propertiesList.AddRange(baseArray);

            propertiesList.Add(BaudRate.ToString());
            propertiesList.Add(ConnectTimeout.ToString());
            propertiesList.Add(DataBits.ToString());
            propertiesList.Add(Handshake.ToString());
            propertiesList.Add(Parity.ToString());
            propertiesList.Add(PortName);
            propertiesList.Add(StopBits.ToString());

            return propertiesList.ToArray();
        }

        #endregion casts

        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string cmethodName = nameof(InitializeProperties);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_MODE.ASPECT, className + "::" + cmethodName);

            // The base returns how many entries it consumed, so ucnt becomes the absolute index of
            // the first serial value. For example, startIndex 2 with 5 base entries gives ucnt 7.
            int ucnt = base.InitializeProperties(propertiesList, startIndex) + startIndex;

            int cnt = propertiesList.Count - ucnt;
            // At least seven entries must remain after the base values. Continuing the example, a
            // list of 14 entries leaves exactly 7.
            if (cnt < 7)
            {
                throw new ArgumentException(className + "::" + cmethodName + ": " + nameof(propertiesList) + ".Count - " + nameof(startIndex) + " < 7: " + cnt.ToString());
            }

            string value = propertiesList[ucnt++];
            // Int32.TryParse writes 0 to its out value on failure, so this preset is overwritten.
            // An unparsable baud rate logs a warning and is then set to 0, and the timeout and
            // data bits below behave the same way.
            int intValue = DEFAULT_BAUD_RATE;
            bool ret = Int32.TryParse(value, out intValue);
            if (!ret)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_MODE.DATA_TRANSFER, className + "::" + cmethodName + ": failed to parse " + nameof(BaudRate) + ": " + value);
            }
            BaudRate = intValue;

            value = propertiesList[ucnt++];
            intValue = DEFAULT_CONNECT_TIMEOUT;
            ret = Int32.TryParse(value, out intValue);
            if (!ret)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_MODE.DATA_TRANSFER, className + "::" + cmethodName + ": failed to parse " + nameof(ConnectTimeout) + ": " + value);
            }
            ConnectTimeout = intValue;

            value = propertiesList[ucnt++];
            intValue = DEFAULT_DATA_BITS;
            ret = Int32.TryParse(value, out intValue);
            if (!ret)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_MODE.DATA_TRANSFER, className + "::" + cmethodName + ": failed to parse " + nameof(DataBits) + ": " + value);
            }
            DataBits = intValue;

            value = propertiesList[ucnt++];
            Handshake enumHandshake = Handshake.None;
            // The parse ignores case and also accepts numeric text. On failure the out value
            // becomes the enum's zero member, which is None, and that value is still assigned.
            ret = Enum.TryParse(value, true, out enumHandshake);
            if (!ret)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_MODE.DATA_TRANSFER, className + "::" + cmethodName + ": failed to parse " + nameof(Handshake) + ": " + value);
            }
            Handshake = enumHandshake;

            value = propertiesList[ucnt++];
            Parity enumParity = Parity.None;
            ret = Enum.TryParse(value, true, out enumParity);
            if (!ret)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_MODE.DATA_TRANSFER, className + "::" + cmethodName + ": failed to parse " + nameof(Parity) + ": " + value);
            }
            Parity = enumParity;

            // The port name is used exactly as given, without any check.
            PortName = propertiesList[ucnt++];

            value = propertiesList[ucnt++];
            // On a failed parse this becomes StopBits.None rather than One, because TryParse
            // resets the out value.
            StopBits enumStopBits = StopBits.One;
            ret = Enum.TryParse(value, true, out enumStopBits);
            if (!ret)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_MODE.DATA_TRANSFER, className + "::" + cmethodName + ": failed to parse " + nameof(StopBits) + ": " + value);
            }
            StopBits = enumStopBits;

            // Returns the total number of entries consumed, base and serial together. In the
            // example ucnt ends at 14, so 12 is returned.
            return ucnt - startIndex;
        }

        #endregion methods

        #region internal_functions

        protected override void InitializeProperties()
        {
            string cmethodName = nameof(InitializeProperties);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_MODE.ASPECT, className + "::" + cmethodName);

            // The serial interface type is set before the base initialization runs.
            InterfacePortType = InterfacePortTypes.serial_interface;
            base.InitializeProperties();
            // An existing live port object is reused. A new serial control is created only when
            // there is none or the old one has been disposed.
            if ((InterfacePort == null) || (InterfacePort.Disposed))
            {
                InterfacePort = new InterfaceSerialControl();
            }

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            // These assignments only reach the port when InterfacePort is a serial control;
            // otherwise the setters ignore them.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            // Matches the XmlRoot name, so XML reading stops at this class's own end element.
            ReadXmlEndElementName = className;

            // Runs last so that the configured timeout replaces DEFAULT_CONNECT_TIMEOUT.
            LoadOptionSettings();
        }

        #endregion internal_functions
    }
}
