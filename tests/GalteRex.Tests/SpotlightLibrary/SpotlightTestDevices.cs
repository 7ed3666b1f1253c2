using CommonLibrary.Devices;
using GalteRex.Tests.IoDeviceLibrary;
using SpotlightLibrary.Devices;
using SpotlightLibrary.Simulators;

namespace GalteRex.Tests.SpotlightLibrary
{
    /// <summary>
    /// The spotlight and laser devices as the tests run them: no status polling, half a second for
    /// a reply, connected over TCP to 127.0.0.1; and the Priletra-Systems simulator they talk to.
    /// </summary>
    internal static class SpotlightTestDevices
    {
        /// <summary>Connects a network spotlight to 127.0.0.1:port.</summary>
        public static T Connect<T>(T device, int port) where T : ControlInterfaceDevice, INetworkDevice
        {
            device.StatusTimerInterval = 0;
            device.ResponseTimeoutTimerInterval = 500;
            device.RemoteIpAddress = "127.0.0.1";
            device.RemotePort = port;
            device.Connect();
            return device;
        }

        /// <summary>Connects a network laser to 127.0.0.1:port.</summary>
        public static T ConnectLaser<T>(T laser, int port) where T : ControlInterfaceDevice, ILaserNetworkDevice
        {
            laser.StatusTimerInterval = 0;
            laser.ResponseTimeoutTimerInterval = 500;
            laser.RemoteIpAddress = "127.0.0.1";
            laser.RemotePort = port;
            laser.Connect();
            return laser;
        }

        /// <summary>
        /// Connects a serial device whose serial port (which mono cannot open) is swapped for a TCP
        /// control port to 127.0.0.1:port, so that its own serial protocol code runs over it.
        /// </summary>
        public static T ConnectOverTcp<T>(T device, int port) where T : ControlInterfaceDevice
        {
            device.StatusTimerInterval = 0;
            device.ResponseTimeoutTimerInterval = 500;
            device.InterfacePort = TestWait.TcpPortTo(port);
            device.Connect();
            return device;
        }

        /// <summary>The library's Priletra-Systems simulator listening on 127.0.0.1:port, at 31 degrees.</summary>
        public static PriletraSystemsSimulatorNetwork PriletraSimulator(int port)
        {
            PriletraSystemsSimulatorNetwork simulator = new PriletraSystemsSimulatorNetwork();
            simulator.StatusTimerInterval = 0;
            simulator.Temperature = 31;
            simulator.Connect("127.0.0.1", port);
            return simulator;
        }
    }
}
