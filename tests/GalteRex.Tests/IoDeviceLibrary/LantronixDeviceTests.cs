using global::IoDeviceLibrary.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;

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

                Assert.True(TestWait.Until(() => device.LantronixState == LantronixStateType.setup_mode));
                Assert.Equal(LantronixVersionType.UDS200, device.LantronixVersion);
                Assert.Equal("00-20-4A-00-00-01", device.Setup.MacAddress);
                Assert.Equal("127.0.0.1", device.Server.IpAddress);
                Assert.Equal("255.255.255.000", device.Server.Netmask);

                device.ExitWithoutSaving();
                Assert.True(TestWait.Until(() => standIn.Ended == "exit without save"));
            }
        }
    }
}
