using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GalteRex.Tests.CommonControls;
using Stubs.VideoStreamer;
using VideoStreamerControls.Onvif.Components;
using VideoStreamerControls.Onvif.Forms;
using VideoStreamerControls.Onvif.ToolStrips;
using VideoStreamerLibrary.Devices;
using Xunit;

namespace GalteRex.Tests.VideoStreamerLibrary
{
    /// <summary>
    /// Live video: the streamer device's play and stop requests drive the ONVIF video panel, which
    /// draws the frames of a stand-in camera source on 127.0.0.1.
    /// </summary>
    [Collection("CommonControls UI")]
    public class VideoPanelTests
    {
        /// <summary>
        /// Runs body on the tests' UI thread, in a shown form holding panel; body gets a poll
        /// function that pumps messages and posted work until its condition holds or ten seconds
        /// pass.
        /// </summary>
        private static void runInForm(Action<Form, VideoPanelControl, Func<Func<bool>, bool>> body)
        {
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (VideoPanelControl panel = new VideoPanelControl())
                {
                    panel.Dock = DockStyle.Fill;
                    form.Controls.Add(panel);
                    form.Show();
                    body(form, panel, condition => UiThread.Poll(condition, 10));
                    form.Close();
                }
            });
        }

        [Fact]
        public void DevicePlayShowsTheSourceFramesAndStopEndsThem()
        {
            using (OnvifCameraSource source = new OnvifCameraSource(0, 32, 24))
            {
                runInForm((form, panel, poll) =>
                {
                    OnvifVideoStreamer streamer = new OnvifVideoStreamer();
                    streamer.RemoteIpAddress = "127.0.0.1";
                    streamer.RemotePort = source.Port;
                    panel.VideoStreamer = streamer;

                    streamer.Play();

                    Assert.True(poll(() => panel.IsPlaying && panel.Image != null && panel.FramesDrawn > 2), "no frames drawn");
                    Assert.Equal(new Size(32, 24), panel.VideoResolution);
                    Assert.True(streamer.IsPlaying);
                    Assert.True(streamer.VideoPanelIsPlaying);
                    Color pixel = ((Bitmap)panel.Image).GetPixel(16, 12);
                    Assert.Equal(0x80, pixel.G);
                    Assert.Equal(0xFF, pixel.A);

                    streamer.Stop();

                    Assert.True(poll(() => !panel.IsPlaying), "still playing after stop");
                    Assert.False(streamer.IsPlaying);
                    Assert.False(streamer.VideoPanelIsPlaying);
                    Assert.Null(panel.Image);
                    panel.VideoStreamer = null;
                    streamer.Dispose();
                });
            }
        }

        [Fact]
        public void ToolStripPlaysInTheVideoWindowAndStops()
        {
            using (OnvifCameraSource source = new OnvifCameraSource(0, 32, 24))
            {
                runInForm((form, panel, poll) =>
                {
                    OnvifVideoStreamer streamer = new OnvifVideoStreamer();
                    streamer.RemoteIpAddress = "127.0.0.1";
                    streamer.RemotePort = source.Port;
                    VideoStreamerToolStrip strip = new VideoStreamerToolStrip();
                    form.Controls.Add(strip);
                    strip.VideoStreamer = streamer;
                    ToolStripItem play = strip.Items.Cast<ToolStripItem>().Single(i => i.Name == "toolStripButtonPlay");
                    ToolStripItem window = strip.Items.Cast<ToolStripItem>().Single(i => i.Name.StartsWith("toolStripButtonVideoWindow"));
                    Assert.False(play.Enabled);

                    streamer.Connect();
                    Assert.True(poll(() => play.Enabled), "play stays disabled when connected");
                    window.PerformClick();
                    VideoPanelForm videoForm = Application.OpenForms.OfType<VideoPanelForm>().Single();
                    play.PerformClick();

                    Assert.True(poll(() => streamer.IsPlaying && videoForm.VideoPanel.FramesDrawn > 2), "no frames in the video window");
                    play.PerformClick();
                    Assert.True(poll(() => !streamer.IsPlaying && !videoForm.VideoPanel.IsPlaying), "still playing after the second click");

                    videoForm.Close();
                    strip.VideoStreamer = null;
                    strip.Dispose();
                    streamer.Dispose();
                });
            }
        }

        [Fact]
        public void StreamerAccountIsGivenToTheSource()
        {
            using (OnvifCameraSource source = new OnvifCameraSource(0, 16, 16, "operator", "secret"))
            {
                runInForm((form, panel, poll) =>
                {
                    OnvifVideoStreamer streamer = new OnvifVideoStreamer();
                    streamer.RemoteIpAddress = "127.0.0.1";
                    streamer.RemotePort = source.Port;
                    streamer.UserName = "operator";
                    streamer.Password = "secret";
                    panel.VideoStreamer = streamer;

                    panel.Play();

                    Assert.True(poll(() => panel.FramesDrawn > 0), "the source refused the streamer's account");
                    panel.Stop();
                    panel.VideoStreamer = null;
                    streamer.Dispose();
                });
            }
        }
    }
}
