using System.Text;
using System.Threading.Tasks;
using global::IoDeviceLibrary.Devices;
using global::IoDeviceLibrary.Protocol.Barix.Commands;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class BarionetIoDeviceTests
    {
        [Fact]
        public void BarionetNetworkDeviceReadsItsIoListAndInputsAndSwitchesARelay()
        {
            using (var standIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            using (var device = new BarionetIoNetworkDevice())
            {
                standIn[202] = 1;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                Assert.True(TestWait.Until(() => device.StartupComplete));
                Assert.Equal(2, device.RelayCount);
                Assert.Equal(2, device.DigitalInputCount);
                Assert.False(device.DigitalInputs[0]);
                Assert.True(device.DigitalInputs[1]);

                device.SetRelay(2, true);
                Assert.True(TestWait.Until(() => standIn[2] == 1 && device.Relays[1]));
                Assert.Contains("setio,2,1", TestWait.Copy(standIn.Received));
            }
        }

        [Fact]
        public void BarionetOverModbusReadsCoilsAndInputsAndWritesARelayCoil()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new BarionetIoNetworkModbusDevice())
            {
                // Per the asserts below, coil 1 reads back as Relays[1] and discrete input 202 as
                // DigitalInputs[2].
                standIn.Coils[1] = true;
                standIn.DiscreteInputs[202] = true;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                // The startup poll reads the relay coils, the input and output bits and the
                // analog registers; the register reply completes startup.
                Assert.True(TestWait.Until(() => device.StartupComplete && device.Relays[1] && device.DigitalInputs[2]));
                Assert.False(device.Relays[0]);

                // Relay 1 writes coil 0, the same one-based to zero-based shift.
                device.SetRelay(1, true);
                Assert.True(TestWait.Until(() => standIn.Coils[0]));
            }
        }

        [Fact]
        public void BlankLineBeforeTheReplyIsConsumedWithIt()
        {
            var command = new GetRelay(1);
            byte[] blank = Encoding.ASCII.GetBytes("\r\n");
            byte[] reply = Encoding.ASCII.GetBytes("\r\nstate,1,1\r");

            // A blank line alone is no reply; the scan ends at the bytes given.
            var scan = Task.Run(() => command.CreateResponse(blank, 0, blank.Length));
            // The scan runs on a task with a 5000 ms wait, so a scan that never returns fails the
            // test instead of hanging it.
            Assert.True(scan.Wait(5000));
            Assert.Equal(0, scan.Result);

            // All 12 bytes are consumed (2 blank-line bytes, 9 for "state,1,1" and the closing
            // \r), and the final 1 sets Value.
            Assert.Equal(reply.Length, command.CreateResponse(reply, 0, reply.Length));
            Assert.True(command.Value);
        }

        [Fact]
        public void BarionetOverModbusReadsItsDigitalOutputsFromCoils()
        {
            using (var standIn = new ModbusTcpStandIn())
            using (var device = new BarionetIoNetworkModbusDevice())
            {
                // Digital output 1 is coil 100 (register 00101), the coil SetDigitalOutput writes.
                standIn.Coils[100] = true;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = standIn.Port;
                device.Connect();

                Assert.True(TestWait.Until(() => device.StartupComplete && device.DigitalOutputs[0]));
            }
        }
    }
}
