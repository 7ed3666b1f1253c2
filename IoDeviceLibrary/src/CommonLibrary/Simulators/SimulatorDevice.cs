using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace CommonLibrary.Simulators
{
    /// <summary>
    /// Base class of the simulated devices. The port is a listener: the bytes that arrive are cut
    /// into messages at IsStartOfMessage, handed to ProcessReceivedData once GetMinimumMessageLength
    /// bytes are there, and consumed from the port as far as they were used; the simulator's
    /// answers go out through the port's transmit queue.
    /// </summary>
    [XmlRoot("SimulatorDevice")]
    [ComVisible(false)]
    public class SimulatorDevice : ControlInterfaceDevice
    {
        private const string className = "SimulatorDevice";

        [XmlIgnore]
        protected IListenerPort ListenerPort
        {
            get { return InterfacePort as IListenerPort; }
        }

        public SimulatorDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::SimulatorDevice()");
        }

        /// <summary>Queues a message for the peer; a simulator does not wait for answers.</summary>
        protected override void AddCommandToTransmitQueue(IDeviceCommand command)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::AddCommandToTransmitQueue");
            if (ListenerPort == null)
            {
                base.AddCommandToTransmitQueue(command);
                return;
            }
            ListenerPort.AddMessageToTransmitQueue(command);
        }

        /// <summary>True when the byte opens a message; the base takes every byte.</summary>
        public virtual bool IsStartOfMessage(byte data)
        {
            return true;
        }

        /// <summary>Fewest bytes a message can have.</summary>
        protected virtual int GetMinimumMessageLength()
        {
            return 1;
        }

        /// <summary>
        /// Handles one message starting at startIndex (bytes up to stopIndex are available) and
        /// returns the count used; 0 waits for more bytes. The base uses none.
        /// </summary>
        protected virtual int ProcessReceivedData(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            return 0;
        }

        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            base.SubscribeInterfacePortEvents(value);
            ListenerPortEvents.Subscribe(value, listenerPort_UnsolicitedDataReceived, listenerPort_DeviceMessageSent);
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            base.UnsubscribeInterfacePortEvents(value);
            ListenerPortEvents.Unsubscribe(value, listenerPort_UnsolicitedDataReceived, listenerPort_DeviceMessageSent);
        }

        private void listenerPort_DeviceMessageSent(object sender, DeviceMessageEventArgs e)
        {
            OnDeviceMessageSent(e.Message);
        }

        private void listenerPort_UnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            const string methodName = "::listenerPort_UnsolicitedDataReceived";
            int index = e.StartIndex;
            int stop = e.StopIndex;
            while (index < stop)
            {
                while ((index < stop) && !IsStartOfMessage(e.DataBuffer[index]))
                {
                    index++;
                }
                if (stop - index < Math.Max(1, GetMinimumMessageLength()))
                {
                    break;
                }
                int used;
                try
                {
                    used = ProcessReceivedData(e.DataBuffer, index, stop);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DefaultCategory, className + methodName + ": " + ex.ToString());
                    used = stop - index;
                }
                if (used <= 0)
                {
                    break;
                }
                index += used;
            }
            consume(index - e.StartIndex);
        }

        private void consume(int count)
        {
            if (count <= 0)
            {
                return;
            }
            IInterfaceSocketListener socketListener = InterfacePort as IInterfaceSocketListener;
            if (socketListener != null)
            {
                socketListener.ConsumeUnsolicitedData(count);
                return;
            }
            IInterfaceSerialListener serialListener = InterfacePort as IInterfaceSerialListener;
            if (serialListener != null)
            {
                serialListener.ConsumeUnsolicitedData(count);
            }
        }
    }
}
