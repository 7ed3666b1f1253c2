using System.Text;
using GalteRex.Tests.IoDeviceLibrary;
using SpotlightLibrary.Devices;
using SpotlightLibrary.Protocol.PriletraSystems;
using SpotlightLibrary.Simulators;
using Stubs.SpotlightLibrary;
using Xunit;

namespace GalteRex.Tests.SpotlightLibrary
{
    /// <summary>
    /// The lasers over TCP on 127.0.0.1: the Priletra-Systems laser talking to the library's own
    /// simulator, and the TELVOTEC laser talking to the MaxaBeam stand-in in laser mode.
    /// </summary>
    public class LaserNetworkDeviceTests
    {
        /// <summary>
        /// Powers on, turns modulation on, then powers off again, so each setter is seen both in
        /// the device's own state and in the simulator's.
        /// </summary>
        [Fact]
        public void PriletraLaserReadsAndSetsPowerAndModulationOnTheSimulator()
        {
            // The free port is taken before the simulator opens it, so the simulator is already
            // listening on that number when the device connects to it.
            int port = TestWait.FreePort();
            using (PriletraSystemsSimulatorNetwork simulator = SpotlightTestDevices.PriletraSimulator(port))
            {
                using (PriletraSystemsNetworkDevice laser = SpotlightTestDevices.ConnectLaser(new PriletraSystemsNetworkDevice(), port))
                {

                    Assert.True(TestWait.Until(() => laser.StartupComplete), "startup not complete");
                    // Temperature is polled on its own rather than read right after startup; 31 is
                    // the value this simulator reports.
                    Assert.True(TestWait.Until(() => laser.Temperature == 31), "temperature not taken");
                    Assert.False(laser.PowerState);
                    Assert.False(laser.ModulationState);

                    // The simulator sends its answer before it takes the new state itself.
                    laser.PowerState = true;
                    Assert.True(TestWait.Until(() => laser.PowerState), "power not on");
                    // The simulator's state is polled rather than asserted at once, because the
                    // device can show the new state first.
                    Assert.True(TestWait.Until(() => simulator.PowerState), "simulator power not on");

                    laser.ModulationState = true;
                    Assert.True(TestWait.Until(() => laser.ModulationState), "modulation not on");
                    Assert.True(TestWait.Until(() => simulator.ModulationState), "simulator modulation not on");

                    laser.PowerState = false;
                    Assert.True(TestWait.Until(() => !laser.PowerState), "power not off");
                    Assert.True(TestWait.Until(() => !simulator.PowerState), "simulator power not off");
                }
            }
        }

        [Fact]
        public void TelvotecLaserStartsAndSwitchesOnAtTheLaserStandIn()
        {
            // Passing true makes MaxaBeamStandIn answer as a laser (the spotlight test below
            // passes false), and 1.2 comes back as DeviceVersion "1.2".
            using (MaxaBeamStandIn standIn = new MaxaBeamStandIn(0, true, 1.2f))
            using (TelvotecLaserNetworkDevice laser = SpotlightTestDevices.ConnectLaser(new TelvotecLaserNetworkDevice(), standIn.Port))
            {

                Assert.True(TestWait.Until(() => laser.StartupComplete), "startup not complete");
                Assert.Equal("1.2", laser.DeviceVersion);
                Assert.True(TestWait.Until(() => laser.Temperature == "25˚ C"), "temperature not taken");

                laser.PowerState = true;
                Assert.True(TestWait.Until(() => laser.PowerState), "power not on");
                // At MaxaBeamStandIn, switching the laser's power on shows up as the beam level
                // Normal.
                Assert.Equal("Normal", standIn.BeamLevel);
                laser.PowerState = false;
                Assert.True(TestWait.Until(() => !laser.PowerState), "power not off");
            }
        }

        [Fact]
        public void TelvotecLaserClosesOnASpotlight()
        {
            // Passing false makes MaxaBeamStandIn answer as a spotlight, with version 3.5.
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 3.5f))
            using (TelvotecLaserNetworkDevice laser = SpotlightTestDevices.ConnectLaser(new TelvotecLaserNetworkDevice(), spotlight.Port))
            {

                // "Version x" is no laser: the device closes its port instead of starting.
                Assert.True(TestWait.Until(() => !laser.InterfacePortConnected), "port still open");
                // Once the port has closed, startup must still be incomplete.
                Assert.False(laser.StartupComplete);
            }
        }

        [Fact]
        public void PriletraLaserTakesTheInvalidCommandReplyAsAnAnswer()
        {
            TemperatureCommand command = new TemperatureCommand();
            // The 15 characters of "Invalid command" plus the carriage return give 16 bytes, all
            // passed from offset 0.
            byte[] reply = Encoding.ASCII.GetBytes("Invalid command\r");

            // The reply is handed straight to the command's own response parsing, with no
            // connection involved.
            command.CreateResponse(reply, 0, reply.Length);

            // The reply answers the command, flagged as invalid, instead of leaving it waiting.
            Assert.False(command.WaitingForResponse);
            Assert.True(((PriletraSystemsResponse)command.Response).CommandWasInvalid);
        }
    }
}
