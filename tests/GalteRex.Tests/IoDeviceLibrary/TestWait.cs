using System;
using System.Diagnostics;
using System.Threading;

namespace GalteRex.Tests.IoDeviceLibrary
{
    internal static class TestWait
    {
        /// <summary>Polls condition until it holds or timeoutMs passes; returns its last value.</summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) return condition();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Fails the test unless condition holds within timeoutMs.</summary>
        public static void For(Func<bool> condition, int timeoutMs = 5000)
        {
            Xunit.Assert.True(Until(condition, timeoutMs), "timed out");
        }

        /// <summary>The ports FreePort has handed out in this test run.</summary>
        private static readonly System.Collections.Generic.HashSet<int> givenPorts = new System.Collections.Generic.HashSet<int>();

        /// <summary>
        /// A port that is free on 127.0.0.1 when asked and that no earlier call handed out (the
        /// system may give a closed probe's port again at once, so two servers got one port).
        /// </summary>
        public static int FreePort()
        {
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            lock (givenPorts) if (!givenPorts.Add(port)) return FreePort();
            return port;
        }

        /// <summary>A UDP port that is free on 127.0.0.1 when asked.</summary>
        public static int FreeUdpPort()
        {
            using (System.Net.Sockets.UdpClient probe = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
            {
                return ((System.Net.IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        /// <summary>
        /// A TCP control port to 127.0.0.1:port, given to a serial device in place of the serial
        /// port mono cannot open, so that the device's own protocol code runs over it.
        /// </summary>
        public static global::CommonLibrary.IO.InterfaceSocketControl TcpPortTo(int port)
        {
            return new global::CommonLibrary.IO.InterfaceSocketControl { NetworkProtocol = global::CommonLibrary.IO.NetworkProtocolType.TCP, RemoteIpAddress = "127.0.0.1", RemotePort = port };
        }

        /// <summary>The list the device adds each received message to as hex ("02-FE-FE-03"), under the list's lock.</summary>
        public static System.Collections.Generic.List<string> RecordReceived(global::CommonLibrary.Devices.ControlInterfaceDevice device)
        {
            System.Collections.Generic.List<string> received = new System.Collections.Generic.List<string>();
            device.MessageReceived += (sender, e) =>
            {
                if (e.Message == null) return;
                lock (received) received.Add(BitConverter.ToString(e.Message.Data, 0, e.Message.DataLength));
            };
            return received;
        }

        /// <summary>A copy of a stand-in's received list, taken under its lock (it grows while read).</summary>
        public static System.Collections.Generic.List<string> Copy(System.Collections.Generic.List<string> received)
        {
            lock (received) return new System.Collections.Generic.List<string>(received);
        }
    }
}
