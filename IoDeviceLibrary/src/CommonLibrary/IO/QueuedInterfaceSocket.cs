using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// What InterfaceSocketControl and InterfaceSocketListener share: a thread reads the socket
    /// while Receiving and hands the bytes to a PortMessageQueue (made by the derived port through
    /// CreateMessageQueue), which raises the messages sent, the response timeouts and the
    /// unsolicited data as events.
    /// </summary>
    [ComVisible(false)]
    public abstract class QueuedInterfaceSocket : InterfaceSocket
    {
        private const string className = "QueuedInterfaceSocket";
        private protected const int RECEIVE_BUFFER_SIZE = 8192;

        private Thread receiveThread;
        private volatile bool receiving;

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

        /// <summary>True from OpenConnection until CloseConnection; the receive loop runs while it is.</summary>
        private protected bool Receiving
        {
            get { return receiving; }
        }

        protected QueuedInterfaceSocket()
        {
        }

        protected QueuedInterfaceSocket(IInterfaceSocket interfaceSocket)
            : base(interfaceSocket)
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

        /// <summary>Opens the socket and starts the receive loop on its own thread.</summary>
        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::OpenConnection");
            base.OpenConnection();
            MessageQueue.Reset();
            ParameterizedThreadStart receiveLoop = PrepareReceiving();
            receiving = true;
            receiveThread = new Thread(receiveLoop);
            receiveThread.IsBackground = true;
            receiveThread.Name = GetType().Name + " " + RemoteIpAddress + ":" + RemotePort;
            receiveThread.Start(Socket);
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::CloseConnection: " + reason);
            receiving = false;
            StopReceiving();
            base.CloseConnection(reason);
            if (!Disposed)
            {
                MessageQueue.Reset();
            }
        }

        /// <summary>
        /// Readies the open socket for reading and returns the loop that reads it; the loop is
        /// started with the socket.
        /// </summary>
        private protected abstract ParameterizedThreadStart PrepareReceiving();

        /// <summary>Runs when CloseConnection has ended Receiving, before the socket closes.</summary>
        private protected virtual void StopReceiving()
        {
        }

        /// <summary>Counts the bytes read and hands them to the queue.</summary>
        private protected void Received(byte[] buffer, int count)
        {
            RxBytes = count;
            MessageQueue.Receive(buffer, 0, count);
        }
    }
}
