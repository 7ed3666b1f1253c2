/*
 * Tests that play live video in an ONVIF video panel, fed by an OnvifCameraSource listening on a
 * loopback port. Each test builds an OnvifVideoStreamer aimed at a source, attaches it to a
 * VideoPanelControl or tool strip inside a form on the UI thread, and polls until frames are drawn
 * or playback has ended. Some tests route the streamer through CameraLink, a TCP relay that
 * records each request line and can drop stream address requests. This lets them check what the
 * streamer asks for and that it retries. Each test detaches the streamer before disposing it, and
 * the shared collection keeps these tests from running in parallel with the other CommonControls
 * UI tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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
            // The form and panel are created on the UI thread, and the using blocks dispose them
            // after body returns, even when an assertion inside body throws.
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                using (VideoPanelControl panel = new VideoPanelControl())
                {
                    // With Fill docking, the panel takes the form's whole client area.
                    panel.Dock = DockStyle.Fill;
                    form.Controls.Add(panel);
                    form.Show();
                    // The poll function given to body always waits up to 10 seconds. A test that
                    // needs longer calls UiThread.Poll itself.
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

                    // The test waits for more than two drawn frames, so a single frame is not
                    // enough. Pixel (16, 12) is the centre of the 32 x 24 frame.
                    Assert.True(poll(() => panel.IsPlaying && panel.Image != null && panel.FramesDrawn > 2), "no frames drawn");
                    // The panel reports the source's own frame size, not the size of the control.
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
                    // Stopping clears the panel's image, not just the playing flag.
                    Assert.Null(panel.Image);
                    // The streamer is detached from the panel before it is disposed.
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
                    // Buttons are found by Name. Single throws unless exactly one item matches,
                    // and the window button is matched by its name prefix only.
                    ToolStripItem play = strip.Items.Cast<ToolStripItem>().Single(i => i.Name == "toolStripButtonPlay");
                    ToolStripItem window = strip.Items.Cast<ToolStripItem>().Single(i => i.Name.StartsWith("toolStripButtonVideoWindow"));
                    // Before Connect the play button is disabled. After Connect it is polled
                    // rather than checked at once.
                    Assert.False(play.Enabled);

                    streamer.Connect();
                    Assert.True(poll(() => play.Enabled), "play stays disabled when connected");
                    // Clicking the window button must leave exactly one VideoPanelForm open, or
                    // Single throws.
                    window.PerformClick();
                    VideoPanelForm videoForm = Application.OpenForms.OfType<VideoPanelForm>().Single();
                    // The play button toggles: this click starts playback and the second click
                    // stops it.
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
            // This source is built with the account operator/secret, which the streamer is then
            // given.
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

                    // The assertion message treats a panel with no drawn frames as a refused
                    // account.
                    Assert.True(poll(() => panel.FramesDrawn > 0), "the source refused the streamer's account");
                    panel.Stop();
                    panel.VideoStreamer = null;
                    streamer.Dispose();
                });
            }
        }

        [Fact]
        public void NextDeviceWithoutAccountGetsNoneOfThePreviousOne()
        {
            // The first source takes an account and the second takes none. The second is reached
            // through a CameraLink so that its requests can be inspected.
            using (OnvifCameraSource first = new OnvifCameraSource(0, 16, 16, "operator", "secret"))
            using (OnvifCameraSource secondSource = new OnvifCameraSource(0, 16, 16))
            using (CameraLink second = new CameraLink(secondSource.Port))
            {
                runInForm((form, panel, poll) =>
                {
                    OnvifVideoStreamer streamer = new OnvifVideoStreamer();
                    streamer.RemoteIpAddress = "127.0.0.1";
                    streamer.RemotePort = first.Port;
                    streamer.UserName = "operator";
                    streamer.Password = "secret";
                    panel.VideoStreamer = streamer;
                    panel.Play();
                    Assert.True(poll(() => panel.FramesDrawn > 0), "no frames from the first device");
                    panel.Stop();

                    // The next streamer never has UserName or Password set.
                    OnvifVideoStreamer next = new OnvifVideoStreamer();
                    next.RemoteIpAddress = "127.0.0.1";
                    next.RemotePort = second.Port;
                    panel.VideoStreamer = next;
                    panel.Play();

                    // The test first waits for the STREAMURI line to pass through the link, so the
                    // check for USER runs only after the request sequence has reached the stream
                    // address. That check shows the first streamer's account did not carry over to
                    // the next device.
                    Assert.True(poll(() => second.Requests.Any(line => line.StartsWith("STREAMURI"))), "no stream address asked of the second device");
                    Assert.DoesNotContain(second.Requests, line => line.StartsWith("USER"));
                    panel.Stop();
                    panel.VideoStreamer = null;
                    streamer.Dispose();
                    next.Dispose();
                });
            }
        }

        [Fact]
        public void FailedStreamAddressRequestIsRetried()
        {
            using (OnvifCameraSource source = new OnvifCameraSource(0, 16, 16))
            using (CameraLink link = new CameraLink(source.Port))
            {
                // With one failure, the first STREAMURI request's connection is dropped and only a
                // later request gets through.
                link.StreamUriFailures = 1;
                runInForm((form, panel, poll) =>
                {
                    OnvifVideoStreamer streamer = new OnvifVideoStreamer();
                    streamer.RemoteIpAddress = "127.0.0.1";
                    streamer.RemotePort = link.Port;
                    panel.VideoStreamer = streamer;

                    panel.Play();

                    // This test waits 20 seconds instead of the usual 10, to leave room for the
                    // retried stream address request.
                    Assert.True(UiThread.Poll(() => panel.FramesDrawn > 0, 20), "no video after the failed stream address request");
                    panel.Stop();
                    panel.VideoStreamer = null;
                    streamer.Dispose();
                });
            }
        }

        /// <summary>
        /// Network link on 127.0.0.1 to a camera source: records the request lines that pass and
        /// drops the connection of the first StreamUriFailures stream address requests.
        /// </summary>
        private sealed class CameraLink : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port, and Port reads back the one actually
            /// bound.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly int sourcePort;
            /// <summary>
            /// Serve threads add to this list while the test thread reads it, so every access takes
            /// the lock.
            /// </summary>
            private readonly List<string> requests = new List<string>();

            public CameraLink(int sourcePort)
            {
                this.sourcePort = sourcePort;
                listener.Start();
                // A background thread does not keep the test process alive after the tests finish.
                new Thread(accept) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
            public int StreamUriFailures { get; set; }
            /// <summary>
            /// Callers get a copy taken under the lock, so later additions do not change the array
            /// they hold.
            /// </summary>
            public string[] Requests { get { lock (requests) return requests.ToArray(); } }

            public void Dispose()
            {
                // Stopping the listener makes AcceptTcpClient throw, and the empty catch then ends
                // the accept loop.
                listener.Stop();
            }

            private void accept()
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        // Each accepted connection is served on its own thread, so several
                        // streamer connections can be relayed at once.
                        new Thread(() => serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                }
            }

            private void serve(TcpClient client)
            {
                using (client)
                using (TcpClient source = new TcpClient())
                {
                    try
                    {
                        // Each client connection gets its own separate connection to the source
                        // port.
                        source.Connect(IPAddress.Loopback, sourcePort);
                        NetworkStream toSource = source.GetStream();
                        // Replies are copied from the source back to the client on a second thread
                        // until the source side ends. Then the client is closed, which also ends
                        // the ReadLine loop below.
                        new Thread(() => { try { toSource.CopyTo(client.GetStream()); } catch (Exception) { } client.Close(); }) { IsBackground = true }.Start();
                        StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        string line;
                        // Only the client-to-source direction is read as lines. ReadLine strips
                        // line endings and each line is re-sent with a bare "\n", so a "\r\n"
                        // ending reaches the source as "\n".
                        while ((line = reader.ReadLine()) != null)
                        {
                            lock (requests)
                            {
                                requests.Add(line);
                                // The check and the decrement happen inside the lock, so with
                                // StreamUriFailures at 1, only one of two concurrent STREAMURI
                                // requests is dropped.
                                if (line.StartsWith("STREAMURI") && StreamUriFailures > 0)
                                {
                                    StreamUriFailures--;
                                    // Returning leaves both using blocks and closes both
                                    // connections. The STREAMURI line never reaches the source,
                                    // and the client sees its connection close.
                                    return;
                                }
                            }
                            // Forwarding happens outside the lock, so a slow write to the source
                            // does not block other connections from recording their requests.
                            byte[] bytes = Encoding.ASCII.GetBytes(line + "\n");
                            toSource.Write(bytes, 0, bytes.Length);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
