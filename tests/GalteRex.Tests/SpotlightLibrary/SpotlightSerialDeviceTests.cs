/*
 * Each test brings up the peer first, connects the device through
 * SpotlightTestDevices.ConnectOverTcp, and waits for startup. It then sets properties and polls
 * until the device reports each new state before checking what the peer holds. Both sides are
 * disposed when the using blocks end.
 */
using GalteRex.Tests.IoDeviceLibrary;
using SpotlightLibrary.Devices;
using SpotlightLibrary.Protocol.MaxaBeam;
using SpotlightLibrary.Simulators;
using Stubs.SpotlightLibrary;
using Xunit;

namespace GalteRex.Tests.SpotlightLibrary
{
    /// <summary>
    /// The serial spotlight and laser devices: mono cannot open their serial ports, so each port is
    /// swapped for a TCP control port on 127.0.0.1 and the device's own serial protocol code runs
    /// over it, to the MaxaBeam stand-in or to the Priletra-Systems simulator.
    /// </summary>
    public class SpotlightSerialDeviceTests
    {
        [Fact]
        public void MaxaBeamSerialDeviceStartsAndSwitchesPowerAndBeam()
        {
            // Passing false makes MaxaBeamStandIn answer as a spotlight, and 3.5 comes back as
            // DeviceVersion "3.5".
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 3.5f))
            using (MaxaBeamSerialDevice device = SpotlightTestDevices.ConnectOverTcp(new MaxaBeamSerialDevice(), spotlight.Port))
            {

                Assert.True(TestWait.Until(() => device.StartupComplete), "startup not complete");
                Assert.Equal("3.5", device.DeviceVersion);

                device.PowerState = true;
                Assert.True(TestWait.Until(() => device.PowerState), "power not on");
                // The beam level is set only after power is on, and the peer's BeamLevel string
                // then reads High.
                device.BeamLevel = BeamLevelType.High;
                Assert.True(TestWait.Until(() => device.BeamLevel == BeamLevelType.High), "beam level not taken");
                Assert.Equal("High", spotlight.BeamLevel);
                device.PowerState = false;
                Assert.True(TestWait.Until(() => !device.PowerState), "power not off");
                // Powering off leaves the peer's beam level at Off, not at the High set before.
                Assert.Equal("Off", spotlight.BeamLevel);
            }
        }

        [Fact]
        public void PriletraSerialDeviceSetsPowerOnTheSimulator()
        {
            // The port number is chosen first and handed to both the simulator and the device, so
            // that the two meet on it.
            int port = TestWait.FreePort();

            using (PriletraSystemsSimulatorNetwork simulator = SpotlightTestDevices.PriletraSimulator(port))
            {
                using (PriletraSystemsSerialDevice laser = SpotlightTestDevices.ConnectOverTcp(new PriletraSystemsSerialDevice(), port))
                {

                    Assert.True(TestWait.Until(() => laser.StartupComplete), "startup not complete");
                    // 31 is the temperature this simulator reports, the same value the network
                    // Priletra test waits for.
                    Assert.True(TestWait.Until(() => laser.Temperature == 31), "temperature not taken");

                    laser.PowerState = true;
                    Assert.True(TestWait.Until(() => laser.PowerState), "power not on");
                    // The simulator's own state is polled too, since the device can show power on
                    // before the simulator has taken it.
                    Assert.True(TestWait.Until(() => simulator.PowerState), "simulator power not on");
                }
            }
        }

        [Fact]
        public void TelvotecLaserSerialDeviceStartsAndSwitchesOnAtTheLaserStandIn()
        {
            // Same laser setup as the network Telvotec test: MaxaBeamStandIn with true and version
            // 1.2.
            using (MaxaBeamStandIn standIn = new MaxaBeamStandIn(0, true, 1.2f))
            using (TelvotecLaserSerialDevice laser = SpotlightTestDevices.ConnectOverTcp(new TelvotecLaserSerialDevice(), standIn.Port))
            {

                Assert.True(TestWait.Until(() => laser.StartupComplete), "startup not complete");
                Assert.Equal("1.2", laser.DeviceVersion);

                laser.PowerState = true;
                Assert.True(TestWait.Until(() => laser.PowerState), "power not on");
                // Power on reaches the peer as the beam level Normal, as it does in the network
                // Telvotec test.
                Assert.Equal("Normal", standIn.BeamLevel);
                laser.PowerState = false;
                Assert.True(TestWait.Until(() => !laser.PowerState), "power not off");
            }
        }
    }
}
