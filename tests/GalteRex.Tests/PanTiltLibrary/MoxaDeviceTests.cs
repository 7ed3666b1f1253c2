using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;
using Stubs.PanTiltLibrary;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The MOXA pan-tilt device talks over TCP on 127.0.0.1 to the pan-tilt controller stand-in.
    /// </summary>
    public class MoxaDeviceTests : IDisposable
    {
        /// <summary>
        /// Used only by the reset test, which waits 3 * 5000 = 15000 ms.
        /// </summary>
        private const int TIMEOUT = 5000;

        private readonly TelvotecPanTiltStandIn standIn;
        private readonly MoxaDevice device;

        public MoxaDeviceTests()
        {
            standIn = new TelvotecPanTiltStandIn();
            standIn.Start();

            device = new MoxaDevice();
            device.Connect("127.0.0.1", standIn.Port);
            // Startup has already read identity, limits and status, which
            // ConnectReadsIdentityLimitsAndStatus checks without waiting.
            TestWait.For(() => device.StartupComplete);
        }

        public void Dispose()
        {
            device.Close("test done");
            device.Dispose();
            standIn.Dispose();
        }

        [Fact]
        public void ConnectReadsIdentityLimitsAndStatus()
        {
            Assert.Equal("SIM00001", device.SerialNumber);
            Assert.Equal("Rev_4.2C", device.FirmwareRevision);
            Assert.Equal(PanTiltServoDriveType.Elmo, device.PanTiltServoDrive);
            // A raw speed limit of 250 stands for 60 °/s on the pan axis.
            Assert.Equal(250, device.SpeedLimits.Pan.Value);
            Assert.Equal(60.0f, device.SpeedLimits.PanSpeed.Value);
            Assert.False(device.MoveStatus);
            Assert.Equal(MoxaDevice.PanTiltErrorStatusType.None, device.ErrorStatus);
            Assert.Equal(SoftLimitType.DEFAULT_RAW_PAN_MAXIMUM, device.SoftLimits[(int)AxisDirectionType.Clockwise].AngleRaw.Value);
        }

        [Fact]
        public void MoveToCoordinatesHomeAndStow()
        {
            device.MoveToCoordinates(10.0f, -5.0f);
            // 10.0° and -5.0° become raw 1000 and -500.
            TestWait.For(() => standIn.RawPan == 1000 && standIn.RawTilt == -500);
            TestWait.For(() => !device.MoveStatus && device.OffsetCoordinates.Pan.Value == 10.0f && device.OffsetCoordinates.Tilt.Value == -5.0f);

            device.SetHomeCoordinates(2.0f, 3.0f);
            device.MoveToHome();
            TestWait.For(() => standIn.RawPan == 200 && standIn.RawTilt == 300);
            Assert.Equal(new[] { 200, 300 }, standIn.GetSetpoint(31));

            device.MoveToStow();
            // Stow is pan 0 and tilt -90°.
            TestWait.For(() => standIn.RawPan == 0 && standIn.RawTilt == -9000);
        }

        [Fact]
        public void JogMovesUntilImmediateStop()
        {
            device.SetJogPercent(50.0f, 0.0f);
            TestWait.For(() => standIn.JogPan == 63 && standIn.RawPan > 100);
            TestWait.For(() => device.MoveStatus);

            device.ImmediateStop();
            TestWait.For(() => standIn.ImmediateStops == 1 && !standIn.Moving);
            // Reading the position again 100 ms later shows the head has really stopped.
            int stoppedAt = standIn.RawPan;
            Thread.Sleep(100);
            Assert.Equal(stoppedAt, standIn.RawPan);
            TestWait.For(() => !device.MoveStatus);
        }

        [Fact]
        public void SpeedAccelerationDecelerationLimitsAndOffsets()
        {
            device.SetSpeedLimits(30.0f, 15.0f);
            // Scaled against 250 raw for 60 °/s: 30 °/s gives 125, and 15 °/s gives 62.5, which
            // lands as 62.
            TestWait.For(() => standIn.SpeedLimitPan == 125 && standIn.SpeedLimitTilt == 62);
            TestWait.For(() => device.SpeedLimits.PanSpeed.Value == 30.0f);

            device.SetAccelerationLimitPercentages(50, 100);
            // 100 % maps to raw 250, so 50 % gives 125; for deceleration, 20 % and 40 % give 50
            // and 100.
            TestWait.For(() => standIn.AccelerationLimitPan == 125 && standIn.AccelerationLimitTilt == 250);
            device.SetDecelerationLimitPercentages(20, 40);
            TestWait.For(() => standIn.DecelerationLimitPan == 50 && standIn.DecelerationLimitTilt == 100);

            device.OffsetUserCoordinatesOriginByAngles(1.5f, -2.0f);
            TestWait.For(() => standIn.OffsetPan == 150 && standIn.OffsetTilt == -200);
            TestWait.For(() => device.OffsetAngle.Pan.Value == 1.5f && device.OffsetAngle.Tilt.Value == -2.0f);
            device.ClearOffsetCenter();
            TestWait.For(() => standIn.OffsetPan == 0 && device.OffsetAngle.Pan.Value == 0.0f);
        }

        [Fact]
        public void SetOffsetAngleSetsTheOffsetRatherThanAddingToIt()
        {
            device.SetOffsetAngle(1.5f, -2.0f);
            TestWait.For(() => device.OffsetAngle.Pan.Value == 1.5f && device.OffsetAngle.Tilt.Value == -2.0f);

            device.SetOffsetAngle(2.5f, -1.0f);
            // The result is 250 and not 400 (1.5 + 2.5 = 4.0°), so the second call replaces the
            // first offset.
            TestWait.For(() => standIn.OffsetPan == 250 && standIn.OffsetTilt == -100);
            TestWait.For(() => device.OffsetAngle.Pan.Value == 2.5f && device.OffsetAngle.Tilt.Value == -1.0f);
        }

        [Fact]
        public void FractionalSoftLimitBoundsTheRawPosition()
        {
            device.SetSoftLimit(AxisDirectionType.Clockwise, 12.5f);
            // 12.5° becomes raw 1250, which must then appear as the raw pan maximum.
            TestWait.For(() => device.SoftLimits[(int)AxisDirectionType.Clockwise].AngleRaw.Value == 1250);
            device.MoveToCoordinates(5.0f, 0.0f);
            TestWait.For(() => device.OffsetCoordinates.Pan.Value == 5.0f);
            Assert.Equal(1250, device.OffsetCoordinatesRaw.Pan.Maximum);
        }

        [Fact]
        public void EqualMachineStatusesShareOneSetEntry()
        {
            MachineStatusType reported = new MachineStatusType(standIn.MachineStatus);
            TestWait.For(() => reported.Equals(device.MachineStatus));
            HashSet<MachineStatusType> statuses = new HashSet<MachineStatusType> { device.MachineStatus };
            Assert.Contains(reported, statuses);
        }

        [Fact]
        public void FailedConfigFileDeleteKeepsItsFailure()
        {
            // Nothing listens on this port, so the telnet session of the delete fails.
            device.TelnetPort = TestWait.FreePort();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The private background handler is invoked directly and synchronously, with the
            // device as sender, and its result field is then read by name.
            typeof(MoxaDevice).GetMethod("backgroundWorkerFileDelete_DoWork", flags).Invoke(device, new object[] { device, new DoWorkEventArgs(null) });
            Assert.Equal("Telnet_failure", typeof(MoxaDevice).GetField("firmwareUpdateResult", flags).GetValue(device).ToString());
        }

        [Fact]
        public void DriveCurrentIsPolledWhileMonitored()
        {
            standIn.PanDriveCurrent = 1.25;
            standIn.TiltDriveCurrent = 0.5;
            device.MonitorPanDriveCurrent = true;
            device.MonitorTiltDriveCurrent = true;
            device.MoveToCoordinates(20.0f, 0.0f);
            TestWait.For(() => device.PanDriveCurrent == 1.25 && device.TiltDriveCurrent == 0.5);
        }

        [Fact]
        public void ResetIsSentAndStatusPollingGoesOn()
        {
            device.Reset();
            TestWait.For(() => standIn.Resets == 1);
            // Counted after the reset, so a larger count later shows that polling carried on.
            int polls = standIn.ReceivedCommands.Count;
            device.MoveToCoordinates(-3.0f, 1.0f);
            // The device holds its commands for the 5 s the head takes to reset.
            TestWait.For(() => standIn.RawPan == -300 && standIn.RawTilt == 100, 3 * TIMEOUT);
            TestWait.For(() => device.OffsetCoordinates.Pan.Value == -3.0f);
            Assert.True(standIn.ReceivedCommands.Count > polls);
        }
    }
}
