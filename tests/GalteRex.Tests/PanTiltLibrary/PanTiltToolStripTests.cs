using System;
using System.Linq;
using System.Windows.Forms;
using PanTiltControls.Components;
using PanTiltControls.ToolStrips;
using PanTiltLibrary.Protocol.Telvotec;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The pan-tilt tool strip bound to the MOXA device drives the stand-in head: coordinates
    /// entered in its move-to host, home, stow, stop and the soft limit buttons.
    /// </summary>
    [Collection("CommonControls UI")]
    public class PanTiltToolStripTests
    {
        [Fact]
        public void StripShownWithDefaultsShowsItsItems()
        {
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (PanTiltToolStrip strip = new PanTiltToolStrip())
                {
                    form.Width = 1600;
                    form.Controls.Add(strip);
                    form.Show();
                    // The Show properties default to true, so a strip left at its defaults shows
                    // every item.
                    foreach (string name in new[] { "toolStripButtonStatus", "toolStripButtonTools", "toolStripButtonTour",
                                                    "toolStripButtonSetPositivePanSoftLimit", "toolStripButtonSetNegativeTiltSoftLimit" })
                    {
                        Assert.True(strip.Items[name].Visible, name + " is hidden");
                    }
                }
            });
        }

        [Fact]
        public void StripMovesStopsAndSetsSoftLimits()
        {
            // WinForms work runs on the tests' one UI thread.
            PanTiltControlHost.WithDevice((standIn, device) =>
            {
                using (Form form = new Form())
                using (PanTiltToolStrip strip = new PanTiltToolStrip())
                {
                    // Wide enough that no item goes to the overflow menu.
                    form.Width = 1600;
                    form.Controls.Add(strip);
                    form.Show();
                    strip.PanTilt = device;
                    // The strip hands its device on to the coordinate entry, which is then enabled.
                    PanTiltMoveToCoordinatesToolStripControlHost host = strip.Items.OfType<PanTiltMoveToCoordinatesToolStripControlHost>().Single();
                    PanTiltControlHost.WaitFor(() => strip.Items["toolStripButtonHome"].Enabled && host.Enabled);
                    Assert.Same(device, host.PanTilt);

                    host.Pan = 12.5m;
                    host.Tilt = -4m;
                    Button go = (Button)host.Controls["buttonGo"];
                    Assert.True(go.CanSelect, "the Go button is not shown");
                    go.PerformClick();
                    PanTiltControlHost.WaitFor(() => standIn.RawPan == 1250 && standIn.RawTilt == -400);

                    device.SetHomeCoordinates(2.0f, 3.0f);
                    strip.Items["toolStripButtonHome"].PerformClick();
                    PanTiltControlHost.WaitFor(() => standIn.RawPan == 200 && standIn.RawTilt == 300);

                    // Stop is offered once the strip sees the head moving.
                    strip.Items["toolStripButtonStow"].PerformClick();
                    PanTiltControlHost.WaitFor(() => strip.Items["toolStripButtonStop"].Enabled);
                    strip.Items["toolStripButtonStop"].PerformClick();
                    PanTiltControlHost.WaitFor(() => standIn.ImmediateStops == 1 && !standIn.Moving);
                    Assert.True(standIn.RawTilt > -9000);
                    PanTiltControlHost.WaitFor(() => !device.MoveStatus && !strip.Items["toolStripButtonStop"].Enabled);

                    // The positive pan limit is the pan maximum (clockwise), the negative tilt limit the tilt minimum.
                    strip.Items["toolStripButtonSetPositivePanSoftLimit"].PerformClick();
                    strip.Items["toolStripButtonSetNegativeTiltSoftLimit"].PerformClick();
                    PanTiltControlHost.WaitFor(() => standIn.GetSoftLimit(AxisDirectionType.Clockwise) == standIn.RawPan
                               && standIn.GetSoftLimit(AxisDirectionType.Down) == standIn.RawTilt);
                    Assert.Equal(SoftLimitType.DEFAULT_RAW_PAN_MINIMUM, standIn.GetSoftLimit(AxisDirectionType.Counterclockwise));
                    Assert.Equal(SoftLimitType.DEFAULT_RAW_TILT_MAXIMUM, standIn.GetSoftLimit(AxisDirectionType.Up));

                    strip.PanTilt = null;
                    Assert.False(host.Enabled);
                    Assert.False(strip.Items["toolStripButtonHome"].Enabled);
                    device.Close("test done");
                }
            });
        }
    }
}
