/*
 * Tests the telnet client against a small in-process server on a loopback listener with a
 * system-chosen port. The server thread accepts one connection and sends DO SGA and DO ECHO. It
 * then asks for login and password. On wrong credentials it reads one more line and drops the
 * connection. Otherwise it enters a shell loop that records every command line and answers "ps |
 * grep" with a fixed process table. readLine moves the client's three-byte option replies into a
 * separate list. That list and the command list are filled on the server thread and read by the
 * test, so both sides lock them. Dispose stops the listener, which ends a pending accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonLibrary;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The telnet connection against a small telnet server on 127.0.0.1 that negotiates options,
    /// asks for login and password, and answers ps/kill like a device shell.
    /// </summary>
    public class TelnetConnectionTests : IDisposable
    {
        /// <summary>
        /// Telnet command bytes and the option codes for echo and suppress-go-ahead.
        /// </summary>
        private const byte IAC = 255, WILL = 251, WONT = 252, DO = 253, DONT = 254, SGA = 3, ECHO = 1;

        private readonly TcpListener listener;
        private readonly Thread serverThread;
        private readonly List<string> commands = new List<string>();
        private readonly List<byte[]> negotiation = new List<byte[]>();

        public TelnetConnectionTests()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A background thread cannot keep the process alive if the bounded Join below gives
            // up.
            serverThread = new Thread(serve) { IsBackground = true };
            serverThread.Start();
        }

        private int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Dispose()
        {
            listener.Stop();
            serverThread.Join(5000);
        }

        private void serve()
        {
            try
            {
                // Only one client is accepted. xUnit creates a fresh class instance, and so a
                // fresh server, for each test.
                using (Socket client = listener.AcceptSocket())
                {
                    client.ReceiveTimeout = 5000;
                    // The server offers two options. The test later expects the client to answer
                    // WILL for SGA and WONT for ECHO.
                    send(client, new byte[] { IAC, DO, SGA, IAC, DO, ECHO });
                    send(client, "login: ");
                    string user = readLine(client);
                    send(client, "Password: ");
                    string password = readLine(client);
                    // On a failed login the server re-prompts, waits for one more line and
                    // returns, which closes the socket.
                    if (user != "admin" || password != "secret")
                    {
                        send(client, "\r\nLogin incorrect\r\nlogin: ");
                        readLine(client);
                        return;
                    }
                    send(client, "\r\nWelcome\r\n# ");
                    while (true)
                    {
                        string command = readLine(client);
                        // null means the client closed the connection.
                        if (command == null) return;
                        lock (commands) commands.Add(command);
                        // The command is echoed back as a shell would, followed by two matching
                        // rows, PID 12345 for the program and 12399 for the grep itself, then the
                        // prompt.
                        if (command.StartsWith("ps | grep"))
                            send(client, command + "\r\n12345 root      2084 S    /usr/bin/app\r\n12399 root      1500 S    grep app\r\n# ");
                        else
                            send(client, "# ");
                    }
                }
            }
            catch (Exception)
            {
                // The client closed or the listener stopped.
            }
        }

        private static void send(Socket socket, string text)
        {
            send(socket, Encoding.ASCII.GetBytes(text));
        }

        private static void send(Socket socket, byte[] data)
        {
            socket.Send(data);
        }

        /// <summary>Reads one line, keeping the client's option replies aside.</summary>
        private string readLine(Socket socket)
        {
            StringBuilder line = new StringBuilder();
            byte[] one = new byte[1];
            while (true)
            {
                // The socket is read one byte at a time. A result of 0 means the peer closed.
                if (socket.Receive(one) <= 0) return null;
                if (one[0] == IAC)
                {
                    // Only three-byte commands are taken: IAC, verb, option. Each is stored as a
                    // whole and kept out of the line.
                    byte[] reply = new byte[3];
                    reply[0] = IAC;
                    socket.Receive(reply, 1, 1, SocketFlags.None);
                    socket.Receive(reply, 2, 1, SocketFlags.None);
                    lock (negotiation) negotiation.Add(reply);
                    continue;
                }
                // The newline is dropped but every other byte, \r included, is kept. So the exact
                // matches on user, password and commands depend on the client ending lines with a
                // bare \n.
                if (one[0] == (byte)'\n') return line.ToString();
                line.Append((char)one[0]);
            }
        }

        [Fact]
        public void LogsInAnswersOptionsAndKillsAProcess()
        {
            TelnetConnection telnet = new TelnetConnection("127.0.0.1", Port);
            try
            {
                // The transcript has to hold everything from the login prompt through the welcome,
                // and end at the shell prompt.
                string transcript = telnet.Login("admin", "secret", 200);

                Assert.Contains("login: ", transcript);
                Assert.Contains("Welcome", transcript);
                Assert.EndsWith("# ", transcript);
                // Suppress-go-ahead is accepted, echo is refused.
                lock (negotiation)
                {
                    Assert.Contains(negotiation, r => r[1] == WILL && r[2] == SGA);
                    Assert.Contains(negotiation, r => r[1] == WONT && r[2] == ECHO);
                }

                telnet.KillProcess("app");
                lock (commands)
                {
                    // KillProcess has to send the search first and then kill only PID 12345, with
                    // the name in single quotes and nothing else in between.
                    Assert.Equal(new[] { "ps | grep 'app'", "kill 12345" }, commands.ToArray());
                }
            }
            finally
            {
                telnet.Close();
            }
            // IsConnected is checked after Close has run in the finally block.
            Assert.False(telnet.IsConnected);
        }

        [Fact]
        public void LoginFailsOnWrongPasswordAndOnMissingServer()
        {
            TelnetConnection telnet = new TelnetConnection("127.0.0.1", Port);
            try
            {
                // Assert.Throws<Exception> passes only for exactly System.Exception, not for a
                // subclass.
                Exception ex = Assert.Throws<Exception>(() => telnet.Login("admin", "wrong", 200));
                Assert.Equal("Connection failed", ex.Message);
            }
            finally
            {
                telnet.Close();
            }

            // With the listener stopped, the constructor's connect is refused, which shows that
            // the constructor itself opens the connection.
            listener.Stop();
            Assert.Throws<SocketException>(() => new TelnetConnection("127.0.0.1", Port));
        }
    }
}
