using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using global::IoDeviceLibrary.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;
using LantronixDiscoveryResponse = global::IoDeviceLibrary.Protocol.Lantronix.DiscoveryResponse;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class LantronixDeviceTests
    {
        [Fact]
        public void LantronixTelnetDeviceReadsItsSetupAndExitsWithoutSaving()
        {
            using (var standIn = new LantronixStandIn())
            using (var device = new LantronixTelnetDevice())
            {
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                // Setup mode is reached asynchronously after Connect, so the parsed values are
                // only read once this wait succeeds.
                Assert.True(TestWait.Until(() => device.LantronixState == LantronixStateType.setup_mode));
                Assert.Equal(LantronixVersionType.UDS200, device.LantronixVersion);
                Assert.Equal("00-20-4A-00-00-01", device.Setup.MacAddress);
                Assert.Equal("127.0.0.1", device.Server.IpAddress);
                Assert.Equal("255.255.255.000", device.Server.Netmask);

                device.ExitWithoutSaving();
                Assert.True(TestWait.Until(() => standIn.Ended == "exit without save"));
            }
        }

        [Fact]
        public void LantronixTelnetDeviceSetsItsServerAddressAndSaves()
        {
            using (var standIn = new LantronixStandIn())
            using (var device = new LantronixTelnetDevice())
            {
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();
                Assert.True(TestWait.Until(() => device.LantronixState == LantronixStateType.setup_mode));

                // The server menu (0) is walked: address octets, gateway, netmask host bits; the
                // setup screen read back afterwards carries the new values.
                device.ChangeServerSetup("127.0.0.9", "127.0.0.254", "255.255.0.0");
                // Walking three settings through the menu takes several prompts, so this wait gets
                // 15000 ms instead of the default 5000. Seeing setup mode together with the new
                // address means the setup screen has been read back.
                Assert.True(TestWait.Until(() => device.LantronixState == LantronixStateType.setup_mode && device.Server.IpAddress == "127.0.0.9", 15000));
                Assert.Equal("127.0.0.254", standIn.Gateway);
                Assert.Equal("127.0.0.254", device.Server.Gateway);
                Assert.Equal("255.255.000.000", device.Server.Netmask);

                device.SaveAndExit();
                Assert.True(TestWait.Until(() => standIn.Ended == "save and exit"));
            }
        }

        /// <summary>
        /// The discovery query goes to the broadcast address; here it goes to the stand-in on
        /// 127.0.0.1 instead, so no other address is contacted. Listening, dropping the echo and
        /// decoding the reply are the discovery's own.
        /// </summary>
        private class LoopbackDiscovery : LantronixDeviceDiscovery
        {
            public int DevicePort;

            protected override void SendDiscoveryCommand(Socket discoverySocket)
            {
                // The base class's query bytes are sent unchanged; only the destination differs
                // from the broadcast.
                discoverySocket.SendTo(DISCOVERY_COMMAND_DATA, new IPEndPoint(IPAddress.Loopback, DevicePort));
            }
        }

        [Fact]
        public void LantronixDiscoveryFindsTheServerByItsReply()
        {
            using (var standIn = new LantronixStandIn())
            using (var discovery = new LoopbackDiscovery { DevicePort = standIn.DiscoveryPort, LantronixDiscoveryEnabled = true, LantronixDiscoveryPort = TestWait.FreeUdpPort() })
            {
                var done = new ManualResetEventSlim();
                discovery.DiscoveryCompleted += (sender, e) => done.Set();
                discovery.StartDiscovery();
                // Waits up to 10 s for completion; a false result means the event never fired and
                // fails the test.
                Assert.True(done.Wait(10000));

                // OfType keeps only Lantronix responses, and Single demands exactly one, so a
                // second decoded entry (such as the query's own echo) would fail here.
                var response = discovery.DiscoveryResponseList.OfType<LantronixDiscoveryResponse>().Single();
                Assert.Equal("127.0.0.1", response.IpAddress);
                // The discovery reply gives the MAC without dashes, unlike the setup screen's
                // "00-20-4A-00-00-01".
                Assert.Equal("00204A000001", response.MacAddress);
                Assert.Equal("UDS200", response.DeviceName);
                Assert.Equal("6.5", response.FirmwareVersion);
            }
        }
    }
}
