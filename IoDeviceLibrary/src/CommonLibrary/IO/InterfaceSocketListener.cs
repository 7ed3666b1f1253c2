/*
 * Makes a socket port that waits for the other side and buffers what it receives until the owner
 * consumes it. Without Loopback it uses the base connected socket for writes and the plain receive
 * loop for reads. With Loopback over TCP, PrepareReceiving starts listening, and acceptLoop serves
 * one accepted client at a time, keeping it in clientSocket for Write. With Loopback over UDP,
 * receiveLoop records each datagram's sender in lastSender, and Write answers that endpoint with
 * SendTo. The receive thread and the writers share clientSocket and lastSender, and each reader
 * copies them to a local before use.
 */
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
    public class InterfaceSocketListener : QueuedInterfaceSocket, IInterfaceSocketListener
    {
        private const string className = "InterfaceSocketListener";

        /// <summary>
        /// Set by acceptLoop for the client being served and cleared when that client leaves or
        /// StopReceiving runs. While it is null, a TCP Loopback write fails with NotConnected.
        /// </summary>
        private Socket clientSocket;
        /// <summary>
        /// Reset in PrepareReceiving, so after a reopen a UDP Loopback port cannot answer until the
        /// first datagram arrives.
        /// </summary>
        private EndPoint lastSender;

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
            // The delay is copied on every add, so a changed DelayBetweenTransmits applies from
            // this message on.
            MessageQueue.DelayBetweenTransmits = DelayBetweenTransmits;
            MessageQueue.Add(deviceCommand);
        }

        public void ConsumeUnsolicitedData()
        {
            MessageQueue.ClearReceiveBuffer();
        }

        public void ConsumeUnsolicitedData(int bytesProcessed)
        {
            // Hands the owner's processed byte count to the queue, in contrast to the overload
            // above, which clears the whole receive buffer.
            MessageQueue.Consume(bytesProcessed);
        }

        /// <summary>Sends to the connected client (TCP) or to the last sender (UDP).</summary>
        public override int Write(byte[] buffer, int offset, int count)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::Write");
            // Without Loopback the port's own socket is connected, so the base write already
            // reaches the other side.
            if (!Loopback)
            {
                return base.Write(buffer, offset, count);
            }
            try
            {
                int sent;
                if (NetworkProtocol == NetworkProtocolType.TCP)
                {
                    // Taken into a local so StopReceiving or acceptLoop clearing the field cannot
                    // turn it null between the check and Send.
                    Socket client = clientSocket;
                    if (client == null)
                    {
                        throw new SocketException((int)SocketError.NotConnected);
                    }
                    sent = client.Send(buffer, offset, count, SocketFlags.None);
                }
                else
                {
                    // Same pattern for the UDP reply address; the port's Socket must also exist,
                    // because it sends the datagram.
                    EndPoint target = lastSender;
                    if ((target == null) || (Socket == null))
                    {
                        throw new SocketException((int)SocketError.DestinationAddressRequired);
                    }
                    sent = Socket.SendTo(buffer, offset, count, SocketFlags.None, target);
                }
                TxBytes = sent;
                // A short send counts its missing bytes as lost: with count 10 and sent 7,
                // TxLostBytes grows by 3.
                TxLostBytes += count - sent;
                return sent;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::Write: " + ex.Message);
                // Every failure counts the whole request as lost and returns 0 instead of
                // throwing.
                TxLostBytes += count;
                return 0;
            }
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties");
            base.InitializeProperties();
            CreateMessageQueue(true);
            ReadXmlEndElementName = className;
        }

        /// <summary>The socket is bound (Loopback) or connected: waits for a client (TCP) or for data.</summary>
        private protected override ParameterizedThreadStart PrepareReceiving()
        {
            lastSender = null;
            if (Loopback && (NetworkProtocol == NetworkProtocolType.TCP))
            {
                // A backlog of 1 lets one more client wait while the current one is being served.
                // The listening socket becomes the state of acceptLoop.
                Socket.Listen(1);
                return acceptLoop;
            }
            return receiveLoop;
        }

        /// <summary>Lets the connected client go.</summary>
        private protected override void StopReceiving()
        {
            Socket client = clientSocket;
            // The field is cleared before closing, so Write and acceptLoop stop using this client
            // at once.
            clientSocket = null;
            if (client != null)
            {
                try
                {
                    // Shutdown may fail on a client that is already disconnected; Close still
                    // runs. Closing makes the blocked read in receiveLoop end, so acceptLoop moves
                    // on.
                    client.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                client.Close();
            }
        }

        /// <summary>Accepts one client at a time and reads from it until it leaves.</summary>
        private void acceptLoop(object state)
        {
            Socket listener = (Socket)state;
            while (Receiving)
            {
                Socket client;
                try
                {
                    // Any failure, such as the listening socket being closed, ends accepting for
                    // good.
                    client = listener.Accept();
                }
                catch (Exception)
                {
                    break;
                }
                clientSocket = client;
                // Drops bytes left over from the previous client, so the new client's data does
                // not start mid-message.
                MessageQueue.ClearReceiveBuffer();
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG, className + "::acceptLoop: client " + client.RemoteEndPoint);
                // Runs inline on the accept thread. The next Accept happens only after this client
                // leaves, which is what limits the port to one client at a time.
                receiveLoop(client);
                // StopReceiving may already have cleared or replaced the field, so it is cleared
                // only if it still holds this client.
                if (clientSocket == client)
                {
                    clientSocket = null;
                }
                try
                {
                    // The client may already have been closed by StopReceiving, so errors here are
                    // ignored.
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
            while (Receiving)
            {
                int count;
                try
                {
                    // Only a UDP Loopback socket is unconnected, so it needs ReceiveFrom to learn
                    // whom to answer.
                    if (datagram && Loopback)
                    {
                        // A fresh endpoint is made each time, because ReceiveFrom overwrites it
                        // through ref.
                        EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                        count = socket.ReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref sender);
                        // The latest sender wins: if A sends and then B sends, the next reply goes
                        // to B.
                        lastSender = sender;
                    }
                    else
                    {
                        count = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                    }
                }
                catch (SocketException ex)
                {
                    // UDP errors are logged and reading continues. A stream error returns, which
                    // sends acceptLoop back to Accept without closing the port.
                    if (datagram && Receiving)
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
                // Zero bytes on a stream means the client closed, and the method returns. An empty
                // datagram is skipped.
                if (count <= 0)
                {
                    if (datagram)
                    {
                        continue;
                    }
                    return;
                }
                Received(buffer, count);
            }
        }
    }
}
