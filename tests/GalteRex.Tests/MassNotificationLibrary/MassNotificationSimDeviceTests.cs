/*
 * Checks that gain, mute and repeat set on the network mass-notification device reach the
 * simulator device over a loopback TCP port. The constructor connects the simulator to a freshly
 * chosen port before the device, then blocks until the device reports startup complete with the
 * simulator's default amplifier count. Each step sets a device property, polls until the device
 * reports the new value, then reads the same property on the simulator. Dispose closes and
 * disposes the device before the simulator.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonLibrary.IO;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Simulators;
using Xunit;

namespace GalteRex.Tests.MassNotificationLibrary
{
    /// <summary>
    /// The network mass notification device against the listener simulator device
    /// (TelvotecMassNotificationSimDevice) on 127.0.0.1.
    /// </summary>
    public class MassNotificationSimDeviceTests : IDisposable
    {
        /// <summary>
        /// Deadline for waitFor in milliseconds; at 20 ms a poll, 5000 allows about 250 checks.
        /// </summary>
        private const int TIMEOUT = 5000;

        private readonly TelvotecMassNotificationSimDevice simulator;
        private readonly TelvotecMassNotificationNetworkDevice device;

        public MassNotificationSimDeviceTests()
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped again so the
            // simulator can use that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            simulator = new TelvotecMassNotificationSimDevice();
            simulator.RemoteIpAddress = "127.0.0.1";
            simulator.RemotePort = port;
            simulator.NetworkProtocol = NetworkProtocolType.TCP;
            simulator.Connect();

            device = new TelvotecMassNotificationNetworkDevice();
            device.Connect("127.0.0.1", port);
            // Every test therefore starts from the device's initial, fully reported state, or the
            // constructor fails with "timed out".
            waitFor(() => device.StartupComplete && device.AmplifierCount == TelvotecMassNotificationSimDevice.DEFAULT_AMPLIFIER_COUNT);
        }

        public void Dispose()
        {
            device.Close("test done");
            device.Dispose();
            simulator.Close("test done");
            simulator.Dispose();
        }

        /// <summary>
        /// Checks the condition before sleeping, so a condition that is already true returns at
        /// once; otherwise it polls every 20 ms and fails the test once the deadline has passed.
        /// </summary>
        private static void waitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TIMEOUT);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void VolumeMuteAndRepeatReachTheSimulator()
        {
            // A fresh device starts at the simulator's minimum gain.
            Assert.Equal(TelvotecMassNotificationSimDevice.GAIN_MINIMUM, device.Gain);

            device.Gain = -40;
            // The device's own value is awaited first, so the simulator is read only after the
            // change has been seen.
            waitFor(() => device.Gain == -40);
            Assert.Equal(-40, simulator.Gain);

            device.Mute = true;
            waitFor(() => device.Mute);
            Assert.True(simulator.Mute);

            device.Repeat = true;
            waitFor(() => device.Repeat);
            Assert.True(simulator.Repeat);
        }
    }
}
