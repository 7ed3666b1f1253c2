/*
 * Ties the device to a socket listener port: InitializeProperties makes sure a live
 * InterfaceSocketListener is the port, and every network property forwards to it through
 * ListenerSocket with a fallback when the port is not a listener. SubscribeInterfacePortEvents
 * wires the port's incoming-data and message-sent events to the two private handlers. Incoming
 * bytes reach the overridable ProcessUnsolicitedResponse and are then consumed from the listener.
 * Sent messages are raised again as MessageSent.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A device that listens on a socket for the commands of its peer (a simulated device): the
    /// bytes that arrive go to ProcessUnsolicitedResponse, answers go out through
    /// AddMessageToTransmitQueue.
    /// </summary>
    [XmlRoot("NetworkControlListenerInterfaceDevice")]
    [ComVisible(false)]
    public class NetworkControlListenerInterfaceDevice : InterfaceDevice
    {
        private const string className = "NetworkControlListenerInterfaceDevice";

        public event EventHandler<DeviceMessageEventArgs> MessageSent;
        public event EventHandler<DeviceMessageEventArgs> MessageReceived;

        [XmlIgnore]
        protected IInterfaceSocketListener ListenerSocket
        {
            // The "as" cast yields null when the port is missing or is not an
            // IInterfaceSocketListener, so every member below checks for null instead of throwing.
            get { return InterfacePort as IInterfaceSocketListener; }
        }

        [XmlIgnore]
        public bool Loopback
        {
            // Reads false with no listener; a value set then is dropped without error.
            get { return (ListenerSocket != null) && ListenerSocket.Loopback; }
            set { if (ListenerSocket != null) ListenerSocket.Loopback = value; }
        }

        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            // Fallbacks with no listener are unknown here, null, an empty address and -1 below;
            // every setter does nothing in that case.
            get { return (ListenerSocket == null) ? NetworkProtocolType.unknown : ListenerSocket.NetworkProtocol; }
            set { if (ListenerSocket != null) ListenerSocket.NetworkProtocol = value; }
        }

        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get { return (ListenerSocket == null) ? null : ListenerSocket.RemoteEndPoint; }
            set { if (ListenerSocket != null) ListenerSocket.RemoteEndPoint = value; }
        }

        [XmlIgnore]
        public virtual string RemoteIpAddress
        {
            get { return (ListenerSocket == null) ? string.Empty : ListenerSocket.RemoteIpAddress; }
            set { if (ListenerSocket != null) ListenerSocket.RemoteIpAddress = value; }
        }

        [XmlIgnore]
        public virtual int RemotePort
        {
            get { return (ListenerSocket == null) ? -1 : ListenerSocket.RemotePort; }
            set { if (ListenerSocket != null) ListenerSocket.RemotePort = value; }
        }

        public NetworkControlListenerInterfaceDevice()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::NetworkControlListenerInterfaceDevice()");
        }

        /// <summary>Queues a message for the peer.</summary>
        public void AddMessageToTransmitQueue(IDeviceMessage message)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::AddMessageToTransmitQueue");
            // Unlike the property setters, queueing throws with no listener, so the caller learns
            // that the message was not queued.
            if (ListenerSocket == null)
            {
                throw new InvalidOperationException(EndpointDescription + ": no listener socket");
            }
            ListenerSocket.AddMessageToTransmitQueue(message);
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DefaultCategory, className + "::InitializeProperties");
            base.InitializeProperties();
            // A disposed port is replaced by a fresh listener. A live port of another type is
            // kept, in which case ListenerSocket stays null.
            if ((InterfacePort == null) || InterfacePort.Disposed)
            {
                InterfacePort = new InterfaceSocketListener();
            }
            InterfacePortType = InterfacePortTypes.socket_interface;
            // Matches the XmlRoot name on the class.
            ReadXmlEndElementName = className;
        }

        /// <summary>Handles the bytes from startIndex up to stopIndex; the base only traces them.</summary>
        protected virtual void ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            // Logs the range length, e.g. startIndex 4 and stopIndex 10 give 6 bytes; overrides
            // parse the same range.
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DefaultCategory, className + "::ProcessUnsolicitedResponse: " + (stopIndex - startIndex) + " bytes");
        }

        protected virtual void OnDeviceMessageReceived(IDeviceMessage message)
        {
            // With no subscribers nothing is raised.
            MessageReceived?.Invoke(this, new DeviceMessageEventArgs(message));
        }

        protected virtual void OnDeviceMessageSent(IDeviceMessage message)
        {
            MessageSent?.Invoke(this, new DeviceMessageEventArgs(message));
        }

        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            base.SubscribeInterfacePortEvents(value);
            // Hooks the two private handlers, which pass port events on to this device's
            // overridable methods.
            ListenerPortEvents.Subscribe(value, listenerPort_UnsolicitedDataReceived, listenerPort_DeviceMessageSent);
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            base.UnsubscribeInterfacePortEvents(value);
            // The same handler methods are passed, so the removal matches what
            // SubscribeInterfacePortEvents added.
            ListenerPortEvents.Unsubscribe(value, listenerPort_UnsolicitedDataReceived, listenerPort_DeviceMessageSent);
        }

        private void listenerPort_DeviceMessageSent(object sender, DeviceMessageEventArgs e)
        {
            // Goes through the virtual raiser, so a subclass can act before or instead of
            // MessageSent.
            OnDeviceMessageSent(e.Message);
        }

        /// <summary>Hands all buffered bytes over and then consumes them.</summary>
        private void listenerPort_UnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            // A throwing override is traced and swallowed; without this, the exception would leave
            // through the port's event and the consume step below would be skipped.
            try
            {
                ProcessUnsolicitedResponse(e.DataBuffer, e.StartIndex, e.StopIndex);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DefaultCategory, className + "::ProcessUnsolicitedResponse: " + ex.ToString());
            }
            // ListenerSocket is read again here, so nothing is consumed when the port is no longer
            // a listener.
            if (ListenerSocket != null)
            {
                // Consumes as many bytes as were handed over, e.g. StartIndex 0 and StopIndex 12
                // consume 12.
                ListenerSocket.ConsumeUnsolicitedData(e.StopIndex - e.StartIndex);
            }
        }
    }
}
