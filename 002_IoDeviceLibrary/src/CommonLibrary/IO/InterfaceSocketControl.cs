using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Socket port with a command queue: commands are written one at a time, the bytes read back
    /// complete the response of the command sent last, and bytes no command waits for are raised as
    /// unsolicited data.
    /// </summary>
    [XmlRoot("InterfaceSocketControl")]
    [ComVisible(false)]
    public class InterfaceSocketControl : InterfaceSocket, IInterfaceSocketControl
    {
        private const string className = "InterfaceSocketControl";
        private const int RECEIVE_BUFFER_SIZE = 8192;

        private PortMessageQueue messageQueue;
        private Thread receiveThread;
        private volatile bool receiving;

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

        public InterfaceSocketControl()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSocketControl()");
        }

        public InterfaceSocketControl(IInterfaceSocketControl interfaceSocket)
            : base(interfaceSocket)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSocketControl(IInterfaceSocketControl)");
            ResponseTimeoutTimerInterval = interfaceSocket.ResponseTimeoutTimerInterval;
            ResponseTimeoutRetries = interfaceSocket.ResponseTimeoutRetries;
            DiscardDuplicateCommands = interfaceSocket.DiscardDuplicateCommands;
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

        /// <summary>Opens the socket and starts reading from it.</summary>
        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::OpenConnection");
            base.OpenConnection();
            messageQueue.Reset();
            receiving = true;
            receiveThread = new Thread(receiveLoop);
            receiveThread.IsBackground = true;
            receiveThread.Name = className + " " + RemoteIpAddress + ":" + RemotePort;
            receiveThread.Start(Socket);
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::CloseConnection: " + reason);
            receiving = false;
            base.CloseConnection(reason);
            if (!Disposed)
            {
                messageQueue.Reset();
            }
        }

        /// <summary>Reads until the socket closes; a remote close closes the port.</summary>
        private void receiveLoop(object state)
        {
            Socket socket = (Socket)state;
            byte[] buffer = new byte[RECEIVE_BUFFER_SIZE];
            while (receiving)
            {
                int count;
                try
                {
                    count = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
                    {
                        continue;
                    }
                    if (receiving && NetworkProtocol != NetworkProtocolType.TCP)
                    {
                        // A datagram socket reports an unreachable peer and stays usable.
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::receiveLoop: " + ex.Message);
                        continue;
                    }
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                if (count <= 0)
                {
                    if (NetworkProtocol == NetworkProtocolType.TCP)
                    {
                        break;
                    }
                    continue;
                }
                RxBytes = count;
                messageQueue.Receive(buffer, 0, count);
            }
            if (receiving && (socket == Socket))
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG, className + "::receiveLoop: remote end closed " + RemoteIpAddress + ":" + RemotePort);
                try
                {
                    Close("remote end closed the connection");
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::receiveLoop: " + ex.Message);
                }
            }
        }
    }
}
