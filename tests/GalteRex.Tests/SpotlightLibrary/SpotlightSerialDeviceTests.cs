using System.Net;
using System.Net.Sockets;
using CommonLibrary.IO;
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
        private static InterfaceSocketControl socketPort(int port)
        {
            return new InterfaceSocketControl { NetworkProtocol = NetworkProtocolType.TCP, RemoteIpAddress = "127.0.0.1", RemotePort = port };
        }

        [Fact]
        public void MaxaBeamSerialDeviceStartsAndSwitchesPowerAndBeam()
        {
            using (MaxaBeamStandIn spotlight = new MaxaBeamStandIn(0, false, 3.5f))
            using (MaxaBeamSerialDevice device = new MaxaBeamSerialDevice())
            {
                device.StatusTimerInterval = 0;
                device.ResponseTimeoutTimerInterval = 500;
                device.InterfacePort = socketPort(spotlight.Port);
                device.Connect();

                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => device.StartupComplete), "startup not complete");
                Assert.Equal("3.5", device.DeviceVersion);

                device.PowerState = true;
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => device.PowerState), "power not on");
                device.BeamLevel = BeamLevelType.High;
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => device.BeamLevel == BeamLevelType.High), "beam level not taken");
                Assert.Equal("High", spotlight.BeamLevel);
                device.PowerState = false;
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => !device.PowerState), "power not off");
                Assert.Equal("Off", spotlight.BeamLevel);
            }
        }

        [Fact]
        public void PriletraSerialDeviceSetsPowerOnTheSimulator()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (PriletraSystemsSimulatorNetwork simulator = new PriletraSystemsSimulatorNetwork())
            {
                simulator.StatusTimerInterval = 0;
                simulator.Temperature = 31;
                simulator.Connect("127.0.0.1", port);
                using (PriletraSystemsSerialDevice laser = new PriletraSystemsSerialDevice())
                {
                    laser.StatusTimerInterval = 0;
                    laser.ResponseTimeoutTimerInterval = 500;
                    laser.InterfacePort = socketPort(port);
                    laser.Connect();

                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.StartupComplete), "startup not complete");
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.Temperature == 31), "temperature not taken");

                    laser.PowerState = true;
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.PowerState), "power not on");
                    Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => simulator.PowerState), "simulator power not on");
                }
            }
        }

        [Fact]
        public void TelvotecLaserSerialDeviceStartsAndSwitchesOnAtTheLaserStandIn()
        {
            using (MaxaBeamStandIn standIn = new MaxaBeamStandIn(0, true, 1.2f))
            using (TelvotecLaserSerialDevice laser = new TelvotecLaserSerialDevice())
            {
                laser.StatusTimerInterval = 0;
                laser.ResponseTimeoutTimerInterval = 500;
                laser.InterfacePort = socketPort(standIn.Port);
                laser.Connect();

                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.StartupComplete), "startup not complete");
                Assert.Equal("1.2", laser.DeviceVersion);

                laser.PowerState = true;
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => laser.PowerState), "power not on");
                Assert.Equal("Normal", standIn.BeamLevel);
                laser.PowerState = false;
                Assert.True(MaxaBeamNetworkDeviceTests.WaitUntil(() => !laser.PowerState), "power not off");
            }
        }
    }
}
