using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix;
using GalteRex.Tests.IoDeviceLibrary;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class BarixDeviceDiscoveryTests
    {
        /// <summary>
        /// The discovery query goes to the broadcast address; here it goes to the stand-in on
        /// 127.0.0.1 instead, so no other address is contacted. Receiving and reading the reply is
        /// the discovery's own.
        /// </summary>
        private class LoopbackDiscovery : BarixDeviceDiscovery
        {
            public int StreamerPort;

            protected override void SendDiscoveryCommand(Socket discoverySocket)
            {
                discoverySocket.SendTo(DISCOVERY_COMMAND_DATA, new IPEndPoint(IPAddress.Loopback, StreamerPort));
            }
        }

        /// <summary>
        /// Job: find streamers on the network: the reply of a streamer becomes a discovery response
        /// with its address, MAC address, name and device type.
        /// </summary>
        [Fact]
        public void Discovery_FindsStreamer()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { DhcpHostName = "lobby", DeviceType = BarixDeviceType.Exstreamer_120 })
            using (LoopbackDiscovery discovery = new LoopbackDiscovery { StreamerPort = streamer.DiscoveryPort, BarixDiscoveryEnabled = true, BarixDiscoveryPort = TestWait.FreeUdpPort() })
            {
                ManualResetEventSlim done = new ManualResetEventSlim();
                discovery.DiscoveryCompleted += (sender, e) => done.Set();
                discovery.StartDiscovery();
                Assert.True(done.Wait(10000));

                BarixDiscoveryResponse response = discovery.DiscoveryResponseList.OfType<BarixDiscoveryResponse>().Single();
                Assert.Equal("127.0.0.1", response.IpAddress);
                Assert.Equal("00:08:E1:01:02:03", response.MacAddress);
                Assert.Equal("lobby", response.DeviceName);
                Assert.Equal(BarixDeviceType.Exstreamer_120, response.BarixDeviceType);
            }
        }
    }
}
