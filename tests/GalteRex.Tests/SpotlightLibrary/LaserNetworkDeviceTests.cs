using System.Net;
using System.Net.Sockets;
using CommonLibrary.Devices;
using SpotlightLibrary.Devices;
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
        private static int freePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void PriletraLaserReadsAndSetsPowerAndModulationOnTheSimulator()
        {
            int port = freePort();
            using (PriletraSystemsSimulatorNetwork simulator = new PriletraSystemsSimulatorNetwork())
            {
                simulator.StatusTimerInterval = 0;
                simulator.Temperature = 31;
                simulator.Connect("127.0.0.1", port);
                using (PriletraSystemsNetworkDevice laser = new PriletraSystemsNetworkDevice())
                {
                    laser.StatusTimerInterval = 0;
                    laser.ResponseTimeoutTimerInterval = 500;
                    laser.RemoteIpAddress = "127.0.0.1";
                    laser.RemotePort = port;
                    laser.Connect();

                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.StartupComplete), "startup not complete");
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.Temperature == 31), "temperature not taken");
                    Assert.False(laser.PowerState);
                    Assert.False(laser.ModulationState);

                    // The simulator sends its answer before it takes the new state itself.
                    laser.PowerState = true;
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.PowerState), "power not on");
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => simulator.PowerState), "simulator power not on");

                    laser.ModulationState = true;
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.ModulationState), "modulation not on");
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => simulator.ModulationState), "simulator modulation not on");

                    laser.PowerState = false;
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => !laser.PowerState), "power not off");
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => !simulator.PowerState), "simulator power not off");
                }
            }
        }

        [Fact]
        public void TelvotecLaserStartsAndSwitchesOnAtTheLaserStandIn()
        {
            using (MaxaBeamStandIn standIn = new MaxaBeamStandIn(0, true, 1.2f))
            using (TelvotecLaserNetworkDevice laser = new TelvotecLaserNetworkDevice())
            {
                laser.StatusTimerInterval = 0;
                laser.ResponseTimeoutTimerInterval = 500;
                laser.RemoteIpAddress = "127.0.0.1";
                laser.RemotePort = standIn.Port;
                laser.Connect();

                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.StartupComplete), "startup not complete");
                Assert.Equal("1.2", laser.DeviceVersion);
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.Temperature == "25˚ C"), "temperature not taken");

                laser.PowerState = true;
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.PowerState), "power not on");
                Assert.Equal("Normal", standIn.BeamLevel);
                laser.PowerState = false;
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => !laser.PowerState), "power not off");
            }
        }

        [Fact]
        public void TelvotecLaserClosesOnASpotlight()
        {
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 3.5f))
            using (TelvotecLaserNetworkDevice laser = new TelvotecLaserNetworkDevice())
            {
                laser.StatusTimerInterval = 0;
                laser.ResponseTimeoutTimerInterval = 500;
                laser.RemoteIpAddress = "127.0.0.1";
                laser.RemotePort = spotlight.Port;
                laser.Connect();

                // "Version x" is no laser: the device closes its port instead of starting.
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => !laser.InterfacePortConnected), "port still open");
                Assert.False(laser.StartupComplete);
            }
        }
    }
}
