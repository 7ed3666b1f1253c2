/*
 * Tests NetworkDeviceServer, WebSocketListener and WebRequestClient against peers run by the tests
 * themselves on the loopback address. Each test takes a port from TestWait and configures and
 * starts the component. It then waits for the asynchronous side, such as the listening flag, a
 * registered client, a data event or a worker's completion, through TestWait.Until or a
 * ManualResetEventSlim. Finally it checks the bytes seen at the other end. readExactly reads
 * fixed-length replies from a TCP stream, and answerAsynchronously hosts a one-shot raw HTTP
 * responder on a background thread and returns what the client's completion reported. Servers and
 * listeners are stopped or disposed in finally blocks, so a failed assertion leaves no socket
 * bound.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonLibrary.IO;
using CommonLibrary.Servers;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The servers serve and answer on 127.0.0.1: the network device server over TCP and UDP, the
    /// web socket listener, and the web request client against a local HTTP listener and a local
    /// FTP server.
    /// </summary>
    public class ServersTests
    {
        /// <summary>
        /// Reads exactly count bytes, or throws. NetworkStream.Read may return fewer bytes than
        /// asked for, so it is called repeatedly. A return of 0 means the peer closed the
        /// connection, and that becomes EndOfStreamException, so a short reply fails the test
        /// instead of looping forever.
        /// </summary>
        private static byte[] readExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                // Each call fills from the current offset and asks only for what is still missing.
                // For count 5 and a first read of 3, the second call asks for 2 bytes at offset 3.
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        [Fact]
        public void NetworkDeviceServerServesTcpClients()
        {
            int port = TestWait.FreePort();
            NetworkDeviceServer server = new NetworkDeviceServer();
            try
            {
                server.IpAddress = "127.0.0.1";
                server.Port = port;
                server.NetworkProtocol = NetworkProtocolType.TCP;
                // ASCII matches the decoding the test itself applies to the bytes sent and
                // received.
                server.Encoding = Encoding.ASCII;
                string received = null;
                using (ManualResetEventSlim gotData = new ManualResetEventSlim())
                {
                    // The handler runs on the server's thread. received is assigned before the
                    // event is set, so the value is in place when the wait below returns.
                    server.ClientDataReceived += (sender, e) =>
                    {
                        // A reported length of 0 falls back to the whole Data array. For the
                        // 7-byte "STATUS?" either way yields the full text.
                        received = Encoding.ASCII.GetString(e.Data, 0, e.Length > 0 ? e.Length : e.Data.Length);
                        gotData.Set();
                    };
                    server.Start();
                    // Start returns before the socket listens, so IsListening is polled rather
                    // than read once.
                    Assert.True(TestWait.Until(() => server.IsListening), "server did not listen");

                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        // A missing reply makes readExactly fail with an IOException after 3
                        // seconds instead of blocking the test run.
                        client.ReceiveTimeout = 3000;
                        NetworkStream stream = client.GetStream();
                        // The server registers the accepted connection asynchronously. Waiting for
                        // one client keeps the later send from being issued before this connection
                        // is known.
                        Assert.True(TestWait.Until(() => server.TcpListenerClients.Count == 1), "client not registered");

                        byte[] request = Encoding.ASCII.GetBytes("STATUS?");
                        stream.Write(request, 0, request.Length);
                        Assert.True(gotData.Wait(5000), "no data received");
                        Assert.Equal("STATUS?", received);

                        server.SendStreamData("OK 42");
                        // "OK 42" is 5 ASCII bytes, so exactly 5 are read.
                        Assert.Equal("OK 42", Encoding.ASCII.GetString(readExactly(stream, 5)));
                    }
                }
                server.Stop();
                Assert.False(server.IsRunning);
            }
            finally
            {
                server.Dispose();
            }
        }

        [Fact]
        public void NetworkDeviceServerSendsToTheTcpClientNamedByItsAddressAndPort()
        {
            int port = TestWait.FreePort();
            NetworkDeviceServer server = new NetworkDeviceServer();
            try
            {
                server.IpAddress = "127.0.0.1";
                server.Port = port;
                server.NetworkProtocol = NetworkProtocolType.TCP;
                server.Encoding = Encoding.ASCII;
                server.Start();
                Assert.True(TestWait.Until(() => server.IsListening), "server did not listen");

                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    client.ReceiveTimeout = 3000;
                    Assert.True(TestWait.Until(() => server.TcpListenerClients.Count == 1), "client not registered");

                    // The client's local endpoint is the address and port the server sees as this
                    // connection's remote end. A fresh IPEndPoint is built from its parts, so the
                    // match cannot rest on object identity.
                    IPEndPoint local = (IPEndPoint)client.Client.LocalEndPoint;
                    server.SendStreamData("OK 7", new IPEndPoint(local.Address, local.Port));
                    // "OK 7" is 4 ASCII bytes.
                    Assert.Equal("OK 7", Encoding.ASCII.GetString(readExactly(client.GetStream(), 4)));
                }
                server.Stop();
            }
            finally
            {
                server.Dispose();
            }
        }

        [Fact]
        public void NetworkDeviceServerReceivesUdpDatagrams()
        {
            NetworkDeviceServer server = new NetworkDeviceServer();
            // The sender binds to loopback with port 0, so the system picks its port. That port is
            // compared with the event's Sender below.
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = TestWait.FreeUdpPort();
                try
                {
                    server.IpAddress = "127.0.0.1";
                    server.Port = port;
                    server.NetworkProtocol = NetworkProtocolType.UDP;
                    byte[] received = null;
                    object from = null;
                    using (ManualResetEventSlim gotData = new ManualResetEventSlim())
                    {
                        server.ClientDataReceived += (sender, e) =>
                        {
                            // Both fields are written on the server's thread and read only after
                            // the event is set.
                            received = e.Data;
                            from = e.Sender;
                            gotData.Set();
                        };
                        server.Start();
                        Assert.True(TestWait.Until(() => server.IsListening), "server did not listen");

                        // 0xFE lies above the ASCII range, so the check also shows the bytes reach
                        // the event unchanged.
                        byte[] datagram = { 0x01, 0x02, 0xFE };
                        client.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, port));
                        Assert.True(gotData.Wait(5000), "no datagram received");
                        // Assert.Equal on arrays compares them element by element, not by
                        // reference.
                        Assert.Equal(datagram, received);
                        Assert.Equal(((IPEndPoint)client.Client.LocalEndPoint).Port, ((IPEndPoint)from).Port);
                    }
                }
                finally
                {
                    server.Dispose();
                }
            }
        }

        [Fact]
        public void ServerWithoutProtocolDoesNotStart()
        {
            NetworkDeviceServer server = new NetworkDeviceServer();
            server.Port = TestWait.FreePort();
            // With NetworkProtocol never set, Start throws NotSupportedException and the server
            // reports that it is not running.
            Assert.Throws<NotSupportedException>(() => server.Start());
            Assert.False(server.IsRunning);
            server.Dispose();
        }

        [Fact]
        public void WebSocketListenerUpgradesAndSendsFrames()
        {
            int port = TestWait.FreePort();
            WebSocketListener listener = new WebSocketListener();
            try
            {
                listener.Port = port;
                listener.Encoding = Encoding.UTF8;
                listener.Start();
                Assert.True(TestWait.Until(() => listener.IsListening), "listener did not start");

                using (TcpClient client = new TcpClient())
                {
                    // IsListening is set when the start task runs; the socket binds a moment later.
                    Assert.True(TestWait.Until(() =>
                    {
                        try { client.Connect(IPAddress.Loopback, port); return true; }
                        catch (SocketException) { return false; }
                    }), "listener did not accept");
                    client.ReceiveTimeout = 3000;
                    NetworkStream stream = client.GetStream();
                    // RFC 6455 section 1.3 example key and its accept value.
                    byte[] upgrade = Encoding.ASCII.GetBytes("GET /events HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                        "Sec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                    stream.Write(upgrade, 0, upgrade.Length);

                    // The response head is read one byte at a time up to the blank line that ends
                    // it. This way no byte of the later frame is consumed into the head.
                    StringBuilder head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        head.Append((char)readExactly(stream, 1)[0]);
                    }
                    Assert.StartsWith("HTTP/1.1 101 Switching Protocols", head.ToString());
                    // The accept value is the one derived for the key sent above.
                    Assert.Contains("Sec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=", head.ToString());
                    Assert.True(TestWait.Until(() => listener.TcpListenerClients.Count == 1), "client not registered");

                    listener.SendStreamData("alarm on");
                    byte[] frame = readExactly(stream, 2);
                    // 0x81 is the FIN bit plus opcode 1, a single text frame.
                    Assert.Equal(0x81, frame[0]);
                    // 8 is the unmasked payload length. Server-to-client frames carry no mask, and
                    // a length under 126 fits in the 7 length bits. "alarm on" is 8 UTF-8 bytes.
                    Assert.Equal(8, frame[1]);
                    Assert.Equal("alarm on", Encoding.UTF8.GetString(readExactly(stream, 8)));
                }
            }
            finally
            {
                // Stop runs before Dispose in finally, so the port is released even when an
                // assertion above failed.
                listener.Stop();
                listener.Dispose();
            }
        }

        [Fact]
        public void WebRequestClientPostsAndReadsTheAnswer()
        {
            int port = TestWait.FreePort();
            using (HttpListener http = new HttpListener())
            {
                // HttpListener prefixes must end with '/'. The client's /api/play lies under this
                // /api/ prefix.
                http.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
                http.Start();
                string body = null;
                // GetContext blocks until a request arrives, so the answer is served on its own
                // thread. It is a background thread, so a request that never comes does not keep
                // the test process alive.
                Thread serverThread = new Thread(() =>
                {
                    HttpListenerContext context = http.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    {
                        body = reader.ReadToEnd();
                    }
                    byte[] answer = Encoding.UTF8.GetBytes("{\"result\":\"accepted\"}");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                });
                serverThread.IsBackground = true;
                serverThread.Start();

                using (WebRequestClient client = new WebRequestClient())
                {
                    client.Uri = new Uri("http://127.0.0.1:" + port + "/api/play");
                    client.Encoding = Encoding.UTF8;
                    // The synchronous post returns the response body as a string.
                    string answer = client.PostDataSynchronously("{\"play\":\"siren.wav\"}");
                    Assert.Equal("{\"result\":\"accepted\"}", answer);
                }
                // Joining confirms the handler finished, so body has been written when it is
                // checked next.
                Assert.True(serverThread.Join(5000));
                Assert.Equal("{\"play\":\"siren.wav\"}", body);
            }
        }

        /// <summary>
        /// An asynchronous post reads back the server's answer alone, also when the answer is
        /// shorter than the body sent, and reports the failure when no server answers.
        /// </summary>
        [Fact]
        public void WebRequestClientPostsAsynchronouslyAndReportsTheAnswerOrTheFailure()
        {
            int port = TestWait.FreePort();
            using (HttpListener http = new HttpListener())
            {
                http.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
                http.Start();
                Thread serverThread = new Thread(() =>
                {
                    HttpListenerContext context = http.GetContext();
                    // The request body is drained before answering. The two-byte "OK" is shorter
                    // than the JSON sent.
                    new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes("OK");
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                });
                serverThread.IsBackground = true;
                serverThread.Start();

                string result = null;
                using (ManualResetEventSlim completed = new ManualResetEventSlim())
                {
                    // Not disposed here: the client closes itself once it has reported completion.
                    WebRequestClient client = new WebRequestClient();
                    client.Uri = new Uri("http://127.0.0.1:" + port + "/api/play");
                    client.Encoding = Encoding.UTF8;
                    // On failure the error text is stored instead, so the Assert.Equal message
                    // shows the failure.
                    client.RunWorkerCompleted += (sender, e) => { result = e.Error == null ? (string)e.Result : e.Error.ToString(); completed.Set(); };
                    client.StartAsynchronousDataPost("{\"play\":\"siren.wav\"}", false);
                    Assert.True(completed.Wait(10000), "post did not complete");
                }
                Assert.Equal("OK", result);
                Assert.True(serverThread.Join(5000));
            }

            // A post to a port where nothing listens reports its failure.
            Exception failure = null;
            using (ManualResetEventSlim completed = new ManualResetEventSlim())
            {
                WebRequestClient client = new WebRequestClient();
                client.Uri = new Uri("http://127.0.0.1:" + TestWait.FreePort() + "/api/play");
                client.RunWorkerCompleted += (sender, e) => { failure = e.Error; completed.Set(); };
                client.StartAsynchronousDataPost("{\"play\":\"siren.wav\"}", false);
                Assert.True(completed.Wait(10000), "failed post was not reported");
            }
            // The failure arrives through the completion's Error as a WebException, not as an
            // exception thrown from StartAsynchronousDataPost.
            Assert.IsType<WebException>(failure);
        }

        /// <summary>
        /// Answers one request on 127.0.0.1 with the text, with or without a content length (the
        /// end of the answer is then marked by closing the connection), and returns what the
        /// client's completion reports.
        /// </summary>
        private static string answerAsynchronously(string text, bool withLength, Action<WebRequestClient, int> start)
        {
            // Port 0 lets the system choose a port. It is read back through LocalEndpoint when the
            // request is started.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Thread serverThread = new Thread(() =>
            {
                using (TcpClient connection = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(connection.GetStream(), Encoding.ASCII))
                {
                    int bodyLength = 0;
                    // Header lines are read until the empty line that ends the headers, or null if
                    // the peer closed. Substring(15) skips "Content-Length:", which is 15
                    // characters: "Content-Length: 22" gives " 22", trimmed to 22.
                    for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                    {
                        if (line.StartsWith("Content-Length:")) bodyLength = int.Parse(line.Substring(15).Trim());
                    }
                    // Consumes the request body before answering. For a GET no length header was
                    // seen, so bodyLength stays 0 and nothing is read.
                    reader.Read(new char[bodyLength], 0, bodyLength);
                    // Connection: close is always sent. Without Content-Length the end of the body
                    // is marked only by the connection closing when the using block ends.
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n" +
                        (withLength ? "Content-Length: " + text.Length + "\r\n" : "") + "\r\n" + text);
                    connection.GetStream().Write(answer, 0, answer.Length);
                }
            });
            serverThread.IsBackground = true;
            serverThread.Start();
            try
            {
                string result = null;
                using (ManualResetEventSlim completed = new ManualResetEventSlim())
                {
                    // Not disposed here: the client closes itself once it has reported completion.
                    WebRequestClient client = new WebRequestClient();
                    client.RunWorkerCompleted += (sender, e) => { result = e.Error == null ? (string)e.Result : e.Error.ToString(); completed.Set(); };
                    // The delegate sets the URI from the chosen port and starts the kind of
                    // request under test.
                    start(client, ((IPEndPoint)listener.LocalEndpoint).Port);
                    Assert.True(completed.Wait(10000), "request did not complete");
                }
                // The join shows the responder sent its whole answer before the result is
                // returned.
                Assert.True(serverThread.Join(5000));
                return result;
            }
            finally
            {
                // Stop runs in finally, so the listening port is released even when the wait
                // fails.
                listener.Stop();
            }
        }

        /// <summary>
        /// An answer longer than the client's 6000-byte buffer arrives whole: to a GET sent with
        /// no length, and to an asynchronous POST.
        /// </summary>
        [Fact]
        public void WebRequestClientGetsAWholeLongAnswer()
        {
            // 4000 + 4000 + 2000 = 10000 characters, above the 6000-byte buffer. The three runs of
            // different letters make a dropped or repeated chunk change the text.
            string text = new string('a', 4000) + new string('b', 4000) + new string('c', 2000);
            Assert.Equal(text, answerAsynchronously(text, false, (client, port) =>
            {
                client.Uri = new Uri("http://127.0.0.1:" + port + "/api/status");
                client.StartAsynchronousDataGet(false);
            }));
            Assert.Equal(text, answerAsynchronously(text, true, (client, port) =>
            {
                client.Uri = new Uri("http://127.0.0.1:" + port + "/api/play");
                client.StartAsynchronousDataPost("{\"play\":\"siren.wav\"}", false);
            }));
        }

        /// <summary>
        /// An FTP download longer than one read buffer arrives whole, in the result and in the
        /// output file. The local server answers the client's SIZE session, then its RETR session.
        /// </summary>
        [Fact]
        public void WebRequestClientDownloadsTheWholeFileOverFtp()
        {
            // 2000 + 2000 + 1000 = 5000 characters, so the download needs more than one read
            // buffer.
            string file = new string('a', 2000) + new string('b', 2000) + new string('c', 1000);
            // A GUID in the name keeps concurrent runs from sharing the output file.
            string path = Path.Combine(Path.GetTempPath(), "webRequestClient-" + Guid.NewGuid().ToString("N") + ".txt");
            TcpListener control = new TcpListener(IPAddress.Loopback, 0);
            control.Start();
            Thread serverThread = new Thread(() =>
            {
                // Two control sessions are served one after the other, the first for SIZE and the
                // second for RETR.
                for (int session = 0; session < 2; session++)
                {
                    using (TcpClient client = control.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        TcpListener data = null;
                        // An FTP client waits for the 220 greeting before it sends USER.
                        writer.WriteLine("220 ready");
                        // A session ends on QUIT or when the client closes the control connection.
                        for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                        {
                            // Replies are chosen by command prefix, and any command not listed
                            // gets a plain 200.
                            if (line.StartsWith("USER")) writer.WriteLine("331 password please");
                            else if (line.StartsWith("PASS")) writer.WriteLine("230 logged in");
                            else if (line.StartsWith("PWD")) writer.WriteLine("257 \"/\"");
                            else if (line.StartsWith("SIZE")) writer.WriteLine("213 " + file.Length);
                            else if (line.StartsWith("PASV"))
                            {
                                // The passive data listener gets a system-chosen port on loopback.
                                data = new TcpListener(IPAddress.Loopback, 0);
                                data.Start();
                                int port = ((IPEndPoint)data.LocalEndpoint).Port;
                                // The PASV reply carries the port as two bytes, high then low. For
                                // port 50000 that is 195,80, since 195 * 256 + 80 = 50000.
                                writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + (port / 256) + "," + (port % 256) + ")");
                            }
                            else if (line.StartsWith("RETR"))
                            {
                                // 150 is sent before accepting, and the client connects to the
                                // data port after it has sent RETR.
                                writer.WriteLine("150 sending");
                                using (TcpClient transfer = data.AcceptTcpClient())
                                {
                                    // ASCII encodes one byte per character, so file.Length is also
                                    // the byte count.
                                    transfer.GetStream().Write(Encoding.ASCII.GetBytes(file), 0, file.Length);
                                }
                                data.Stop();
                                writer.WriteLine("226 sent");
                            }
                            else writer.WriteLine("200 ok");
                        }
                        // 221 answers QUIT, or follows a closed connection, before the session's
                        // streams are disposed.
                        writer.WriteLine("221 bye");
                    }
                }
            });
            serverThread.IsBackground = true;
            serverThread.Start();
            try
            {
                string result = null;
                using (ManualResetEventSlim completed = new ManualResetEventSlim())
                {
                    // Not disposed here: the client closes itself once it has reported completion.
                    WebRequestClient client = new WebRequestClient();
                    // The FTP URI points at the control listener's system-chosen port.
                    client.Uri = new Uri("ftp://127.0.0.1:" + ((IPEndPoint)control.LocalEndpoint).Port + "/notice.txt");
                    client.OutputFilePath = path;
                    client.RunWorkerCompleted += (sender, e) => { result = e.Error == null ? (string)e.Result : e.Error.ToString(); completed.Set(); };
                    client.StartAsynchronousDownloadRequest();
                    Assert.True(completed.Wait(10000), "download did not complete");
                }
                Assert.Equal(file, result);
                // The file length is polled rather than read once, so the check does not depend on
                // the file being complete at the moment completion is reported.
                Assert.True(TestWait.Until(() => new FileInfo(path).Length == file.Length), "file not written whole");
                Assert.True(serverThread.Join(5000));
            }
            finally
            {
                control.Stop();
                // File.Delete does not throw when the file does not exist, so this cleanup also
                // runs safely after a failed download.
                File.Delete(path);
            }
        }
    }
}
