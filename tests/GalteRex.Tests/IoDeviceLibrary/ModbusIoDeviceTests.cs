using System.Linq;
using global::IoDeviceLibrary.Devices;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class ModbusIoDeviceTests
    {
        [Fact]
        public void ModbusIoNetworkDeviceWritesCoilsAndReadsRegisters()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new ModbusIoNetworkDevice())
            {
                device.StatusTimerInterval = 100;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                // Relay numbers count from 1 and coils from 0, so relay 3 is written to Coils[2].
                device.SetRelay(3, true);
                Assert.True(TestWait.Until(() => standIn.Coils[2]));

                // The status poll reads the holding registers; its first answer completes startup.
                Assert.True(TestWait.Until(() => device.StartupComplete));
                lock (standIn.Requests) Assert.Contains((byte)3, standIn.Requests);
            }
        }

        [Fact]
        public void ModbusIoNetworkDeviceWritesADigitalOutputAsACoil()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new ModbusIoNetworkDevice())
            {
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                // Digital output 2 maps to Coils[1], the same one-based to zero-based shift as
                // relays.
                device.SetDigitalOutput(2, true);
                Assert.True(TestWait.Until(() => standIn.Coils[1]));
            }
        }

        [Fact]
        public void WebRelayReadsRelayAndInputCoilsAndSetsItsRelay()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new WebRelayNetworkDevice())
            {
                // Coil 1 is set before Connect and should appear as DigitalInputs[0], while
                // Relays[0], read from coil 0, stays false.
                standIn.Coils[1] = true;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                device.UpdateIoStates();
                Assert.True(TestWait.Until(() => device.StartupComplete && device.DigitalInputs[0]));
                Assert.False(device.Relays[0]);

                device.SetRelay(true);
                Assert.True(TestWait.Until(() => standIn.Coils[0] && device.Relays[0]));
            }
        }
    }
}
