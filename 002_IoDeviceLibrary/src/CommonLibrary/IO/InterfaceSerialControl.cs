using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Serial port with a command queue: commands are written one at a time, the bytes read back
    /// complete the response of the command sent last, and bytes no command waits for are raised as
    /// unsolicited data.
    /// </summary>
    [XmlRoot("InterfaceSerialControl")]
    [ComVisible(false)]
    public class InterfaceSerialControl : InterfaceSerial, IInterfaceSerialControl
    {
        private const string className = "InterfaceSerialControl";

        private PortMessageQueue messageQueue;
        private SerialPortReader reader;

        public event EventHandler<DeviceMessageEventArgs> DeviceMessageReceived;
        public event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        public event EventHandler TransmitQueueEmpty;
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
        public event EventHandler<DeviceMessageEventArgs> ResendCommand;

        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get { return messageQueue.ResponseTimeoutTimerInterval; }
            set { messageQueue.ResponseTimeoutTimerInterval = value; }
        }

        [XmlIgnore]
        public int ResponseTimeoutRetries
        {
            get { return messageQueue.ResponseTimeoutRetries; }
            set { messageQueue.ResponseTimeoutRetries = value; }
        }

        [XmlIgnore]
        public int ResponseTimeoutCount
        {
            get { return messageQueue.ResponseTimeoutCount; }
        }

        [XmlIgnore]
        public bool DiscardDuplicateCommands
        {
            get { return messageQueue.DiscardDuplicateCommands; }
            set { messageQueue.DiscardDuplicateCommands = value; }
        }

        [XmlIgnore]
        public int TransmitQueueCount
        {
            get { return messageQueue.TransmitQueueCount; }
        }

        public InterfaceSerialControl()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSerialControl()");
        }

        public InterfaceSerialControl(IInterfaceSerialControl interfaceSerial)
            : base(interfaceSerial)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSerialControl(IInterfaceSerialControl)");
            ResponseTimeoutTimerInterval = interfaceSerial.ResponseTimeoutTimerInterval;
            ResponseTimeoutRetries = interfaceSerial.ResponseTimeoutRetries;
            DiscardDuplicateCommands = interfaceSerial.DiscardDuplicateCommands;
        }

        public void AddCommandToTransmitQueue(IDeviceCommand deviceCommand)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::AddCommandToTransmitQueue");
            AssertConnection();
            messageQueue.DelayBetweenTransmits = DelayBetweenTransmits;
            messageQueue.Add(deviceCommand);
        }

        public void ClearTransmitBuffer()
        {
            messageQueue.ClearTransmitBuffer();
        }

        public void ClearTransmitQueue()
        {
            messageQueue.ClearTransmitQueue();
        }

        public void ClearReceiveBuffer()
        {
            messageQueue.ClearReceiveBuffer();
        }

        public void ResetConnectionStatistics()
        {
            messageQueue.ResponseTimeoutCount = 0;
            OnPropertyChanged(nameof(ResponseTimeoutCount));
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
            messageQueue = new PortMessageQueue(Write, false);
            messageQueue.MessageSent = m => DeviceMessageSent?.Invoke(this, new DeviceMessageEventArgs(m));
            messageQueue.ResponseReceived = c => DeviceMessageReceived?.Invoke(this, new DeviceMessageEventArgs(c));
            messageQueue.ResponseTimeout = ex => ResponseTimeout?.Invoke(this, new InterfaceTimeoutEventArgs(ex));
            messageQueue.ResendCommand = m => ResendCommand?.Invoke(this, new DeviceMessageEventArgs(m));
            messageQueue.TransmitQueueEmpty = () => TransmitQueueEmpty?.Invoke(this, EventArgs.Empty);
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
