/*
 * Exercises the socket port classes over loopback. An InterfaceSocketControl connects to a
 * TcpListener peer owned by the test, which reads what the port sends and writes replies back. An
 * InterfaceSocketListener is fed by a TcpClient or a UdpClient. Every listener, port and socket a
 * test creates is added to the cleanup list, and Dispose releases them after each test, since
 * xUnit builds a new instance for each test. Port events run on other threads, so tests wait on
 * ManualResetEventSlim or CountdownEvent, each bounded by WAIT, so a failure ends the test instead
 * of hanging it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The socket ports on 127.0.0.1: a control port against an in-test TCP peer (open, send,
    /// receive the response, time out, unsolicited data, lost peer) and a listener port as a
    /// simulated device uses it (TCP and UDP).
    /// </summary>
    public class PortsSocketTests : IDisposable
    {
        /// <summary>
        /// Upper bound in milliseconds for every wait, also used as the receive timeout of the peer
        /// sockets and the client stream.
        /// </summary>
        private const int WAIT = 5000;

        /// <summary>A text command whose response ends with a carriage return.</summary>
        private class LineCommand : DeviceCommand
        {
            public LineCommand(string text) : base(text, false) { }
            /// <summary>
            /// Ending the response at '\r' means "OK 4" alone leaves the command waiting, and the
            /// following "2\r" completes it as "OK 42\r".
            /// </summary>
            public override bool IsEndOfResponseIndex(byte responseByte) { return responseByte == (byte)'\r'; }
        }

        /// <summary>
        /// Holds disposables in creation order. Dispose walks it backwards, so a port or socket is
        /// released before the listener it was accepted from is stopped.
        /// </summary>
        private readonly List<IDisposable> cleanup = new List<IDisposable>();

        static PortsSocketTests()
        {
            // The socket connect and the response timer complete on pool threads; with tests
            // blocking pool threads in parallel, Mono adds threads too slowly for the timeouts.
            int workers, ports;
            ThreadPool.GetMinThreads(out workers, out ports);
            // Math.Max only ever raises the minimum, so a minimum already above 32 stays as it is.
            ThreadPool.SetMinThreads(Math.Max(workers, 32), Math.Max(ports, 32));
        }

        public void Dispose()
        {
            for (int i = cleanup.Count - 1; i >= 0; i--)
            {
                // A failing disposal is swallowed, so it cannot leave the remaining objects open.
                try { cleanup[i].Dispose(); } catch (Exception) { }
            }
        }

        private TcpListener StartPeer()
        {
            // Port 0 lets the system choose a free port, which Port reads back from LocalEndpoint
            // after Start.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Stop is wrapped in ActionDisposable, so the listener can sit in the same cleanup
            // list as the IDisposable objects.
            cleanup.Add(new ActionDisposable(listener.Stop));
            return listener;
        }

        private static int Port(TcpListener listener)
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private InterfaceSocketControl ConnectControl(TcpListener peer, out Socket peerSocket)
        {
            InterfaceSocketControl port = new InterfaceSocketControl();
            cleanup.Add(port);
            port.NetworkProtocol = NetworkProtocolType.TCP;
            // A short response timer interval of 300 ms keeps the timeout test quick.
            // ResponseTimeoutRetries is set per test where it matters.
            port.SocketTimeOut = 5000;
            port.ResponseTimeoutTimerInterval = 300;
            // The connect completes against the listener's backlog, so AcceptSocket called
            // afterwards returns the peer end of this same connection.
            port.Connect("127.0.0.1", Port(peer));
            peerSocket = peer.AcceptSocket();
            peerSocket.ReceiveTimeout = WAIT;
            cleanup.Add(peerSocket);
            return port;
        }

        private static string ReceiveText(Socket socket, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = socket.Receive(buffer, read, count - read, SocketFlags.None);
                if (n <= 0) break;
                read += n;
            }
            return Encoding.ASCII.GetString(buffer, 0, read);
        }

        [Fact]
        public void ControlPortSendsCommandAndReceivesItsResponse()
        {
            TcpListener peer = StartPeer();
            Socket peerSocket;
            InterfaceSocketControl port = ConnectControl(peer, out peerSocket);
            Assert.True(port.Connected);

            var received = new ManualResetEventSlim();
            IDeviceMessage response = null;
            port.DeviceMessageReceived += (s, e) => { response = ((IDeviceCommand)e.Message).Response; received.Set(); };
            var emptied = new ManualResetEventSlim();
            port.TransmitQueueEmpty += (s, e) => emptied.Set();

            LineCommand command = new LineCommand("STATUS?\r");
            port.AddCommandToTransmitQueue(command);
            Assert.Equal("STATUS?\r", ReceiveText(peerSocket, 8));
            // The answer arrives in two pieces; the response ends at the carriage return.
            peerSocket.Send(Encoding.ASCII.GetBytes("OK 4"));
            // The pause makes it likely that the two sends arrive as separate reads, so the port
            // has to join them into one response.
            Thread.Sleep(50);
            peerSocket.Send(Encoding.ASCII.GetBytes("2\r"));

            Assert.True(received.Wait(WAIT));
            Assert.Equal("OK 42\r", response.Message);
            Assert.False(command.WaitingForResponse);
            Assert.True(emptied.Wait(WAIT));
            Assert.Equal(0, port.TransmitQueueCount);
            // The check uses >= because the statistic counts at least the 8 bytes of "STATUS?\r".
            Assert.True(port.DataStats.TxData.TotalBytes >= 8);
        }

        [Fact]
        public void ControlPortSendsQueuedCommandsOneAfterTheOtherResponse()
        {
            TcpListener peer = StartPeer();
            Socket peerSocket;
            InterfaceSocketControl port = ConnectControl(peer, out peerSocket);
            var responses = new List<string>();
            var done = new CountdownEvent(2);
            port.DeviceMessageReceived += (s, e) => { lock (responses) responses.Add(((IDeviceCommand)e.Message).Response.Message); done.Signal(); };

            port.AddCommandToTransmitQueue(new LineCommand("A\r"));
            port.AddCommandToTransmitQueue(new LineCommand("B\r"));
            // Only the first command is on the wire until it is answered.
            Assert.Equal("A\r", ReceiveText(peerSocket, 2));
            Thread.Sleep(100);
            // Nothing more is waiting after 100 ms, so "B\r" was held back. A count of 2 shows the
            // unanswered command is still counted in the queue.
            Assert.Equal(0, peerSocket.Available);
            Assert.Equal(2, port.TransmitQueueCount);
            peerSocket.Send(Encoding.ASCII.GetBytes("a\r"));
            Assert.Equal("B\r", ReceiveText(peerSocket, 2));
            peerSocket.Send(Encoding.ASCII.GetBytes("b\r"));

            Assert.True(done.Wait(WAIT));
            // Responses arrive in queue order, "a\r" for A and then "b\r" for B.
            Assert.Equal(new[] { "a\r", "b\r" }, responses.ToArray());
        }

        [Fact]
        public void ControlPortTimesOutResendsAndMovesOn()
        {
            TcpListener peer = StartPeer();
            Socket peerSocket;
            InterfaceSocketControl port = ConnectControl(peer, out peerSocket);
            // One retry gives this trace: PING is sent and times out after about 300 ms (timeout
            // 1), PING is resent (resend 1) and times out again (timeout 2), then NEXT goes out.
            // That makes 15 bytes on the wire.
            port.ResponseTimeoutRetries = 1;
            int timeouts = 0, resends = 0;
            var gaveUp = new ManualResetEventSlim();
            // gaveUp is set on the second timeout, the point at which the port stops retrying
            // PING.
            port.ResponseTimeout += (s, e) => { Assert.IsType<TimeoutException>(e.Exception); if (Interlocked.Increment(ref timeouts) == 2) gaveUp.Set(); };
            port.ResendCommand += (s, e) => Interlocked.Increment(ref resends);

            var answered = new ManualResetEventSlim();
            port.DeviceMessageReceived += (s, e) => answered.Set();

            port.AddCommandToTransmitQueue(new LineCommand("PING\r"));
            port.AddCommandToTransmitQueue(new LineCommand("NEXT\r"));

            Assert.True(gaveUp.Wait(WAIT));
            // The command went out twice, then the queue moved on to the next one.
            Assert.Equal("PING\rPING\rNEXT\r", ReceiveText(peerSocket, 15));
            peerSocket.Send(Encoding.ASCII.GetBytes("n\r"));
            Assert.True(answered.Wait(WAIT));
            Assert.Equal(1, resends);
            Assert.Equal(2, port.ResponseTimeoutCount);
            // ResetConnectionStatistics zeroes the timeout count.
            port.ResetConnectionStatistics();
            Assert.Equal(0, port.ResponseTimeoutCount);
        }

        [Fact]
        public void ControlPortRaisesDataNoCommandWaitsForAsUnsolicited()
        {
            TcpListener peer = StartPeer();
            Socket peerSocket;
            InterfaceSocketControl port = ConnectControl(peer, out peerSocket);
            var got = new ManualResetEventSlim();
            string text = null;
            // StopIndex is exclusive, so the text length is StopIndex minus StartIndex.
            port.UnsolicitedDataReceived += (s, e) => { text = Encoding.ASCII.GetString(e.DataBuffer, e.StartIndex, e.StopIndex - e.StartIndex); got.Set(); };

            // No command is queued, so no response is being awaited and the whole line is raised
            // as unsolicited data.
            peerSocket.Send(Encoding.ASCII.GetBytes("ALARM 3\r"));

            Assert.True(got.Wait(WAIT));
            Assert.Equal("ALARM 3\r", text);
        }

        [Fact]
        public void ControlPortClosesWhenThePeerGoesAway()
        {
            TcpListener peer = StartPeer();
            Socket peerSocket;
            InterfaceSocketControl port = ConnectControl(peer, out peerSocket);
            var closed = new ManualResetEventSlim();
            // Losing the connection shows up as a PropertyChanged for Connected. The handler waits
            // only for the change to false.
            port.PropertyChanged += (s, e) => { if (e.PropertyName == "Connected" && !port.Connected) closed.Set(); };

            peerSocket.Shutdown(SocketShutdown.Both);
            peerSocket.Close();

            Assert.True(closed.Wait(WAIT));
            Assert.False(port.Connected);
            // Once closed by the peer, the port refuses new commands with SocketException.
            Assert.Throws<SocketException>(() => port.AddCommandToTransmitQueue(new LineCommand("X\r")));
        }

        [Fact]
        public void SocketOpenFailsOnRefusedPortAndOnBadSettings()
        {
            // Nothing listens on freePort, so the connect cannot succeed, and with SocketTimeOut
            // at 1000 ms the port reports a TimeoutException.
            int freePort = TestWait.FreePort();

            InterfaceSocket port = new InterfaceSocket();
            cleanup.Add(port);
            port.NetworkProtocol = NetworkProtocolType.TCP;
            port.SocketTimeOut = 1000;
            Assert.Throws<TimeoutException>(() => port.Connect("127.0.0.1", freePort));
            Assert.False(port.Connected);

            InterfaceSocket noAddress = new InterfaceSocket();
            cleanup.Add(noAddress);
            noAddress.NetworkProtocol = NetworkProtocolType.UDP;
            // A UDP port connected without an address throws ArgumentNullException. A port whose
            // NetworkProtocol was never set throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentNullException>(() => noAddress.Connect());
            InterfaceSocket noProtocol = new InterfaceSocket();
            cleanup.Add(noProtocol);
            Assert.Throws<ArgumentOutOfRangeException>(() => noProtocol.Connect("127.0.0.1", freePort));
        }

        [Fact]
        public void SocketWritesToPeerAndRefusesSettingsWhileConnected()
        {
            TcpListener peer = StartPeer();
            InterfaceSocket port = new InterfaceSocket();
            cleanup.Add(port);
            port.NetworkProtocol = NetworkProtocolType.TCP;
            port.Connect("127.0.0.1", Port(peer));
            Socket peerSocket = peer.AcceptSocket();
            cleanup.Add(peerSocket);
            peerSocket.ReceiveTimeout = WAIT;

            // Write returns the number of bytes sent, all 5 here.
            Assert.Equal(5, port.Write(Encoding.ASCII.GetBytes("hello"), 0, 5));
            Assert.Equal("hello", ReceiveText(peerSocket, 5));
            // Settings and a second Connect are refused with InvalidOperationException while
            // connected.
            Assert.Throws<InvalidOperationException>(() => port.SocketTimeOut = 10);
            Assert.Throws<InvalidOperationException>(() => port.Connect());

            // After Close, Dispose marks the port disposed, and Connect then throws
            // ObjectDisposedException.
            port.Close("test");
            Assert.False(port.Connected);
            port.Dispose();
            Assert.True(port.Disposed);
            Assert.Throws<ObjectDisposedException>(() => port.Connect());
        }

        [Fact]
        public void TcpListenerPortAnswersItsClientAndKeepsPartialData()
        {
            InterfaceSocketListener listener = new InterfaceSocketListener();
            cleanup.Add(listener);
            int freePort = TestWait.FreePort();
            listener.NetworkProtocol = NetworkProtocolType.TCP;
            listener.Loopback = true;
            listener.Connect("127.0.0.1", freePort);
            Assert.True(listener.Connected);

            var chunks = new List<string>();
            var twoChunks = new CountdownEvent(2);
            // Trace: the first event sees "GET", which has no '\n', so nothing is consumed. The
            // second event sees "GET 1\n", the kept bytes plus the new ones, and consumes all 6.
            listener.UnsolicitedDataReceived += (s, e) =>
            {
                string text = Encoding.ASCII.GetString(e.DataBuffer, e.StartIndex, e.StopIndex - e.StartIndex);
                lock (chunks) chunks.Add(text);
                // The handler uses only whole lines; the rest stays for the next bytes.
                int end = text.LastIndexOf('\n');
                if (end >= 0) listener.ConsumeUnsolicitedData(end + 1);
                // Signal throws once the count is zero, so the guard keeps an extra event from
                // failing inside the handler.
                if (twoChunks.CurrentCount > 0) twoChunks.Signal();
            };

            TcpClient client = new TcpClient();
            cleanup.Add(client);
            client.Connect(IPAddress.Loopback, freePort);
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = WAIT;
            stream.Write(Encoding.ASCII.GetBytes("GET"), 0, 3);
            // The pause lets the first three bytes raise their own event before the rest arrives.
            Thread.Sleep(200);
            stream.Write(Encoding.ASCII.GetBytes(" 1\n"), 0, 3);
            Assert.True(twoChunks.Wait(WAIT));
            Assert.Equal(new[] { "GET", "GET 1\n" }, chunks.ToArray());

            // The reply goes back over the accepted TCP connection to this client.
            listener.AddMessageToTransmitQueue(new DeviceMessage("VALUE 1\n"));
            Assert.Equal("VALUE 1\n", ReadText(stream, 8));
        }

        [Fact]
        public void UdpListenerPortAnswersTheSender()
        {
            InterfaceSocketListener listener = new InterfaceSocketListener();
            cleanup.Add(listener);
            int freePort = TestWait.FreeUdpPort();
            listener.NetworkProtocol = NetworkProtocolType.UDP;
            listener.Loopback = true;
            listener.Connect("127.0.0.1", freePort);
            var got = new ManualResetEventSlim();
            // ConsumeUnsolicitedData without a count discards the whole datagram.
            listener.UnsolicitedDataReceived += (s, e) => { listener.ConsumeUnsolicitedData(); got.Set(); };

            // Binding to port 0 gives the client its own port, and the listener replies to the
            // endpoint the datagram came from. from.Port then shows that the reply was sent from
            // the listener's port.
            UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            cleanup.Add(client);
            client.Client.ReceiveTimeout = WAIT;
            client.Send(Encoding.ASCII.GetBytes("PING"), 4, new IPEndPoint(IPAddress.Loopback, freePort));
            Assert.True(got.Wait(WAIT));

            listener.AddMessageToTransmitQueue(new DeviceMessage("PONG"));
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            Assert.Equal("PONG", Encoding.ASCII.GetString(client.Receive(ref from)));
            Assert.Equal(freePort, from.Port);
        }

        private static string ReadText(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) break;
                read += n;
            }
            return Encoding.ASCII.GetString(buffer, 0, read);
        }

        /// <summary>
        /// Lets any Action, such as TcpListener.Stop, be released through the cleanup list.
        /// </summary>
        private sealed class ActionDisposable : IDisposable
        {
            private readonly Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose() { action(); }
        }
    }
}
