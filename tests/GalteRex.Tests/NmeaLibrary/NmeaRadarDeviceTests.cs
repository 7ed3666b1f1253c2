/*
 * Checks that an NmeaRadarNetworkDevice turns NMEA sentences arriving over UDP or TCP into radar
 * targets, a position and own-ship data. Each test runs inside withRadar or withTcpRadar, which
 * set up a loopback peer, connect the device, wait past its response timeout, hand the test a way
 * to send bytes, and close the device once the test body returns. After sending, the tests poll
 * the device's properties until the expected values appear, then assert. Several tests join or cut
 * sentences across socket writes, so they pass only if the device frames sentences by their CR LF
 * line ends and not by read boundaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using NmeaLibrary.Devices;
using NmeaLibrary.Protocol;
using Xunit;

namespace GalteRex.Tests.NmeaLibrary
{
    public class NmeaRadarDeviceTests
    {
        /// <summary>
        /// Frames the body with NmeaSentenceTests.Framed and appends CR LF, giving the bytes of one
        /// complete line.
        /// </summary>
        private static byte[] sentence(string body)
        {
            return Encoding.ASCII.GetBytes(NmeaSentenceTests.Framed(body) + "\r\n");
        }

        [Fact]
        public void RadarSentencesSentOverUdpBecomeRadarTargets()
        {
            withRadar(NetworkProtocolType.UDP, (device, send) =>
            {
                send(sentence("RATTM,07,1.2,045.0,T,3.5,180.0,T,0.4,2.0,N,TANKER,T,,101500.00,A"));
                Thread.Sleep(200);
                send(sentence("IIGGA,101500,5230.000,N,00410.000,E,1,07,1.0,3.0,M,47.0,M,,"));

                // Polls for up to five seconds until a target exists and a position has been
                // parsed; on timeout the loop just ends and the asserts below report what did
                // arrive.
                DateTime end = DateTime.Now.AddSeconds(5);
                while ((device.RadarTargets == null || device.RadarTargets.Count == 0 || device.Latitude == 0.0) && DateTime.Now < end)
                {
                    Thread.Sleep(50);
                }

                Assert.Single(device.RadarTargets);
                Assert.Equal(7, device.RadarTargets[0].TargetNumber);
                Assert.Equal("TANKER", device.RadarTargets[0].TargetName);
                Assert.Equal(TargetStatusDataType.Tracking, device.RadarTargets[0].TargetStatus);
                // The latitude stays in NMEA ddmm.mmm form: 5230.000 N reads back as 5230.0, and
                // the longitude 00410.000 as 410.0.
                Assert.Equal(5230.0, device.Latitude, 3);
                Assert.Equal(410.0, device.Longitude, 3);
            });
        }

        [Fact]
        public void TwoSentencesInOneTcpReadBothCount()
        {
            // A radar on TCP: both sentences come in one write.
            withTcpRadar((device, link) =>
            {
                byte[] ttm = sentence("RATTM,07,1.2,045.0,T,3.5,180.0,T,0.4,2.0,N,TANKER,T,,101500.00,A");
                byte[] gga = sentence("IIGGA,101500,5230.000,N,00410.000,E,1,07,1.0,3.0,M,47.0,M,,");
                byte[] both = new byte[ttm.Length + gga.Length];
                ttm.CopyTo(both, 0);
                gga.CopyTo(both, ttm.Length);
                // One Send puts both lines back to back, so both count only if the device splits a
                // single read at each line end.
                link.Send(both);

                // The result of Until is not checked here; if it times out, the asserts that
                // follow fail instead.
                global::GalteRex.Tests.IoDeviceLibrary.TestWait.Until(() => device.RadarTargets.Count == 1 && device.Latitude != 0.0);
                Assert.Single(device.RadarTargets);
                Assert.Equal("TANKER", device.RadarTargets[0].TargetName);
                Assert.Equal(5230.0, device.Latitude, 3);
            });
        }

        /// <summary>A radar on TCP: the device connects to it; the test writes on the accepted link.</summary>
        private static void withTcpRadar(Action<NmeaRadarNetworkDevice, Socket> send)
        {
            // Port 0 lets the system pick a free loopback port, which is read back from
            // LocalEndpoint for the device's endpoint.
            TcpListener radar = new TcpListener(IPAddress.Loopback, 0);
            radar.Start();
            using (NmeaRadarNetworkDevice device = new NmeaRadarNetworkDevice())
            {
                device.NetworkProtocol = NetworkProtocolType.TCP;
                device.RemoteEndPoint = new NetworkDeviceEndPoint("127.0.0.1", ((IPEndPoint)radar.LocalEndpoint).Port);
                device.Connect();
                // AcceptSocket blocks until the device's connection arrives, so Connect has to
                // come first.
                using (Socket link = radar.AcceptSocket())
                {
                    // Sending only after the response timeout plus 500 ms keeps the test's
                    // sentences clear of the device's start exchange.
                    Thread.Sleep((int)device.ResponseTimeoutTimerInterval + 500);
                    send(device, link);
                }
                device.Close("test done");
            }
            radar.Stop();
        }

        [Fact]
        public void OwnShipDataWithEmptyFieldsGivesItsHeading()
        {
            withTcpRadar((device, link) =>
            {
                // No set, drift or speed: the speed field is empty before its reference B, the units K last.
                link.Send(sentence("RAOSD,000.0,A,180.0,T,,B,,,K"));
                // Until returns false on timeout, hence the message. Here device.Heading follows
                // the third field (180.0), not the first.
                Assert.True(global::GalteRex.Tests.IoDeviceLibrary.TestWait.Until(() => device.Heading == 180.0), "the OSD sentence was dropped");

                // With its units: the empty speed and drift keep their defaults.
                link.Send(sentence("RAOSD,045.0,A,090.0,B,,B,,,N,"));
                Assert.True(global::GalteRex.Tests.IoDeviceLibrary.TestWait.Until(() => device.Heading == 90.0), "the OSD sentence was dropped");
                // OwnShipData.Heading takes the first field (045.0), while device.Heading above
                // took the third (090.0).
                Assert.Equal(45.0f, device.OwnShipData.Heading.Value);
                Assert.Equal(0.0f, device.OwnShipData.VesselSpeed.Value);
                Assert.True(device.OwnShipData.IsDataValid);
            });
        }

        [Fact]
        public void SentenceSplitOverTwoTcpReadsCounts()
        {
            withTcpRadar((device, link) =>
            {
                byte[] ttm = sentence("RATTM,07,1.2,045.0,T,3.5,180.0,T,0.4,2.0,N,TANKER,T,,101500.00,A");
                // The first 20 bytes end inside the TTM line, and the 300 ms pause makes them
                // likely to arrive as a read of their own, so the device has to keep the partial
                // line until the rest comes.
                link.Send(ttm, 0, 20, SocketFlags.None);
                Thread.Sleep(300);
                link.Send(ttm, 20, ttm.Length - 20, SocketFlags.None);
                link.Send(sentence("IIGGA,101500,5230.000,N,00410.000,E,1,07,1.0,3.0,M,47.0,M,,"));

                global::GalteRex.Tests.IoDeviceLibrary.TestWait.Until(() => device.Latitude != 0.0);
                Assert.Equal(5230.0, device.Latitude, 3);
                Assert.Single(device.RadarTargets);
                Assert.Equal("TANKER", device.RadarTargets[0].TargetName);
            });
        }

        /// <summary>A radar on the protocol given; the test sends through the action it gets.</summary>
        private static void withRadar(NetworkProtocolType protocol, Action<NmeaRadarNetworkDevice, Action<byte[]>> test)
        {
            if (protocol == NetworkProtocolType.TCP)
            {
                // On TCP, send is link.Send on the accepted socket.
                withTcpRadar((device, link) => test(device, data => link.Send(data)));
                return;
            }
            // The radar sends its sentences to this machine: for a loopback address the device
            // binds the radar's port and listens there.
            int port = global::GalteRex.Tests.IoDeviceLibrary.TestWait.FreeUdpPort();
            using (UdpClient radar = new UdpClient())
            using (NmeaRadarNetworkDevice device = new NmeaRadarNetworkDevice())
            {
                device.NetworkProtocol = protocol;
                device.RemoteEndPoint = new NetworkDeviceEndPoint("127.0.0.1", port);
                device.Connect();
                // The start message gets no answer: its response time runs out first.
                Thread.Sleep((int)device.ResponseTimeoutTimerInterval + 500);
                test(device, data => radar.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port)));
                device.Close("test done");
            }
        }

        [Theory]
        [InlineData(NetworkProtocolType.UDP, "\r\n")]
        [InlineData(NetworkProtocolType.UDP, "")]
        [InlineData(NetworkProtocolType.TCP, "\r\n")]
        public void SentenceWithoutChecksumIsDroppedAlone(NetworkProtocolType protocol, string lineEnd)
        {
            withRadar(protocol, (device, send) =>
            {
                List<string> received = global::GalteRex.Tests.IoDeviceLibrary.TestWait.RecordReceived(device);
                // A datagram (or a whole line on TCP) the parser refuses: no "*hh".
                send(Encoding.ASCII.GetBytes("$RATTM,05,0.8,090.0,T,1.0,270.0,T,0.2,1.0,N,FERRY,T,,101500.00,A" + lineEnd));
                Thread.Sleep(300);
                byte[] ttm = sentence("RATTM,07,1.2,045.0,T,3.5,180.0,T,0.4,2.0,N,TANKER,T,,101500.00,A");
                send(ttm);

                global::GalteRex.Tests.IoDeviceLibrary.TestWait.Until(() => global::GalteRex.Tests.IoDeviceLibrary.TestWait.Copy(received).Count > 0);
                // The extra 300 ms leaves time for any late delivery of the refused line to show
                // up before the exact comparison.
                Thread.Sleep(300);
                // Only the TANKER bytes are recorded: the refused line is dropped alone and does
                // not take the valid line after it.
                Assert.Equal(new[] { BitConverter.ToString(ttm) }, global::GalteRex.Tests.IoDeviceLibrary.TestWait.Copy(received));
                Assert.Single(device.RadarTargets);
                Assert.Equal("TANKER", device.RadarTargets[0].TargetName);
            });
        }

        [Fact]
        public void StreamCutInsideSentencesDeliversEverySentence()
        {
            withTcpRadar((device, link) =>
            {
                List<string> received = global::GalteRex.Tests.IoDeviceLibrary.TestWait.RecordReceived(device);
                byte[] stream = new byte[0];
                List<string> sent = new List<string>();
                for (int target = 14; target <= 17; target++)
                {
                    // Target numbers 14 to 17 all have two digits, so the four sentences have
                    // equal lengths and length below is one sentence's length.
                    byte[] ttm = sentence("RATTM," + target + ",1.2,045.0,T,3.5,180.0,T,0.4,2.0,N,T" + target + ",T,,101500.00,A");
                    sent.Add(BitConverter.ToString(ttm));
                    stream = stream.Concat(ttm).ToArray();
                }
                int length = stream.Length / 4;
                // Three reads: #14 and the head of #15 | the rest of #15, #16 and the head of #17 | the rest of #17.
                int[] cuts = { 0, length + 18, 3 * length + 30, stream.Length };
                for (int i = 0; i < 3; i++)
                {
                    link.Send(stream, cuts[i], cuts[i + 1] - cuts[i], SocketFlags.None);
                    Thread.Sleep(300);
                }

                global::GalteRex.Tests.IoDeviceLibrary.TestWait.Until(() => global::GalteRex.Tests.IoDeviceLibrary.TestWait.Copy(received).Count >= 4);
                // Each sentence is recorded whole, exactly once and in the order sent, even though
                // the reads cut through two of them.
                Assert.Equal(sent, global::GalteRex.Tests.IoDeviceLibrary.TestWait.Copy(received));
                Assert.Equal(4, device.RadarTargets.Count);
            });
        }
    }
}
