using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;
using IDiscoveryResponse = global::CommonLibrary.Protocol.IDiscoveryResponse;
using MassNotificationLibrary.Protocol.Telvotec;
using ObneVex.Devices;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.ObneVexRouting
{
    /// <summary>
    /// The discovery listens on the fixed port 30718: its tests run alone, so no other test's
    /// sockets on 127.0.0.1 meet their datagrams.
    /// </summary>
    [CollectionDefinition("ObneVexRouting discovery port", DisableParallelization = true)]
    public class TelvotecDiscoveryPortCollection
    {
    }

    [Collection("ObneVexRouting discovery port")]
    public class TelvotecDeviceDiscoveryTests
    {
        /// <summary>Port the discovery listens on for TELVOTEC, Barix and Lantronix replies (fixed in the code).</summary>
        private const int DISCOVERY_PORT = 30718;

        /// <summary>
        /// The discovery command goes to the broadcast address; here it goes to one answering
        /// device on 127.0.0.1 instead, so no other address is contacted. Listening, dropping the
        /// echo and reading the replies in order are the discovery's own.
        /// </summary>
        private class LoopbackDiscovery : TelvotecDeviceDiscovery
        {
            public int DevicePort;

            protected override void SendDiscoveryCommand(Socket discoverySocket)
            {
                discoverySocket.SendTo(BarixDeviceDiscovery.DISCOVERY_COMMAND_DATA, new IPEndPoint(IPAddress.Loopback, DevicePort));
            }
        }

        private static bool portFree(int port)
        {
            try
            {
                using (new UdpClient(new IPEndPoint(IPAddress.Any, port))) { }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static List<IDiscoveryResponse> run(int devicePort)
        {
            using (LoopbackDiscovery discovery = new LoopbackDiscovery { DevicePort = devicePort, BarixDiscoveryEnabled = true, BarixDiscoveryPort = DISCOVERY_PORT })
            {
                ManualResetEventSlim done = new ManualResetEventSlim();
                discovery.DiscoveryCompleted += (sender, e) => done.Set();
                discovery.StartDiscovery();
                Assert.True(done.Wait(10000));
                return discovery.DiscoveryResponseList;
            }
        }

        /// <summary>A device that answers any datagram with the given reply.</summary>
        private static UdpClient answer(byte[] reply)
        {
            UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            new Thread(() =>
            {
                try
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    device.Receive(ref sender);
                    device.Send(reply, reply.Length, sender);
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return device;
        }

        /// <summary>
        /// Job: search the network for devices (device list dialog, Search): a streamer's reply to
        /// the discovery command becomes a Barix discovery response with its address and name.
        /// </summary>
        [Fact]
        public void Discovery_FindsStreamerOnLoopback()
        {
            if (!portFree(DISCOVERY_PORT))
            {
                return;
            }
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { DhcpHostName = "mast", DeviceType = BarixDeviceType.Exstreamer_120 })
            {
                BarixDiscoveryResponse response = run(streamer.DiscoveryPort).OfType<BarixDiscoveryResponse>().Single();
                Assert.Equal("127.0.0.1", response.IpAddress);
                Assert.Equal("mast", response.DeviceName);
            }
        }

        /// <summary>
        /// On the shared port a TELVOTEC reply is read first and kept only for an access device
        /// type (the family codes from 0x80 up); a reply with a reserved type is not listed as a
        /// TELVOTEC device.
        /// </summary>
        [Fact]
        public void Discovery_KeepsTelvotecReplyOnlyForAccessDeviceTypes()
        {
            if (!portFree(DISCOVERY_PORT))
            {
                return;
            }
            byte[] edge = new DiscoveryResponse("00:11:22:33:44:55", "127.0.0.1", "edge", "1.2.3", DiscoveryDeviceType.Ixvilix_EDGE_600).Data;
            using (UdpClient device = answer(edge))
            {
                DiscoveryResponse response = run(((IPEndPoint)device.Client.LocalEndPoint).Port).OfType<DiscoveryResponse>().Single();
                Assert.Equal(DiscoveryDeviceType.Ixvilix_EDGE_600, response.DeviceType);
                Assert.Equal("00:11:22:33:44:55", response.MacAddress);
            }

            byte[] reserved = new DiscoveryResponse("00:11:22:33:44:56", "127.0.0.1", "old", "1.2.3", DiscoveryDeviceType.Reserved_7).Data;
            using (UdpClient device = answer(reserved))
            {
                Assert.Empty(run(((IPEndPoint)device.Client.LocalEndPoint).Port).OfType<DiscoveryResponse>());
            }
        }

        /// <summary>
        /// Job: change the discovery options and save them: the next load reads the saved value.
        /// </summary>
        [Fact]
        public void Discovery_SavedOptionSettingsAreLoadedBack()
        {
            int stored = global::VideoStreamerLibrary.DataManager.Instance.SettingDefaultAxisDiscoveryPort;
            try
            {
                using (TelvotecDeviceDiscovery discovery = new TelvotecDeviceDiscovery())
                {
                    discovery.AxisDiscoveryPort = stored + 1;
                    discovery.SaveOptionSettings();
                }
                using (TelvotecDeviceDiscovery discovery = new TelvotecDeviceDiscovery())
                {
                    discovery.LoadOptionSettings();
                    Assert.Equal(stored + 1, discovery.AxisDiscoveryPort);
                }
            }
            finally
            {
                global::VideoStreamerLibrary.DataManager.Instance.SettingDefaultAxisDiscoveryPort = stored;
            }
        }
    }
}
