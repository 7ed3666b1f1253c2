using global::IoDeviceLibrary.Devices.Teensy.Apb;
using Newtonsoft.Json;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class TeensyDeviceTests
    {
        [Fact]
        public void ApbNetworkDeviceReadsVoltageVersionAndStatusAndSwitchesPower()
        {
            using (var standIn = new TeensyBoardStandIn("apb"))
            using (var device = new ApbNetworkDevice(1))
            {
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                // StartupComplete and ValidVin are both set asynchronously by the device's own
                // replies, so the test waits on both before reading any parsed value.
                Assert.True(TestWait.Until(() => device.StartupComplete && device.ValidVin));
                Assert.Equal("2.1.0", device.VersionInfo.Version);
                Assert.Equal(24.0, (double)device.VdcIn, 1);
                Assert.Contains("isinit", TestWait.Copy(standIn.Received));

                device.PowerState = true;
                Assert.True(TestWait.Until(() => standIn.AmpPower && device.AmpPower));
                Assert.Contains("amplifier power on", TestWait.Copy(standIn.Received));

                // The status poll answers with the board status the device keeps.
                Assert.True(TestWait.Until(() => device.Status != null));
                Assert.Contains("status", TestWait.Copy(standIn.Received));
            }
        }

        [Fact]
        public void ReplyWithAWrongCrcIsRejectedAsACommandError()
        {
            using (var standIn = new TeensyBoardStandIn("apb") { CorruptReplyCrc = true })
            using (var device = new ApbNetworkDevice(1))
            {
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                Assert.True(TestWait.Until(() => device.CommandError != null));
                Assert.Contains("Invalid CRC", device.CommandError.ErrorDescription);
                // With the CRC rejected, no voltage is accepted and the startup never completes.
                Assert.False(device.ValidVin);
                Assert.False(device.StartupComplete);
            }
        }

        [Fact]
        public void ApbNetworkDeviceAnswersASynchronousVersionQuery()
        {
            using (var standIn = new TeensyBoardStandIn("apb"))
            using (var device = new ApbNetworkDevice(1))
            {
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();
                Assert.True(TestWait.Until(() => device.StartupComplete && device.Status != null));

                // No status poll runs meanwhile, so only the version reply can release the wait.
                device.StatusTimerInterval = 600000;
                Assert.True(device.QueryVersion(5000));
            }
        }

        [Fact]
        public void ApbStatusReadsItsVoltageAndTemperatureBackFromJson()
        {
            // Only VdcIn and Temp are given in the JSON; the checks cast them to double and
            // compare to one decimal place.
            var status = JsonConvert.DeserializeObject<ApbStatus>("{\"VdcIn\":24.1,\"Temp\":31}");

            Assert.Equal(24.1, (double)status.VdcIn, 1);
            Assert.Equal(31.0, (double)status.Temp, 1);
        }
    }
}
