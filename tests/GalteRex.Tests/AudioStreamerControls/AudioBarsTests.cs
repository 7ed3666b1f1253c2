/*
 * Plays a short generated tone from a multicast streamer to a simulated speaker's RTP port and
 * checks the status strip's playback bar against it. The form and the bar are built and checked on
 * the UI thread through UiThread.Run. Meanwhile the test thread starts playback and samples the
 * bar until the streamer stops. The finally block disposes the form on the UI thread, then the
 * streamer, then deletes the tone file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AudioStreamerControls.Components;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary.BaseTypes;
using GalteRex.Tests.AudioStreamerLibrary;
using GalteRex.Tests.CommonControls;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerControls
{
    [Collection("CommonControls UI")]
    public class AudioBarsTests
    {
        /// <summary>
        /// Job: the status strip's playback bar (as the main window adds it) follows a streamer
        /// playing a file to a speaker over RTP: it moves while the file plays and drops back to
        /// zero when playback stops; without a streamer it is greyed.
        /// </summary>
        [Fact]
        public void PlaybackBar_FollowsStreamerPlayingFile()
        {
            // A 1.5 s tone is short enough to finish well within the 5 s sampling window below.
            string path = TestAudio.WriteTone(1.5);
            Form form = null;
            TschProgressBarAudioPlayback bar = null;
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                MulticastAudioStreamDevice streamer = new MulticastAudioStreamDevice();
                try
                {
                    // A timeout of 300 keeps socket waits short inside the test.
                    streamer.SocketTimeOut = 300;
                    streamer.RemoteIpAddress = "127.0.0.1";
                    streamer.RemotePort = speaker.RtpPort;
                    streamer.AddEndPoint(new NetworkDeviceEndPoint("127.0.0.1", speaker.RtpPort));
                    streamer.Connect();

                    UiThread.Run(() =>
                    {
                        form = new Form();
                        StatusStrip strip = new StatusStrip();
                        bar = new TschProgressBarAudioPlayback();
                        bar.AutoSize = false;
                        bar.Size = new System.Drawing.Size(100, 20);
                        strip.Items.Add(bar);
                        form.Controls.Add(strip);
                        form.Show();
                        // Binding a streamer enables the bar; it starts at zero because nothing is
                        // playing yet.
                        bar.AudioStreamer = streamer;
                        Assert.True(bar.ProgressBarControl.Enabled);
                        Assert.Equal(0, bar.Value);
                    });

                    streamer.Play(path);
                    int highest = 0;
                    Stopwatch clock = Stopwatch.StartNew();
                    // Sampling stops once the bar has moved and the streamer reports Stopped, or
                    // after 5 s. Requiring a move first keeps a streamer that has not yet entered
                    // play from ending the loop early.
                    while (clock.ElapsedMilliseconds < 5000 && !(highest > 0 && streamer.AudioStreamState == AudioStateType.Stopped))
                    {
                        highest = Math.Max(highest, bar.Value);
                        Thread.Sleep(20);
                    }
                    // The bar must have moved above zero and stayed within 0 to 100 while the file
                    // played.
                    Assert.InRange(highest, 1, 100);
                    Assert.Equal(AudioStateType.Stopped, streamer.AudioStreamState);
                    UiThread.Run(() =>
                    {
                        // Polls on the UI thread because the bar may show the stop a little after
                        // the streamer does.
                        Assert.True(UiThread.Poll(() => bar.Value == 0));
                        // Unbinding the streamer greys the bar.
                        bar.AudioStreamer = null;
                        Assert.False(bar.ProgressBarControl.Enabled);
                    });
                }
                finally
                {
                    // The form was created on the UI thread, so it is disposed there; the file is
                    // deleted only after the streamer that played it is disposed.
                    UiThread.Run(() => { if (form != null) form.Dispose(); });
                    streamer.Dispose();
                    File.Delete(path);
                }
            }
        }
    }
}
