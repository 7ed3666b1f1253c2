using global::IoDeviceLibrary.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class PowerDeviceTests
    {
        [Fact]
        public void TristarNetworkDeviceScalesBatteryVoltageFromItsRegisters()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new TristarNetworkDevice())
            {
                // Voltage scale 180.5 (whole part 180, fraction 0x8000), raw battery reading 2457.
                standIn.HoldingRegisters[0x0000] = 180;
                standIn.HoldingRegisters[0x0001] = 0x8000;
                standIn.HoldingRegisters[0x0018] = 2457;
                device.StatusTimerInterval = 100;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                Assert.True(TestWait.Until(() => device.StartupComplete && device.BatteryVoltage > 0));
                Assert.Equal(180.5, device.VoltageScaling, 3);
                Assert.Equal(180.5 * 2457 / 32768, device.BatteryVoltage, 3);
            }
        }
    }
}
