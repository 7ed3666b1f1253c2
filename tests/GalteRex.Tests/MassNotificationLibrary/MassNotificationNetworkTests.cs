/*
 * Tests the network device end to end against the library's network simulator over loopback TCP.
 * Before each test, the constructor starts a simulator holding one audio file (key "1", alert.wav)
 * on a free port and connects a device to it. It blocks until startup completes, the file list
 * holds that file and free space is positive. Commands are sent through the device's methods and
 * properties, and replies update its state later, so the tests poll with waitFor instead of
 * asserting at once. Dispose closes and disposes the device before the simulator. A nested
 * simulator subclass stands in for an older I/O unit in the last test.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using MassNotificationLibrary.Devices;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using MassNotificationLibrary.Simulators;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using Xunit;

namespace GalteRex.Tests.MassNotificationLibrary
{
    /// <summary>
    /// The network mass notification device talks over TCP on 127.0.0.1 to the library's network
    /// simulator, as the program joins a unit to its simulator.
    /// </summary>
    public class MassNotificationNetworkTests : IDisposable
    {
        /// <summary>
        /// Milliseconds that waitFor keeps polling before it fails with "timed out".
        /// </summary>
        private const int TIMEOUT = 5000;

        private readonly TelvotecMassNotificationSimulatorNetwork simulator;
        private readonly TelvotecMassNotificationNetworkDevice device;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own simulator, port
        /// and device, and Dispose tears them down afterwards.
        /// </summary>
        public MassNotificationNetworkTests()
        {
            int port = IoDeviceLibrary.TestWait.FreePort();
            simulator = new TelvotecMassNotificationSimulatorNetwork();
            simulator.AddAudioFile(new AudioFileInfoType("1", "alert.wav", "Alert"));
            simulator.Connect("127.0.0.1", port);

            device = new TelvotecMassNotificationNetworkDevice();
            device.Connect("127.0.0.1", port);
            // Waiting for the file count and free space as well as StartupComplete lets the tests
            // read RemoteAudioFiles[0] and FreeSpace directly without waiting again.
            waitFor(() => device.StartupComplete && device.RemoteAudioFiles.Count == 1 && device.FreeSpace > 0);
        }

        public void Dispose()
        {
            device.Close("test done");
            device.Dispose();
            simulator.Close("test done");
            simulator.Dispose();
        }

        /// <summary>
        /// The condition is checked before the deadline, so a condition that is already true
        /// returns without sleeping. The assertion fails only when a check comes back false after
        /// the deadline has passed.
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
        public void ConnectReadsConfigurationStatusAndFiles()
        {
            Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_FIRMWARE_VERSION, device.DeviceVersion);
            Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT, device.AmplifierCount);
            Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_DRIVER_COUNT, device.DriverCount);
            Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_FREE_SPACE, device.FreeSpace);
            Assert.Equal("alert.wav", device.RemoteAudioFiles[0].Name);
            Assert.False(device.AudioActive);
            Assert.Equal(0u, (uint)device.DriversFaulted);
            // The amplifier details list fills after startup, so its count is waited for instead
            // of asserted directly.
            waitFor(() => device.AmplifierDetailsList.Count == TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT);
        }

        /// <summary>
        /// The unit's amplifier and driver faults read alike everywhere: the parsed status details
        /// (which the detailed status and the self test read), AmpsFaulted, DriversFaulted and
        /// IsAmplifierOn; the unit sends its masks as working masks.
        /// </summary>
        [Fact]
        public void AmplifierAndDriverFaultsReadAlikeEverywhere()
        {
            // The simulator's unit is healthy.
            Assert.Equal(0, (ushort)device.StatusDetails.AmplifierStatus);
            Assert.Equal(0u, (uint)device.StatusDetails.DriverStatus);
            Assert.Equal(0, (ushort)device.AmpsFaulted);
            Assert.Equal(0u, (uint)device.DriversFaulted);
            Assert.True(device.IsAmplifierOn(0) && device.IsAmplifierOn(1));

            // Amplifier 2 and driver 3 stop working.
            simulator.StatusDetails = new StatusDetailsType(DataAcquisitionModuleStatusType.Active, (DioAlertsValueType)0, 20, 100,
                TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT, new BitMask16(0xFFFD),
                TelvotecMassNotificationSimulator.DEFAULT_DRIVER_COUNT, 0xFFFFFFFBu, 0.0, 0.0);
            // The simulator's masks use 0 bits for failed parts: 0xFFFD lacks bit 1 (amplifier 2)
            // and 0xFFFFFFFB lacks bit 2 (driver 3). After this query the device should therefore
            // report faults as set bits, 2 and 4.
            device.QueryStatusDetails();
            // The wait ends on the first nonzero amplifier status, which shows that the new
            // details reply has been parsed.
            waitFor(() => (ushort)device.StatusDetails.AmplifierStatus != 0);
            Assert.Equal(2, (ushort)device.StatusDetails.AmplifierStatus);
            Assert.Equal(4u, (uint)device.StatusDetails.DriverStatus);
            Assert.Equal(2, (ushort)device.AmpsFaulted);
            Assert.Equal(4u, (uint)device.DriversFaulted);
            // IsAmplifierOn takes a zero-based index, so index 1 is the faulted amplifier 2.
            Assert.True(device.IsAmplifierOn(0));
            Assert.False(device.IsAmplifierOn(1));
        }

        [Fact]
        public void PlayStopToneVolumeAndMute()
        {
            // The upper-case name is expected to match the stored "alert.wav", so the name lookup
            // must not depend on case.
            device.PlayRemoteFile("ALERT.WAV");
            // Both flags have to turn true before Stop, otherwise the stop check below could pass
            // before playback had even started.
            waitFor(() => device.AudioActive && device.RemotePlaybackActive);
            device.Stop();
            waitFor(() => !device.AudioActive);

            device.PlayRemoteAudioFileByKey("1");
            waitFor(() => device.AudioActive);
            device.Stop();
            waitFor(() => !device.AudioActive);

            device.PlayTone(1000);
            waitFor(() => device.AudioActive);
            device.Stop();
            waitFor(() => !device.AudioActive);

            // Each setter's effect is polled through its getter, because the value is only
            // confirmed once the unit has handled the command.
            device.Gain = -20;
            waitFor(() => device.Gain == -20);
            device.Mute = true;
            waitFor(() => device.Mute);
            device.Repeat = true;
            waitFor(() => device.Repeat);
        }

        [Fact]
        public void RefusedCommandsLeaveTheStateAlone()
        {
            // Holds the error text of each refusal. Adds are locked because the handler runs as
            // messages arrive, while the waits below read only Count.
            List<string> refusals = new List<string>();
            device.MessageReceived += (sender, e) =>
            {
                // The startup's network configuration query, which the simulator refuses, may be
                // answered after this; only the refusals of the commands sent here count.
                MassNotificationResponse response = e.Message as MassNotificationResponse;
                // Only NAK replies count, and the network configuration refusal is left out by its
                // command code.
                if (response != null && response.IsNak && response.CommandCode != MassNotificationCommandConstants.COMMAND_GET_NETWORK_CONFIGURATION)
                {
                    lock (refusals) refusals.Add(response.ErrorCode);
                }
            };

            // The unit refuses a file it does not store; the device keeps its status.
            device.PlayRemoteAudioFileByName("missing.wav");
            // The first refusal must be for the missing file, so index 0 is checked right after
            // the count reaches 1.
            waitFor(() => refusals.Count == 1);
            Assert.Contains("The file referenced is invalid", refusals[0]);
            Assert.False(device.AudioActive);

            // A name the device does not know is refused before anything is sent.
            Assert.Throws<System.IO.FileNotFoundException>(() => device.PlayRemoteFile("missing.wav"));

            // A tone while a file plays is refused (audio busy): the file keeps playing.
            device.PlayRemoteAudioFileByName("alert.wav");
            waitFor(() => device.AudioActive);
            // The tone is sent while alert.wav plays; the expected second refusal shows that the
            // unit rejects it.
            device.PlayTone(500);
            waitFor(() => refusals.Count == 2);
            Assert.Contains("An audio file playback is currently active", refusals[1]);
            Assert.True(device.AudioActive);
            // Stopping leaves the simulator idle for Dispose.
            device.Stop();
            waitFor(() => !device.AudioActive);
        }

        [Fact]
        public void DetailedStatusOfCpuAndNetwork()
        {
            device.QueryCpuDetailedStatus();
            // A CPU count of 1 marks the arrival of the CPU status reply; the asserts below then
            // compare it with the simulator's defaults.
            waitFor(() => device.CpuDetailedStatus.CpuCount == 1);
            Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_CPU_PACKAGE_POWER, device.CpuDetailedStatus.CpuPackagePower);
            Assert.Equal(TelvotecMassNotificationSimulator.DEFAULT_CPU_CLOCK_FREQUENCY, device.CpuDetailedStatus.ClockFrequencies[0]);

            device.QueryNetworkGlobalStatistics();
            waitFor(() => device.NetworkGlobalStatistics != null);
            // A non-negative count only shows that the statistics were parsed, not any particular
            // traffic.
            Assert.True(device.NetworkGlobalStatistics.ReceivedPackets >= 0);

            device.QueryNetworkInterfaceStatistics(0);
            // Querying interface 0 should leave exactly one entry, and that entry must not be
            // null.
            waitFor(() => device.NetworkInterfaceStatistics.Count == 1 && device.NetworkInterfaceStatistics[0] != null);
        }

        [Fact]
        public void PowerAndFileInfo()
        {
            // QueryStatus follows each power change so that AmplifiersOn is read from a new status
            // reply.
            device.SetDevicePower(BitFlag16.Bit1 | BitFlag16.Bit2);
            device.QueryStatus();
            waitFor(() => device.Status.StatusFlags.AmplifiersOn);
            device.SetDevicePower(BitFlag16.None);
            device.QueryStatus();
            waitFor(() => !device.Status.StatusFlags.AmplifiersOn);

            // A file added after startup reaches the device only through QueryFileInfo with its
            // key. It lands at index 1, behind alert.wav.
            simulator.AddAudioFile(new AudioFileInfoType("2", "evacuate.wav", "Evacuate"));
            device.QueryFileInfo("2");
            waitFor(() => device.RemoteAudioFiles.Count == 2);
            Assert.Equal("evacuate.wav", device.RemoteAudioFiles[1].Name);
            Assert.Equal("Evacuate", device.RemoteAudioFiles[1].Description);
        }

        [Fact]
        public void GainIsKeptWithinItsLimits()
        {
            // Both values lie outside the gain limits, and the device should settle on
            // GAIN_MAXIMUM and GAIN_MINIMUM. At the minimum, VolumePercentage reads 0.0.
            device.Gain = 10;
            waitFor(() => device.Gain == TelvotecMassNotificationDevice.GAIN_MAXIMUM);
            device.Gain = -200;
            waitFor(() => device.Gain == TelvotecMassNotificationDevice.GAIN_MINIMUM);
            Assert.Equal(0.0, device.VolumePercentage);
        }

        /// <summary>
        /// A unit with older firmware (before 1.5.32) whose I/O module answers the port list with
        /// analog outputs only; its port values are read one by one.
        /// </summary>
        private sealed class AnalogOutputUnit : TelvotecMassNotificationSimulator
        {
            /// <summary>
            /// Configuration is read, its firmware version changed, and then assigned back, so the
            /// unit reports 1.5.1.0.
            /// </summary>
            public AnalogOutputUnit()
            {
                ConfigurationType configuration = Configuration;
                configuration.FwVersion = "1.5.1.0";
                Configuration = configuration;
            }

            public void Connect(string ipAddress, int port)
            {
                ((IInterfaceSocketListener)InterfacePort).Connect(ipAddress, port);
            }

            protected override void InitializeProperties()
            {
                base.InitializeProperties();
                InterfacePort = new InterfaceSocketListener();
                ((IInterfaceSocketListener)InterfacePort).NetworkProtocol = NetworkProtocolType.TCP;
                ((IInterfaceSocketListener)InterfacePort).Loopback = true;
            }

            /// <summary>
            /// Letters also count as a message start, so plain-text commands such as "iolist" reach
            /// ProcessReceivedData alongside binary frames.
            /// </summary>
            public override bool IsStartOfMessage(byte data)
            {
                return base.IsStartOfMessage(data) || char.IsLetter((char)data);
            }

            /// <summary>
            /// Binary frames go to the base simulator. Text starting with "iolist" gets an I/O list
            /// reply, and any other text is dropped without a reply.
            /// </summary>
            protected override int ProcessReceivedData(byte[] dataBuffer, int startIndex, int stopIndex)
            {
                if (base.IsStartOfMessage(dataBuffer[startIndex]))
                {
                    return base.ProcessReceivedData(dataBuffer, startIndex, stopIndex);
                }
                // The whole span from startIndex to stopIndex is decoded as ASCII and matched only
                // at its start.
                if (System.Text.Encoding.ASCII.GetString(dataBuffer, startIndex, stopIndex - startIndex).StartsWith("iolist"))
                {
                    // The third argument, 2, is the value the test waits for as AnalogOutputCount.
                    ListenerPort.AddMessageToTransmitQueue(new global::IoDeviceLibrary.Protocol.Barix.Responses.Iolist(0, 0, 2, 0, 0, 0, 0));
                }
                // Reports the whole span as consumed, so the same bytes are not processed again.
                return stopIndex - startIndex;
            }
        }

        [Fact]
        public void OlderIoUnitWithOnlyAnalogOutputsCompletesStartup()
        {
            int port = IoDeviceLibrary.TestWait.FreePort();
            using (AnalogOutputUnit unit = new AnalogOutputUnit())
            using (TelvotecMassNotificationIoNetworkDevice ioDevice = new TelvotecMassNotificationIoNetworkDevice())
            {
                unit.Connect("127.0.0.1", port);
                ioDevice.Connect("127.0.0.1", port);
                // The analog output count is awaited before StartupComplete; the test passes only
                // if the port list read via the older firmware path still ends in a completed
                // startup.
                waitFor(() => ioDevice.AnalogOutputCount == 2);
                waitFor(() => ioDevice.StartupComplete);
                ioDevice.Close("test done");
                unit.Close("test done");
            }
        }
    }
}
