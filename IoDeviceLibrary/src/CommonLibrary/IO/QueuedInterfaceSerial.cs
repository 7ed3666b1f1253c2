using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// What InterfaceSerialControl and InterfaceSerialListener share: the bytes read from the
    /// serial port go into a PortMessageQueue (made by the derived port through
    /// CreateMessageQueue), which raises the messages sent, the response timeouts and the
    /// unsolicited data as events.
    /// </summary>
    [ComVisible(false)]
    public abstract class QueuedInterfaceSerial : InterfaceSerial
    {
        private const string className = "QueuedInterfaceSerial";

        private SerialPortReader reader;

        public event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get { return MessageQueue.ResponseTimeoutTimerInterval; }
            set { MessageQueue.ResponseTimeoutTimerInterval = value; }
        }

        private protected PortMessageQueue MessageQueue { get; private set; }

        protected QueuedInterfaceSerial()
        {
        }

        protected QueuedInterfaceSerial(IInterfaceSerial interfaceSerial)
            : base(interfaceSerial)
        {
        }

        public override void Dispose()
        {
            if (Disposed)
            {
                return;
            }
            base.Dispose();
            MessageQueue.Dispose();
        }

        /// <summary>
        /// Makes the queue and raises its sent messages, response timeouts and unsolicited data
        /// as events; the derived InitializeProperties calls it.
        /// </summary>
        /// <param name="keepUnsolicitedData">True for listener ports (see PortMessageQueue).</param>
        private protected void CreateMessageQueue(bool keepUnsolicitedData)
        {
            MessageQueue = new PortMessageQueue(Write, keepUnsolicitedData);
            MessageQueue.MessageSent = m => DeviceMessageSent?.Invoke(this, new DeviceMessageEventArgs(m));
            MessageQueue.ResponseTimeout = ex => ResponseTimeout?.Invoke(this, new InterfaceTimeoutEventArgs(ex));
            MessageQueue.UnsolicitedDataReceived = (data, start, stop) => UnsolicitedDataReceived?.Invoke(this, new UnsolicitedDataReceivedEventArgs(data, start, stop));
        }

        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::OpenConnection");
            base.OpenConnection();
            MessageQueue.Reset();
            reader = new SerialPortReader(SerialPort, (data, count) => { RxBytes = count; MessageQueue.Receive(data, 0, count); });
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::CloseConnection: " + reason);
            if (reader != null)
            {
                reader.Stop();
                reader = null;
            }
            base.CloseConnection(reason);
            if (!Disposed)
            {
                MessageQueue.Reset();
            }
        }
    }
}
