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
    public class InterfaceSerialListener : QueuedInterfaceSerial, IInterfaceSerialListener
    {
        private const string className = "InterfaceSerialListener";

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
            MessageQueue.DelayBetweenTransmits = DelayBetweenTransmits;
            MessageQueue.Add(deviceCommand);
        }

        public void ConsumeUnsolicitedData()
        {
            MessageQueue.ClearReceiveBuffer();
        }

        public void ConsumeUnsolicitedData(int bytesProcessed)
        {
            MessageQueue.Consume(bytesProcessed);
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties");
            base.InitializeProperties();
            CreateMessageQueue(true);
            ReadXmlEndElementName = className;
        }
    }
}
