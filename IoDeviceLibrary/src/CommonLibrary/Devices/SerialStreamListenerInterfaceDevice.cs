/*
 * Wraps a serial listener port as a device. The serial settings read and write straight through to
 * the port when it is an IInterfaceSerialListener, and fall back to fixed defaults otherwise.
 * Bytes the port receives on its own are re-raised from the device, and Send writes replies
 * through the port. InitializeProperties supplies a new InterfaceSerialListener when the port is
 * missing or disposed. SubscribeInterfacePortEvents and UnsubscribeInterfacePortEvents attach and
 * detach the three listener handlers as a pair.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A device on a serial line that sends data on its own: the serial settings of the port shown
    /// as device properties, the received bytes raised as UnsolicitedDataReceived (the handler
    /// consumes what it used), and Send for answers.
    /// </summary>
    [XmlRoot("SerialStreamListenerInterfaceDevice")]
    [ComVisible(false)]
    public class SerialStreamListenerInterfaceDevice : InterfaceDevice, ISerialStreamListenerInterfaceDevice
    {
        /// <summary>
        /// Prefix for the trace and exception messages of this class.
        /// </summary>
        private const string className = "SerialStreamListenerInterfaceDevice";

        /// <summary>
        /// Raised from HandleInerfaceSerialUnsolicitedDataReceived with the port's own event args,
        /// so handlers get the same object the port raised.
        /// </summary>
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        [XmlIgnore]
        protected IInterfaceSerialListener InterfaceSerial
        {
            // Null when no port is set or the port is not a listener; every serial property below
            // checks this, and then reads a default or drops the value.
            get { return InterfacePort as IInterfaceSerialListener; }
        }

        [XmlIgnore]
        public int BaudRate
        {
            // -1 stands for "no serial listener port", as it does for ConnectTimeout and DataBits;
            // the setter then drops the value.
            get { return (InterfaceSerial == null) ? -1 : InterfaceSerial.BaudRate; }
            set { if (InterfaceSerial != null) InterfaceSerial.BaudRate = value; }
        }

        [XmlIgnore]
        public int ConnectTimeout
        {
            get { return (InterfaceSerial == null) ? -1 : InterfaceSerial.ConnectTimeout; }
            set { if (InterfaceSerial != null) InterfaceSerial.ConnectTimeout = value; }
        }

        [XmlIgnore]
        public int DataBits
        {
            get { return (InterfaceSerial == null) ? -1 : InterfaceSerial.DataBits; }
            set { if (InterfaceSerial != null) InterfaceSerial.DataBits = value; }
        }

        [XmlIgnore]
        public Handshake Handshake
        {
            // Handshake, Parity and StopBits read as their None members when there is no listener
            // port.
            get { return (InterfaceSerial == null) ? Handshake.None : InterfaceSerial.Handshake; }
            set { if (InterfaceSerial != null) InterfaceSerial.Handshake = value; }
        }

        [XmlIgnore]
        public Parity Parity
        {
            get { return (InterfaceSerial == null) ? Parity.None : InterfaceSerial.Parity; }
            set { if (InterfaceSerial != null) InterfaceSerial.Parity = value; }
        }

        [XmlIgnore]
        public string PortName
        {
            // Empty rather than null when there is no listener port.
            get { return (InterfaceSerial == null) ? string.Empty : InterfaceSerial.PortName; }
            set { if (InterfaceSerial != null) InterfaceSerial.PortName = value; }
        }

        [XmlIgnore]
        public StopBits StopBits
        {
            get { return (InterfaceSerial == null) ? StopBits.None : InterfaceSerial.StopBits; }
            set { if (InterfaceSerial != null) InterfaceSerial.StopBits = value; }
        }

        [XmlIgnore]
        public bool DtrEnable
        {
            // Both line-control flags read false without a listener port.
            get { return (InterfaceSerial != null) && InterfaceSerial.DtrEnable; }
            set { if (InterfaceSerial != null) InterfaceSerial.DtrEnable = value; }
        }

        [XmlIgnore]
        public bool RtsEnable
        {
            get { return (InterfaceSerial != null) && InterfaceSerial.RtsEnable; }
            set { if (InterfaceSerial != null) InterfaceSerial.RtsEnable = value; }
        }

        public SerialStreamListenerInterfaceDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::SerialStreamListenerInterfaceDevice()");
        }

        public virtual void Connect(string portName, int baudRate)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::Connect(string, int)");
            // Name and speed go to the port first, so Connect opens with them. Without a listener
            // port both values are dropped, and Connect still runs on whatever port is set.
            PortName = portName;
            BaudRate = baudRate;
            Connect();
        }

        /// <summary>
        /// Writes bytes 0 to dataLength-1 of dataToSend through the port, whatever its type, and
        /// returns what the port's Write returns. A null buffer or a length under 1 throws before
        /// anything is written.
        /// </summary>
        public virtual int Send(byte[] dataToSend, int dataLength)
        {
            const string methodName = "::Send";
            if (dataToSend == null)
            {
                throw new ArgumentNullException(className + methodName + ": Null data buffer.");
            }
            if (dataLength < 1)
            {
                throw new ArgumentOutOfRangeException(className + methodName + ": Data length less than one.");
            }
            return InterfacePort.Write(dataToSend, 0, dataLength);
        }

        public virtual bool Equals(ISerialStreamListenerInterfaceDevice value)
        {
            return Equals(this, value) && (value.PortName == PortName);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ISerialStreamListenerInterfaceDevice);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InitializeProperties");
            // Base defaults come first. The port is then replaced only when it is missing or
            // disposed, so a live port set earlier is kept.
            base.InitializeProperties();
            if ((InterfacePort == null) || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSerialListener();
            }
            InterfacePortType = InterfacePortTypes.serial_interface;
            // Assigned last, so this class's element name is the one that stays.
            ReadXmlEndElementName = className;
        }

        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            // Base subscriptions are made for any port; the listener handlers are added only when
            // the port is an IInterfaceSerialListener.
            base.SubscribeInterfacePortEvents(value);
            IInterfaceSerialListener serial = value as IInterfaceSerialListener;
            if (serial != null)
            {
                serial.UnsolicitedDataReceived += HandleInerfaceSerialUnsolicitedDataReceived;
                serial.ResponseTimeout += HandleInerfaceSerialResponseTimeout;
                serial.DeviceMessageSent += HandleInerfaceSerialMessageSent;
            }
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            // Removes exactly the three handlers SubscribeInterfacePortEvents adds, so the old
            // port stops calling into this device.
            base.UnsubscribeInterfacePortEvents(value);
            IInterfaceSerialListener serial = value as IInterfaceSerialListener;
            if (serial != null)
            {
                serial.UnsolicitedDataReceived -= HandleInerfaceSerialUnsolicitedDataReceived;
                serial.ResponseTimeout -= HandleInerfaceSerialResponseTimeout;
                serial.DeviceMessageSent -= HandleInerfaceSerialMessageSent;
            }
        }

        /// <summary>Raises the received bytes to the device's listeners.</summary>
        protected virtual void HandleInerfaceSerialUnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            // The sender becomes the device and the event args pass on unchanged; nothing is
            // raised when no one listens.
            UnsolicitedDataReceived?.Invoke(this, e);
        }

        protected virtual void HandleInerfaceSerialResponseTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            // Only traced as a warning; no device event is raised for a response timeout here.
            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DefaultCategory, className + "::HandleInerfaceSerialResponseTimeout: " + EndpointDescription);
        }

        /// <summary>
        /// Sent messages need no handling in this class; a derived device can override this.
        /// </summary>
        protected virtual void HandleInerfaceSerialMessageSent(object sender, DeviceMessageEventArgs e)
        {
        }
    }
}
