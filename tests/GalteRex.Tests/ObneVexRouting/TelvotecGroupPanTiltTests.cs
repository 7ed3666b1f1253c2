using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ObneVex.Devices;
using PanTiltLibrary.Protocol.Telvotec;
using Stubs.PanTiltLibrary;
using Xunit;

namespace GalteRex.Tests.ObneVexRouting
{
    /// <summary>
    /// The group's pan-tilt values as the program joins them: RX units (TelvotecDevice) whose
    /// pan-tilt head is the MOXA stand-in on 127.0.0.1, in the main window's group manager.
    /// </summary>
    public class TelvotecGroupPanTiltTests
    {
        private static bool waitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end) return condition();
                Thread.Sleep(20);
            }
            return true;
        }

        private static TelvotecDevice rxUnit(TelvotecPanTiltStandIn standIn, string name)
        {
            TelvotecDevice unit = new TelvotecDevice(TelvotecDeviceTypes.Custom) { DeviceName = name };
            unit.AddDevice(DeviceTypes.Moxa_Pan_and_Tilt);
            unit.PanTiltController.RemoteIpAddress = "127.0.0.1";
            unit.PanTiltController.RemotePort = standIn.Port;
            return unit;
        }

        /// <summary>
        /// Job: move the group's heads to coordinates: both heads get there, and the group's
        /// position and move status follow them.
        /// </summary>
        [Fact]
        public void GroupMovesItsHeadsToCoordinates()
        {
            using (TelvotecPanTiltStandIn first = new TelvotecPanTiltStandIn())
            using (TelvotecPanTiltStandIn second = new TelvotecPanTiltStandIn())
            {
                first.Start();
                second.Start();
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecDevice a = rxUnit(first, "a");
                TelvotecDevice b = rxUnit(second, "b");
                group.AddDevice(a);
                group.AddDevice(b);
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = IoDeviceLibrary.TestWait.FreePort();
                group.AudioUnicaster.SocketTimeOut = 300;
                bool moved = false;
                group.PropertyChanged += (s, e) => { if (e.PropertyName == "MoveStatus" && group.MoveStatus) moved = true; };
                try
                {
                    group.Connect();
                    // The heads take moves once started up: their soft limits are read by then.
                    Assert.True(waitFor(() => a.PanTiltControllerConnected && b.PanTiltControllerConnected && a.PanTiltController.StartupComplete && b.PanTiltController.StartupComplete), "heads started up");

                    group.MoveToCoordinates(90.0f, -30.0f);
                    CoordinatesFloatType target = new CoordinatesFloatType(90.0f, -30.0f);
                    Assert.True(waitFor(() => !first.Moving && !second.Moving && a.OffsetCoordinates == target && b.OffsetCoordinates == target), "heads moved");
                    Assert.True(waitFor(() => group.OffsetCoordinates == target && !group.MoveStatus), "group position");
                    Assert.True(moved, "group move status");
                }
                finally
                {
                    group.Close();
                    group.Dispose();
                }
            }
        }

        /// <summary>
        /// A setpoint of the group is the mean of its heads' setpoints; two heads whose sum lies
        /// outside the pan and tilt ranges still give it.
        /// </summary>
        [Fact]
        public void GroupSetpointIsTheMeanOfItsHeads()
        {
            using (TelvotecPanTiltStandIn first = new TelvotecPanTiltStandIn())
            using (TelvotecPanTiltStandIn second = new TelvotecPanTiltStandIn())
            {
                first.Start();
                second.Start();
                TelvotecGroupManager group = new TelvotecGroupManager();
                TelvotecDevice a = rxUnit(first, "a");
                TelvotecDevice b = rxUnit(second, "b");
                group.AddDevice(a);
                group.AddDevice(b);
                // The group's streamer, set up as in the multicast dialog: here to 127.0.0.1.
                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                group.AudioUnicaster.RemotePort = IoDeviceLibrary.TestWait.FreePort();
                group.AudioUnicaster.SocketTimeOut = 300;
                try
                {
                    // The heads hold their setpoints when the group starts up.
                    a.Connect();
                    b.Connect();
                    Assert.True(waitFor(() => a.PanTiltControllerConnected && b.PanTiltControllerConnected));
                    group.SaveSetpoint(new List<int> { 0 }, 3, 300.0f, 150.0f);
                    group.SaveSetpoint(new List<int> { 1 }, 3, 320.0f, 170.0f);
                    Assert.True(waitFor(() => a.Setpoints[3] == new CoordinatesFloatType(300.0f, 150.0f) && b.Setpoints[3] == new CoordinatesFloatType(320.0f, 170.0f)));

                    group.Connect();
                    Assert.Equal(310.0f, group.Setpoints[3].Pan.Value);
                    Assert.Equal(160.0f, group.Setpoints[3].Tilt.Value);
                }
                finally
                {
                    group.Close();
                    group.Dispose();
                }
            }
        }
    }
}
