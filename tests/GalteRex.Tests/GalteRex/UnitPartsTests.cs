using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.Forms;
using CommonLibrary.Devices;
using GalteRex.Tests.CommonControls;
using GalteRex.Tests.IoDeviceLibrary;
using GalteRex.Tests.SpotlightLibrary;
using MeldeVo.ToolStrips;
using MeldeVo.UserControls;
using ObneVex.Devices;
using PanTiltControls.Components;
using SpotlightLibrary.Simulators;
using Stubs.PanTiltLibrary;
using Stubs.SpotlightLibrary;
using Stubs.VideoStreamer;
using VideoStreamerControls.Onvif.Components;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    /// <summary>
    /// A unit whose parts are the pan-tilt stand-in, the ONVIF camera stand-in, the MaxaBeam
    /// stand-in and the Priletra laser simulator on 127.0.0.1, selected in the main window as
    /// Program creates it; its toolbars and Video tab drive the parts.
    /// </summary>
    [Collection("CommonControls UI")]
    public class UnitPartsTests
    {
        private sealed class Rig : IDisposable
        {
            public readonly TelvotecPanTiltStandIn Head = new TelvotecPanTiltStandIn();
            public readonly OnvifCameraSource Camera = new OnvifCameraSource(0, 32, 24);
            public readonly MaxaBeamStandIn Spotlight = new MaxaBeamStandIn(0, false, 3.5f);
            public readonly PriletraSystemsSimulatorNetwork Laser;
            public readonly TelvotecDevice Unit = new TelvotecDevice(TelvotecDeviceTypes.Custom) { DeviceName = "unit", RemoteIpAddress = "127.0.0.1" };

            public Rig()
            {
                int laserPort = TestWait.FreePort();
                Laser = SpotlightTestDevices.PriletraSimulator(laserPort);
                Head.Start();
                Unit.AddDevice(DeviceTypes.Moxa_Pan_and_Tilt);
                Unit.PanTiltController.RemotePort = Head.Port;
                Unit.AddDevice(DeviceTypes.Axis_Video_Streamer);
                Unit.VideoStreamer.RemotePort = Camera.Port;
                Unit.AddDevice(DeviceTypes.Maxa_Beam_Spotlight);
                Unit.Spotlight.RemotePort = Spotlight.Port;
                Unit.AddDevice(DeviceTypes.Priletra_Systems_Laser);
                Unit.Laser.RemotePort = laserPort;
                foreach (ControlInterfaceDevice part in new[] { (ControlInterfaceDevice)Unit.Spotlight, (ControlInterfaceDevice)Unit.Laser })
                {
                    part.StatusTimerInterval = 0;
                    part.ResponseTimeoutTimerInterval = 500;
                }
                Unit.Connect();
            }

            public void Dispose()
            {
                Unit.Close("test done");
                Unit.Dispose();
                Laser.Close("test done");
                Spotlight.Dispose();
                Camera.Dispose();
                Head.Dispose();
            }
        }

        internal static T field<T>(global::GalteRex.GalteRexFormMain form, string name)
        {
            return (T)typeof(global::GalteRex.GalteRexFormMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>Runs body on the UI thread with the main window shown and the rig's unit selected.</summary>
        private static void withUnit(Action<Rig, global::GalteRex.GalteRexFormMain> body)
        {
            using (Rig rig = new Rig())
            {
                UiThread.Run(() =>
                {
                    using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                    {
                        form.Show();
                        Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                        Assert.True(UiThread.Poll(() => rig.Unit.PanTiltControllerConnected && rig.Unit.SpotlightConnected && rig.Unit.LaserConnected && rig.Unit.VideoStreamerConnected, 10), "parts not connected");
                        form.SelectedDevice = rig.Unit;
                        try
                        {
                            body(rig, form);
                        }
                        finally
                        {
                            form.SelectedDevice = null;
                            form.WarningOnFormClosingEnabled = false;
                            form.Close();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Runs click and returns the text of the message dialog it shows, answered at once with
        /// answer (OK unless given), or null; a progress dialog it shows is closed.
        /// </summary>
        private static string messageOf(Action click, DialogResult answer = DialogResult.OK)
        {
            string text = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    MessageDialog dialog = Application.OpenForms.OfType<MessageDialog>().FirstOrDefault();
                    if (dialog != null)
                    {
                        text = dialog.Message;
                        dialog.DialogResult = answer;
                    }
                    Application.OpenForms.OfType<DialogProgress>().FirstOrDefault()?.Close();
                };
                timer.Start();
                click();
            }
            return text;
        }

        /// <summary>A click on the button's picture, as a user's click raises it.</summary>
        private static void clickPicture(ToolStripControlHostPictureBoxBinaryState button)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button.Control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Job: selecting a unit in the main window (individual routing) binds its parts to the
        /// pan-tilt, spotlight and video toolbars and to the Video tab.
        /// </summary>
        [Fact]
        public void SelectingAUnitBindsItsParts()
        {
            withUnit((rig, form) =>
            {
                Assert.Equal(RoutingSchemeType.Unicast, form.RoutingScheme);
                Assert.Same(rig.Unit, field<TelvotecPanTiltToolStrip>(form, "telvotecPanTiltToolStrip").Device);
                Assert.Same(rig.Unit.Spotlight, field<TelvotecSpotlightToolStrip>(form, "telvotecSpotlightToolStrip").MaxaBeam);
                Assert.Same(rig.Unit.VideoStreamer, field<TelvotecVideoToolStrip>(form, "telvotecVideoToolStrip").VideoStreamer);
                Assert.Same(rig.Unit.VideoStreamer, field<global::VideoStreamerControls.Onvif.UserControls.VideoStreamerUserControlPanelCameraPanTilt>(form, "videoPanelPanTiltCameraUserControl").VideoStreamer);
            });
        }

        /// <summary>
        /// Job: the pan-tilt toolbar moves the unit's head to two coordinates, Home, Stow and Stop;
        /// its coordinate entry shows Go, and a pan beyond the head's soft limit is shown as an
        /// error while the program stays up; Reset, offered for a head in error, resets it.
        /// </summary>
        [Fact]
        public void PanTiltToolbarMovesTheUnitsHead()
        {
            withUnit((rig, form) =>
            {
                TelvotecPanTiltToolStrip strip = field<TelvotecPanTiltToolStrip>(form, "telvotecPanTiltToolStrip");
                PanTiltMoveToCoordinatesToolStripControlHost host = strip.Items.OfType<PanTiltMoveToCoordinatesToolStripControlHost>().Single();
                Assert.True(UiThread.Poll(() => host.Enabled), "coordinate entry disabled");
                Button go = (Button)host.Controls["buttonGo"];
                Assert.True(go.Right <= host.Control.Width && go.Bottom <= host.Control.Height, "Go is out of view");

                host.Pan = 12.5m;
                host.Tilt = -4m;
                go.PerformClick();
                Assert.True(UiThread.Poll(() => rig.Head.RawPan == 1250 && rig.Head.RawTilt == -400 && !rig.Head.Moving), "first coordinates");
                host.Pan = -20m;
                host.Tilt = 6m;
                go.PerformClick();
                Assert.True(UiThread.Poll(() => rig.Head.RawPan == -2000 && rig.Head.RawTilt == 600 && !rig.Head.Moving), "second coordinates");

                host.Pan = 300m;
                string message = messageOf(go.PerformClick);
                Assert.Contains("soft limit", message);
                Assert.Equal(-2000, rig.Head.RawPan);

                Assert.True(UiThread.Poll(() => strip.Items["toolStripButtonHome"].Enabled), "Home disabled");
                strip.Items["toolStripButtonHome"].PerformClick();
                Assert.True(UiThread.Poll(() => rig.Head.RawPan == 0 && rig.Head.RawTilt == 0 && !rig.Head.Moving), "home");
                strip.Items["toolStripButtonStow"].PerformClick();
                Assert.True(UiThread.Poll(() => strip.Items["toolStripButtonStop"].Enabled), "Stop not offered while moving");
                strip.Items["toolStripButtonStop"].PerformClick();
                Assert.True(UiThread.Poll(() => rig.Head.ImmediateStops == 1 && !rig.Head.Moving), "stop");

                rig.Head.MachineStatus |= 0x4;
                Assert.True(UiThread.Poll(() => strip.Items["toolStripButtonReset"].Enabled, 10), "Reset not offered for a head in error");
                Assert.Contains("reset", messageOf(strip.Items["toolStripButtonReset"].PerformClick, DialogResult.Yes));
                Assert.True(UiThread.Poll(() => rig.Head.Resets == 1), "reset");
            });
        }

        /// <summary>
        /// Job: the Tour dialog of the pan-tilt toolbar: starting an empty tour shows its error and
        /// the program stays up; a tour of two points takes the head to both.
        /// </summary>
        [Fact]
        public void TourDialogRunsATourOfTwoPoints()
        {
            withUnit((rig, form) =>
            {
                TelvotecPanTiltToolStrip strip = field<TelvotecPanTiltToolStrip>(form, "telvotecPanTiltToolStrip");
                Assert.True(UiThread.Poll(() => strip.Items["toolStripButtonTour"].Enabled), "Tour disabled");
                strip.Items["toolStripButtonTour"].PerformClick();
                Form dialog = Application.OpenForms.OfType<global::MeldeVo.Forms.TelvotecDeviceDialogTour>().Single();
                TelvotecUserControlTour tour = (TelvotecUserControlTour)dialog.Controls.Find("TelvotecUserControlTour", true).Single();
                ToolStripItem start = ((ToolStrip)tour.Controls.Find("toolStripTour", true).Single()).Items["toolStripButtonStart"];

                Assert.Equal("Invalid tour row count", messageOf(start.PerformClick));
                Assert.False(tour.TourIsRunning);

                tour.TourController.AddTourTableRow(0, true, "Gate", 5f, 20, -2f, 1);
                tour.TourController.AddTourTableRow(0, true, "Pier", -5f, 20, 3f, 1);
                start.PerformClick();
                Assert.True(UiThread.Poll(() => rig.Head.RawPan == 500 && rig.Head.RawTilt == -200, 10), "first point");
                Assert.True(UiThread.Poll(() => rig.Head.RawPan == -500 && rig.Head.RawTilt == 300, 10), "second point");
                tour.StopTour();
                dialog.Close();
            });
        }

        /// <summary>
        /// Job: live video in the Video tab: the selected unit's camera plays in the tab's panel,
        /// which is the visible control there; the video toolbar's Play/Stop stops and plays it;
        /// its session ends when another unit is selected.
        /// </summary>
        [Fact]
        public void VideoTabShowsTheUnitsLiveVideo()
        {
            using (OnvifCameraSource otherCamera = new OnvifCameraSource(0, 32, 24))
            using (TelvotecDevice other = new TelvotecDevice(TelvotecDeviceTypes.Custom) { DeviceName = "other", RemoteIpAddress = "127.0.0.1" })
            {
                other.AddDevice(DeviceTypes.Axis_Video_Streamer);
                other.VideoStreamer.RemotePort = otherCamera.Port;
                other.Connect();
                withUnit((rig, form) =>
                {
                    Control tab = field<Control>(form, "videoPanelPanTiltCameraUserControl");
                    VideoPanelControl panel = tab.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>().Concat(new[] { c })).OfType<VideoPanelControl>().Single();
                    Control shown = tab;
                    while (shown.GetChildAtPoint(new System.Drawing.Point(shown.Width / 2, shown.Height / 2)) != null)
                        shown = shown.GetChildAtPoint(new System.Drawing.Point(shown.Width / 2, shown.Height / 2));
                    Assert.Same(panel, shown);
                    Assert.True(UiThread.Poll(() => panel.IsPlaying && panel.FramesDrawn > 2, 10), "no frames in the Video tab");

                    // The toolbar's Play/Stop reads the tab's playback: its first click stops
                    // the video, the next plays it again. It offers no Record.
                    TelvotecVideoToolStrip strip = field<TelvotecVideoToolStrip>(form, "telvotecVideoToolStrip");
                    ToolStripControlHostPictureBoxBinaryState play = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripButtonPlay"];
                    Assert.True(play.Visible, "no Play button");
                    Assert.False(strip.Items["toolStripButtonRecord"].Visible, "Record offered");
                    Assert.True(UiThread.Poll(() => play.State), "Play/Stop does not read Stop while the video plays");
                    clickPicture(play);
                    Assert.True(UiThread.Poll(() => !panel.IsPlaying && !play.State), "the first click did not stop the video");
                    clickPicture(play);
                    Assert.True(UiThread.Poll(() => panel.IsPlaying && play.State, 10), "the next click did not play the video");

                    form.SelectedDevice = other;
                    Assert.True(UiThread.Poll(() => !rig.Unit.VideoStreamer.VideoPanelIsPlaying, 10), "the previous unit's video still runs");
                    Assert.Same(other.VideoStreamer, panel.VideoStreamer);
                    other.Close("test done");
                });
            }
        }

        /// <summary>
        /// Job: the spotlight toolbar: a click on the power button's picture switches the unit's
        /// spotlight on and off, and beam level up raises the beam.
        /// </summary>
        [Fact]
        public void SpotlightToolbarSwitchesPowerAndRaisesTheBeam()
        {
            withUnit((rig, form) =>
            {
                TelvotecSpotlightToolStrip strip = field<TelvotecSpotlightToolStrip>(form, "telvotecSpotlightToolStrip");
                ToolStripControlHostPictureBoxBinaryState power = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripButtonPower"];
                Assert.True(UiThread.Poll(() => power.Enabled), "power disabled");
                clickPicture(power);
                Assert.True(UiThread.Poll(() => rig.Unit.Spotlight.PowerState && power.State), "spotlight not on");
                strip.Items["toolStripButtonBeamLevelUp"].PerformClick();
                Assert.True(UiThread.Poll(() => rig.Spotlight.BeamLevel != "Low"), "beam level not raised");
                clickPicture(power);
                Assert.True(UiThread.Poll(() => !rig.Unit.Spotlight.PowerState && !power.State), "spotlight not off");
            });
        }

        /// <summary>
        /// Job: the laser toolbar comes up for a unit with a laser, bound to it, and its power
        /// button switches the laser on and off.
        /// </summary>
        [Fact]
        public void LaserToolbarShowsForAUnitWithALaserAndSwitchesIt()
        {
            withUnit((rig, form) =>
            {
                TelvotecLaserToolStrip strip = field<TelvotecLaserToolStrip>(form, "telvotecLaserToolStrip");
                Assert.True(strip.Visible && strip.Parent != null, "laser toolbar not on screen");
                Assert.Same(rig.Unit.Laser, strip.Laser);
                ToolStripControlHostPictureBoxBinaryState power = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripButtonPower"];
                Assert.True(UiThread.Poll(() => power.Enabled), "power disabled");
                clickPicture(power);
                Assert.True(UiThread.Poll(() => rig.Laser.PowerState && power.State), "laser not on");
                clickPicture(power);
                Assert.True(UiThread.Poll(() => !rig.Laser.PowerState && !power.State), "laser not off");
            });
        }
    }
}
