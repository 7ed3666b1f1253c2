using System;
using System.IO;
using System.Linq;
using System.Threading;
using global::IoDeviceLibrary.Devices.Teensy.Apb;
using global::IoDeviceLibrary.Devices.Teensy.Mpb;
using global::IoDeviceLibrary.Devices.Teensy.Utils.Watchdogs;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class ApbWatchdogTests
    {
        [Fact]
        public void EveryFourthFailedConnectOfTheApbPowerCyclesTheApbsAndResetsTheUsbHub()
        {
            // Mono cannot open the MPB's serial port, so the MpbSerialDevice's port is swapped for
            // a TCP control port to the stand-in on 127.0.0.1. The watched APB's serial port does
            // not exist, so each Connect fails and counts a failed connect, as an unplugged APB does.
            using (var standIn = new TeensyBoardStandIn("mpb"))
            using (var mpb = new MpbSerialDevice())
            using (var apb = new ApbSerialDevice(1) { PortName = Path.Combine(Path.GetTempPath(), "no-such-apb-port-" + Guid.NewGuid().ToString("N")) })
            using (var watchdog = new ApbWatchdog { Enabled = true })
            {
                mpb.InterfacePort = TestWait.TcpPortTo(standIn.Port);
                mpb.Connect();
                Assert.True(TestWait.Until(() => mpb.StartupComplete && mpb.ValidVin));
                watchdog.AttachMpb(mpb);
                watchdog.WatchApb(apb);

                for (int i = 0; i < 3; i++)
                {
                    Assert.ThrowsAny<Exception>(() => apb.Connect());
                }
                Thread.Sleep(300);
                Assert.DoesNotContain("usb reset", TestWait.Copy(standIn.Received));

                Assert.ThrowsAny<Exception>(() => apb.Connect());
                Assert.Equal(4, apb.FailedConnects);
                // APB ports recorded as off are switched on first, then cycled off and on.
                Assert.True(TestWait.Until(() => new[] { "usb reset", "enable apb1", "enable apb2" }.All(TestWait.Copy(standIn.Received).Contains)));
            }
        }
    }
}
