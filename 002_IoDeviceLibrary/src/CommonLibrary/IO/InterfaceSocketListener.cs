using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Socket port that waits for data from the other side, as a simulated device does. With
    /// Loopback set it listens on RemoteEndPoint: over TCP it accepts one client at a time and
    /// answers it, over UDP it answers the sender of the last datagram. Received bytes are raised as
    /// unsolicited data and stay buffered until the owner consumes them; messages to send go
    /// through a transmit queue.
    /// </summary>
    [XmlRoot("InterfaceSocketListener")]
    [ComVisible(false)]
    public class InterfaceSocketListener : InterfaceSocket, IInterfaceSocketListener
    {
        private const string className = "InterfaceSocketListener";
        private const int RECEIVE_BUFFER_SIZE = 8192;

        private PortMessageQueue messageQueue;
        private Thread receiveThread;
        private volatile bool receiving;
        private Socket clientSocket;
        private EndPoint lastSender;

        public event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get { return messageQueue.ResponseTimeoutTimerInterval; }
            set { messageQueue.ResponseTimeoutTimerInterval = value; }
        }

        public InterfaceSocketListener()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSocketListener()");
        }

        public InterfaceSocketListener(IInterfaceSocketListener interfaceSocket)
            : base(interfaceSocket)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSocketListener(IInterfaceSocketListener)");
            ResponseTimeoutTimerInterval = interfaceSocket.ResponseTimeoutTimerInterval;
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

        /// <summary>Sends to the connected client (TCP) or to the last sender (UDP).</summary>
        public override int Write(byte[] buffer, int offset, int count)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::Write");
            if (!Loopback)
            {
                return base.Write(buffer, offset, count);
            }
            try
            {
                int sent;
                if (NetworkProtocol == NetworkProtocolType.TCP)
                {
                    Socket client = clientSocket;
                    if (client == null)
                    {
                        throw new SocketException((int)SocketError.NotConnected);
                    }
                    sent = client.Send(buffer, offset, count, SocketFlags.None);
                }
                else
                {
                    EndPoint target = lastSender;
                    if ((target == null) || (Socket == null))
                    {
                        throw new SocketException((int)SocketError.DestinationAddressRequired);
                    }
                    sent = Socket.SendTo(buffer, offset, count, SocketFlags.None, target);
                }
                TxBytes = sent;
                TxLostBytes += count - sent;
                return sent;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::Write: " + ex.Message);
                TxLostBytes += count;
                return 0;
            }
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

        /// <summary>Binds (Loopback) or connects the socket and starts waiting for data.</summary>
        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::OpenConnection");
            base.OpenConnection();
            messageQueue.Reset();
            lastSender = null;
            receiving = true;
            if (Loopback && (NetworkProtocol == NetworkProtocolType.TCP))
            {
                Socket.Listen(1);
                receiveThread = new Thread(acceptLoop);
            }
            else
            {
                receiveThread = new Thread(receiveLoop);
            }
            receiveThread.IsBackground = true;
            receiveThread.Name = className + " " + RemoteIpAddress + ":" + RemotePort;
            receiveThread.Start(Socket);
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::CloseConnection: " + reason);
            receiving = false;
            Socket client = clientSocket;
            clientSocket = null;
            if (client != null)
            {
                try
                {
                    client.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                client.Close();
            }
            base.CloseConnection(reason);
            if (!Disposed)
            {
                messageQueue.Reset();
            }
        }

        /// <summary>Accepts one client at a time and reads from it until it leaves.</summary>
        private void acceptLoop(object state)
        {
            Socket listener = (Socket)state;
            while (receiving)
            {
                Socket client;
                try
                {
                    client = listener.Accept();
                }
                catch (Exception)
                {
                    break;
                }
                clientSocket = client;
                messageQueue.ClearReceiveBuffer();
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG, className + "::acceptLoop: client " + client.RemoteEndPoint);
                receiveLoop(client);
                if (clientSocket == client)
                {
                    clientSocket = null;
                }
                try
                {
                    client.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void receiveLoop(object state)
        {
            Socket socket = (Socket)state;
            byte[] buffer = new byte[RECEIVE_BUFFER_SIZE];
            bool datagram = (socket.SocketType == SocketType.Dgram);
            while (receiving)
            {
                int count;
                try
                {
                    if (datagram && Loopback)
                    {
                        EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                        count = socket.ReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref sender);
                        lastSender = sender;
                    }
                    else
                    {
                        count = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                    }
                }
                catch (SocketException ex)
                {
                    if (datagram && receiving)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::receiveLoop: " + ex.Message);
                        continue;
                    }
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (count <= 0)
                {
                    if (datagram)
                    {
                        continue;
                    }
                    return;
                }
                RxBytes = count;
                messageQueue.Receive(buffer, 0, count);
            }
        }
    }
}
