/*
 * Gives a socket port the same command-queue surface as the serial control port. Settings are
 * forwarded to MessageQueue, commands are queued after AssertConnection, and the queue's callbacks
 * become this port's events. It also supplies its own receive loop through PrepareReceiving. The
 * loop reads the socket it is handed and passes each chunk to Received. When the remote side ends
 * the stream, or a TCP read fails, the loop closes the port, but only if the port is still
 * receiving on that same socket. UDP errors and empty datagrams are tolerated, while TCP treats
 * them as the end of the connection.
 */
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
    public class InterfaceSocketControl : QueuedInterfaceSocket, IInterfaceSocketControl
    {
        private const string className = "InterfaceSocketControl";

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

        public InterfaceSocketControl()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSocketControl()");
        }

        public InterfaceSocketControl(IInterfaceSocketControl interfaceSocket)
            : base(interfaceSocket)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceSocketControl(IInterfaceSocketControl)");
            // Copies the interval first; the retry and duplicate settings then go through the
            // setters into MessageQueue, so the queue must already exist.
            ResponseTimeoutTimerInterval = interfaceSocket.ResponseTimeoutTimerInterval;
            ResponseTimeoutRetries = interfaceSocket.ResponseTimeoutRetries;
            DiscardDuplicateCommands = interfaceSocket.DiscardDuplicateCommands;
        }

        public void AddCommandToTransmitQueue(IDeviceCommand deviceCommand)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::AddCommandToTransmitQueue");
            // Checks the connection before anything is queued. The delay is then refreshed so
            // later changes to DelayBetweenTransmits apply from this command on.
            AssertConnection();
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
            // The count has no public setter, so PropertyChanged is raised here to let bindings
            // see it drop to zero.
            OnPropertyChanged(nameof(ResponseTimeoutCount));
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties");
            base.InitializeProperties();
            // false selects command mode, in which received bytes complete the response of the
            // command sent last.
            CreateMessageQueue(false);
            MessageQueue.ResponseReceived = c => DeviceMessageReceived?.Invoke(this, new DeviceMessageEventArgs(c));
            MessageQueue.ResendCommand = m => ResendCommand?.Invoke(this, new DeviceMessageEventArgs(m));
            MessageQueue.TransmitQueueEmpty = () => TransmitQueueEmpty?.Invoke(this, EventArgs.Empty);
            ReadXmlEndElementName = className;
        }

        private protected override ParameterizedThreadStart PrepareReceiving()
        {
            // The returned delegate receives the socket as its state argument, which receiveLoop
            // casts back to Socket.
            return receiveLoop;
        }

        /// <summary>Reads until the socket closes; a remote close closes the port.</summary>
        private void receiveLoop(object state)
        {
            Socket socket = (Socket)state;
            byte[] buffer = new byte[RECEIVE_BUFFER_SIZE];
            while (Receiving)
            {
                int count;
                try
                {
                    count = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                }
                catch (SocketException ex)
                {
                    // A receive timeout, or a would-block result, only means nothing arrived yet.
                    // The loop reads again while Receiving stays true.
                    if (ex.SocketErrorCode == SocketError.TimedOut || ex.SocketErrorCode == SocketError.WouldBlock)
                    {
                        continue;
                    }
                    // For UDP, other socket errors are logged and reading goes on. For TCP they
                    // end the loop and lead to the close check below.
                    if (Receiving && NetworkProtocol != NetworkProtocolType.TCP)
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
                // On TCP, zero bytes means the peer closed the stream. On UDP, an empty datagram
                // is simply skipped.
                if (count <= 0)
                {
                    if (NetworkProtocol == NetworkProtocolType.TCP)
                    {
                        break;
                    }
                    continue;
                }
                // The same buffer is filled again by the next read, so only the first count bytes
                // belong to this call.
                Received(buffer, count);
            }
            // Receiving is false after a local close, which keeps the loop from closing twice. The
            // socket comparison stops a loop left over from an earlier connection from closing a
            // newer one.
            if (Receiving && (socket == Socket))
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG, className + "::receiveLoop: remote end closed " + RemoteIpAddress + ":" + RemotePort);
                try
                {
                    // Runs on the receive thread, where nothing above would catch an exception, so
                    // a failure is only logged.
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
