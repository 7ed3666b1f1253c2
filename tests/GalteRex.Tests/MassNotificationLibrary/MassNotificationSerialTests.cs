using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonLibrary.IO;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using Xunit;

namespace GalteRex.Tests.MassNotificationLibrary
{
    /// <summary>
    /// The serial mass notification devices, whose serial port mono cannot open: each gets a TCP
    /// control port to the library's network simulator on 127.0.0.1 instead, so its own protocol
    /// code runs end to end.
    /// </summary>
    public class MassNotificationSerialTests
    {
        /// <summary>
        /// Milliseconds waitFor polls before failing with "timed out".
        /// </summary>
        private const int TIMEOUT = 5000;

        /// <summary>
        /// A condition that is already true returns at once; the assertion fails only when a check
        /// comes back false after the deadline.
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

        /// <summary>
        /// The simulator is listening before it is returned, so the device can connect right away;
        /// the chosen port comes back through the out parameter.
        /// </summary>
        private static TelvotecMassNotificationSimulatorNetwork startSimulator(out int port)
        {
            port = IoDeviceLibrary.TestWait.FreePort();
            TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork();
            simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
            simulator.Connect("127.0.0.1", port);
            return simulator;
        }

        private static void connect(TelvotecMassNotificationDevice device, int port)
        {
            // The port must be set before Connect, which takes no address and uses this socket's
            // remote address and port.
            device.InterfacePort = new InterfaceSocketControl { NetworkProtocol = NetworkProtocolType.TCP, RemoteIpAddress = "127.0.0.1", RemotePort = port };
            // A command the simulator leaves unanswered (the I/O variant's I/O list) times out quickly.
            device.ResponseTimeoutTimerInterval = 300;
            // With no retries, an unanswered command gives up after a single 300 ms wait.
            device.ResponseTimeoutRetries = 0;
            device.Connect();
        }

        private static void close(TelvotecMassNotificationDevice device, TelvotecMassNotificationSimulatorNetwork simulator)
        {
            device.Close("test done");
            device.Dispose();
            simulator.Close("test done");
            simulator.Dispose();
        }

        [Fact]
        public void SerialUnitReadsStatusAndPlaysByKey()
        {
            int port;
            TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port);
            TelvotecMassNotificationSerialDevice device = new TelvotecMassNotificationSerialDevice();
            try
            {
                connect(device, port);
                // File count and free space are awaited along with startup so the asserts below
                // can read them directly.
                waitFor(() => device.StartupComplete && device.RemoteAudioFiles.Count == 1 && device.FreeSpace > 0);
                Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_FIRMWARE_VERSION, device.DeviceVersion);
                Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT, device.AmplifierCount);
                Assert.Equal("alert.wav", device.RemoteAudioFiles[0].Name);
                Assert.False(device.AudioActive);

                device.PlayRemoteAudioFileByKey("1");
                waitFor(() => device.AudioActive);
                device.Stop();
                waitFor(() => !device.AudioActive);

                device.Gain = -20;
                waitFor(() => device.Gain == -20);
            }
            finally
            {
                close(device, simulator);
            }
        }

        /// <summary>
        /// The I/O variant reads the unit's configuration and plays by key over the same port; the
        /// simulator knows no Barionet I/O commands, so the I/O startup is not waited for.
        /// </summary>
        [Fact]
        public void IoSerialUnitReadsConfigurationAndPlaysByKey()
        {
            int port;
            TelvotecMassNotificationSimulatorNetwork simulator = startSimulator(out port);
            TelvotecMassNotificationIoSerialDevice device = new TelvotecMassNotificationIoSerialDevice();
            try
            {
                connect(device, port);
                // Only the version and amplifier count are awaited, not StartupComplete, which the
                // unanswered I/O commands may hold back.
                waitFor(() => device.DeviceVersion == TelvotecMassNotificationSimulator.DEFAULT_FIRMWARE_VERSION
                    && device.AmplifierCount == TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT);

                device.PlayRemoteAudioFileByKey("1");
                waitFor(() => device.AudioActive);
                device.Stop();
                waitFor(() => !device.AudioActive);
            }
            finally
            {
                close(device, simulator);
            }
        }
    }
}
