/*
 * Hands the command-queue behaviour of a serial port to the MessageQueue that the base class
 * creates. The properties read and write the queue's retry, timeout-count and duplicate settings
 * directly, and commands go into that queue only after the connection is asserted.
 * InitializeProperties creates the queue with CreateMessageQueue(false) and routes its three
 * callbacks to this object's events, with this port as sender. The copy constructor copies the
 * timer interval, the retry count and the duplicate setting after the base constructor. Because
 * those setters write straight into MessageQueue, the queue must already exist when they run.
 */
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
    public class InterfaceSerialControl : QueuedInterfaceSerial, IInterfaceSerialControl
    {
        private const string className = "InterfaceSerialControl";

        public event EventHandler<DeviceMessageEventArgs> DeviceMessageReceived;
        public event EventHandler TransmitQueueEmpty;
        public event EventHandler<DeviceMessageEventArgs> ResendCommand;

        [XmlIgnore]
        public int ResponseTimeoutRetries
        {
            get { return MessageQueue.ResponseTimeoutRetries; }
            set { MessageQueue.ResponseTimeoutRetries = value; }
        }

        [XmlIgnore]
        public int ResponseTimeoutCount
        {
            // Read-only here; only ResetConnectionStatistics sets it back, to zero.
            get { return MessageQueue.ResponseTimeoutCount; }
        }

        [XmlIgnore]
        public bool DiscardDuplicateCommands
        {
            get { return MessageQueue.DiscardDuplicateCommands; }
            set { MessageQueue.DiscardDuplicateCommands = value; }
        }

        [XmlIgnore]
        public int TransmitQueueCount
        {
            get { return MessageQueue.TransmitQueueCount; }
        }

        public InterfaceSerialControl()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSerialControl()");
        }

        public InterfaceSerialControl(IInterfaceSerialControl interfaceSerial)
            : base(interfaceSerial)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSerialControl(IInterfaceSerialControl)");
            // The interval comes first, and the two queue settings follow. The queue settings go
            // through the setters above into MessageQueue.
            ResponseTimeoutTimerInterval = interfaceSerial.ResponseTimeoutTimerInterval;
            ResponseTimeoutRetries = interfaceSerial.ResponseTimeoutRetries;
            DiscardDuplicateCommands = interfaceSerial.DiscardDuplicateCommands;
        }

        public void AddCommandToTransmitQueue(IDeviceCommand deviceCommand)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::AddCommandToTransmitQueue");
            // The connection is checked before the queue is touched.
            AssertConnection();
            // The delay is copied into the queue on every add, so a change to
            // DelayBetweenTransmits takes effect from the next queued command on.
            MessageQueue.DelayBetweenTransmits = DelayBetweenTransmits;
            MessageQueue.Add(deviceCommand);
        }

        public void ClearTransmitBuffer()
        {
            MessageQueue.ClearTransmitBuffer();
        }

        public void ClearTransmitQueue()
        {
            MessageQueue.ClearTransmitQueue();
        }

        public void ClearReceiveBuffer()
        {
            MessageQueue.ClearReceiveBuffer();
        }

        public void ResetConnectionStatistics()
        {
            MessageQueue.ResponseTimeoutCount = 0;
            // ResponseTimeoutCount has no setter of its own, so the change notification is raised
            // by hand; bindings see the reset this way.
            OnPropertyChanged(nameof(ResponseTimeoutCount));
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties");
            base.InitializeProperties();
            // Passing false selects command mode, where bytes complete the last command's
            // response; the listener classes pass true.
            CreateMessageQueue(false);
            // The null-conditional invokes make each callback a no-op while no handler is
            // subscribed.
            MessageQueue.ResponseReceived = c => DeviceMessageReceived?.Invoke(this, new DeviceMessageEventArgs(c));
            MessageQueue.ResendCommand = m => ResendCommand?.Invoke(this, new DeviceMessageEventArgs(m));
            MessageQueue.TransmitQueueEmpty = () => TransmitQueueEmpty?.Invoke(this, EventArgs.Empty);
            // Matches the XmlRoot name, so reading XML stops at this class's own end element.
            ReadXmlEndElementName = className;
        }
    }
}
