using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Serial port that waits for data from the other side, as a simulated device does. Received
    /// bytes are raised as unsolicited data and stay buffered until the owner consumes them;
    /// messages to send go through a transmit queue.
    /// </summary>
    [XmlRoot("InterfaceSerialListener")]
    [ComVisible(false)]
    public class InterfaceSerialListener : InterfaceSerial, IInterfaceSerialListener
    {
        private const string className = "InterfaceSerialListener";

        private PortMessageQueue messageQueue;
        private SerialPortReader reader;

        public event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get { return messageQueue.ResponseTimeoutTimerInterval; }
            set { messageQueue.ResponseTimeoutTimerInterval = value; }
        }

        public InterfaceSerialListener()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSerialListener()");
        }

        public InterfaceSerialListener(IInterfaceSerialListener interfaceSerial)
            : base(interfaceSerial)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSerialListener(IInterfaceSerialListener)");
            ResponseTimeoutTimerInterval = interfaceSerial.ResponseTimeoutTimerInterval;
        }

        public void AddMessageToTransmitQueue(IDeviceMessage deviceCommand)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::AddMessageToTransmitQueue");
            messageQueue.DelayBetweenTransmits = DelayBetweenTransmits;
            messageQueue.Add(deviceCommand);
        }

        public void ConsumeUnsolicitedData()
        {
            messageQueue.ClearReceiveBuffer();
        }

        public void ConsumeUnsolicitedData(int bytesProcessed)
        {
            messageQueue.Consume(bytesProcessed);
        }

        public override void Dispose()
        {
            if (Disposed)
            {
                return;
            }
            base.Dispose();
            messageQueue.Dispose();
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties");
            base.InitializeProperties();
            messageQueue = new PortMessageQueue(Write, true);
            messageQueue.MessageSent = m => DeviceMessageSent?.Invoke(this, new DeviceMessageEventArgs(m));
            messageQueue.ResponseTimeout = ex => ResponseTimeout?.Invoke(this, new InterfaceTimeoutEventArgs(ex));
            messageQueue.UnsolicitedDataReceived = (data, start, stop) => UnsolicitedDataReceived?.Invoke(this, new UnsolicitedDataReceivedEventArgs(data, start, stop));
            ReadXmlEndElementName = className;
        }

        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::OpenConnection");
            base.OpenConnection();
            messageQueue.Reset();
            reader = new SerialPortReader(SerialPort, (data, count) => { RxBytes = count; messageQueue.Receive(data, 0, count); });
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
                messageQueue.Reset();
            }
        }
    }
}
