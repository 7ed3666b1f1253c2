using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses;
using MassNotificationLibrary.Simulators;
using ObneVex.Devices;
using ObneVex.Protocol.Teensy.BaseClasses;
using PanTiltLibrary.Protocol.Telvotec;
using Stubs.ObneVex;
using Stubs.PanTiltLibrary;
using Xunit;

namespace GalteRex.Tests.ObneVexNxt
{
    /// <summary>
    /// One NXT stand-in (with the pan-tilt stand-in behind it) and one NXT device joined to it over
    /// TCP on 127.0.0.1, shared by the tests: the connect waits out the unit's silence to the
    /// digital I/O list query (a Barix text command the stand-in does not answer).
    /// </summary>
    public class NxtDeviceFixture : IDisposable
    {
        public readonly TelvotecPanTiltStandIn PanTilt;
        public readonly NxtStandIn Unit;
        public readonly NxtDevice Device;

        public NxtDeviceFixture()
        {
            PanTilt = new TelvotecPanTiltStandIn();
            PanTilt.Start();

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Unit = new NxtStandIn();
            Unit.PanTiltPort = PanTilt.Port;
            // Amplifier 1 starts in low power, so AmplifiersReportInTheApbForm can check an
            // amplifier that is not on.
            Unit.Amplifiers[1].Status = OperationalStatusType.LOWPOWER;
            Unit.Connect("127.0.0.1", port);

            Device = new NxtDevice();
            Device.Connect("127.0.0.1", port);
        }

        public void Dispose()
        {
            Device.Close("test done");
            Device.Dispose();
            Unit.Close("test done");
            Unit.Dispose();
            PanTilt.Dispose();
        }
    }

    /// <summary>
    /// The NXT device talks over TCP on 127.0.0.1 to the NXT stand-in: mass notification commands,
    /// pan-tilt commands encapsulated in them (relayed to the pan-tilt stand-in) and the board status.
    /// </summary>
    public class NxtDeviceTests : IClassFixture<NxtDeviceFixture>
    {
        private const int TIMEOUT = 10000;

        private readonly TelvotecPanTiltStandIn panTilt;
        private readonly NxtStandIn unit;
        private readonly NxtDevice device;

        public NxtDeviceTests(NxtDeviceFixture fixture)
        {
            panTilt = fixture.PanTilt;
            unit = fixture.Unit;
            device = fixture.Device;
            // Every test waits here. Because the fixture is shared, this returns at once after the
            // first test has waited out the startup.
            waitFor(() => device.StartupComplete && device.SerialNumber == "SIM00001");
        }

        /// <summary>
        /// Checks the condition every 20 ms and fails once TIMEOUT (10 s) has passed. The condition
        /// is checked before the deadline, so a condition already true never fails.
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
        public void ConnectReadsConfigurationAndPanTiltIdentity()
        {
            Assert.Equal(NxtStandIn.FIRMWARE_VERSION, device.DeviceVersion);
            Assert.Equal("Rev_4.2C", device.FirmwareRevision);
            waitFor(() => device.MachineName.StartsWith("STANDIN") && device.SpeedLimits.Pan.Value == 250);
            Assert.Equal(NxtDevice.DEFAULT_DEVICE_DESCRIPTION, device.DeviceDescription);
        }

        [Fact]
        public void StatusQueryReadsTheBoardDetails()
        {
            waitFor(() => device.IsMpbConnected());
            Assert.True(device.IsMpbOnline());
            Assert.True(device.IsPmbOnline());
            Assert.True(device.IsApbOnline(1));
            Assert.Equal(5, device.Apb1Details.SerialPort);

            // A board that drops to low power is connected but no longer online.
            unit.Apb2Details = new ApbBoardDetailsType(OperationalStatusType.LOWPOWER, 2, 0, 0, 1,
                ConnectionStateType.Connected, 6, 11.0, false);
            device.QueryStatus();
            waitFor(() => device.Apb2Details.Status == OperationalStatusType.LOWPOWER);
            Assert.True(device.IsApbConnected(2));
            Assert.False(device.IsApbOnline(2));
            Assert.True(device.IsApbOnline(1));
            // Only boards 1 and 2 exist, so board 3 is out of range.
            Assert.Throws<IndexOutOfRangeException>(() => device.IsApbOnline(3));
        }

        [Fact]
        public void BoardStatusComesBackFromItsHashtable()
        {
            ApbBoardDetailsType details = new ApbBoardDetailsType(OperationalStatusType.LOWPOWER, 2, 0, 0, 1,
                ConnectionStateType.Connected, 6, 11.0, false);
            System.Collections.Hashtable written = details.ToHashtable();
            ApbBoardDetailsType copy = new ApbBoardDetailsType();
            // Only the Status entry is passed in, showing that FromHashtable reads that entry on
            // its own.
            copy.FromHashtable(new System.Collections.Hashtable { { "Status", written["Status"] } });
            Assert.Equal(OperationalStatusType.LOWPOWER, copy.Status);
        }

        [Fact]
        public void AmplifiersReportInTheApbForm()
        {
            waitFor(() => device.AmplifierDetailsList.Count == TelvotecMassNotificationSimulator.DEFAULT_AMPLIFIER_COUNT
                && device.AmplifierDetailsList[1].Status == OperationalStatusType.LOWPOWER);
            Assert.IsType<ApbDetailsType>(device.AmplifierDetailsList[0]);
            Assert.True(device.IsAmplifierOn(0));
            Assert.False(device.IsAmplifierOn(1));
        }

        [Fact]
        public void SetOffsetAngleSetsTheOffsetRatherThanAddingToIt()
        {
            device.SetOffsetAngle(1.5f, -2.0f);
            waitFor(() => device.OffsetAngle.Pan.Value == 1.5f && device.OffsetAngle.Tilt.Value == -2.0f);
            device.SetOffsetAngle(2.5f, -1.0f);
            waitFor(() => panTilt.OffsetPan == 250 && panTilt.OffsetTilt == -100 && device.OffsetAngle.Pan.Value == 2.5f);
            // Setting the offset back to zero leaves the shared device with no offset for later
            // tests.
            device.SetOffsetAngle(0.0f, 0.0f);
            waitFor(() => panTilt.OffsetPan == 0 && panTilt.OffsetTilt == 0 && device.OffsetAngle.Pan.Value == 0.0f);
        }

        [Fact]
        public void PanTiltMovesThroughEncapsulatedCommands()
        {
            // The soft limit is read for every axis value; the replies fill SoftLimits
            // asynchronously.
            foreach (AxisDirectionType axis in Enum.GetValues(typeof(AxisDirectionType)))
            {
                device.ReadSoftLimit(axis);
            }
            waitFor(() => device.SoftLimits[(int)AxisDirectionType.Clockwise].AngleFloat > 10.0f
                && device.SoftLimits[(int)AxisDirectionType.Down].AngleFloat < -5.0f);

            device.MoveToCoordinates(10.0f, -5.0f);
            // On the same hundredths scale, 10.0 becomes raw 1000 and -5.0 becomes -500.
            waitFor(() => panTilt.RawPan == 1000 && panTilt.RawTilt == -500);
            waitFor(() =>
            {
                // Each poll asks for the position again. The 50 ms pause gives the reply time to
                // arrive before MoveStatus (false once the move ends) and the coordinates are
                // checked.
                device.GetPositionAndMoveStatus();
                Thread.Sleep(50);
                return !device.MoveStatus && device.OffsetCoordinates.Pan.Value == 10.0f && device.OffsetCoordinates.Tilt.Value == -5.0f;
            });
        }
    }
}
