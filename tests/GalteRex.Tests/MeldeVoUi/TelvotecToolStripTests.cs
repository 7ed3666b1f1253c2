using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using GalteRex.Tests.CommonControls;
using MeldeVo.ToolStrips;
using NAudio.Wave;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.MeldeVoUi
{
    [Collection("CommonControls UI")]
    public class TelvotecToolStripTests
    {
        private static bool waitFor(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < 8000)
            {
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Job J14: the audio toolbar, created as the main window creates it, with a streamer
        /// connected to the Barix stand-in: Play raises PlayAudio (no arguments: no preset volume)
        /// before the selected file goes out over RTP; a user pick in the file list raises
        /// SelectedAudioFileChanged, a pick made from outside does not.
        /// </summary>
        [Fact]
        public void Play_RaisesPlayAudioThenPlaysTheSelectedFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "galterex_" + Guid.NewGuid().ToString("N") + ".wav");
            string other = Path.Combine(Path.GetTempPath(), "galterex_" + Guid.NewGuid().ToString("N") + ".wav");
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(8000, 16, 1)))
            {
                for (int index = 0; index < 1600; index++)
                {
                    writer.WriteSample(0.2f * (float)Math.Sin(2 * Math.PI * 440 * index / 8000));
                }
            }
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                Form form = null;
                try
                {
                    streamer.SocketTimeOut = 300;
                    streamer.Connect("127.0.0.1", speaker.RtpPort, NetworkProtocolType.RTP, speaker.ControlPort, NetworkProtocolType.TCP);
                    Assert.True(waitFor(() => streamer.StartupComplete));

                    List<string> events = new List<string>();
                    TelvotecAudioToolStrip strip = null;
                    UiThread.Run(() =>
                    {
                        form = new Form();
                        strip = new TelvotecAudioToolStrip();
                        strip.PlayAudio += (sender, e) => events.Add("PlayAudio:" + (e == null ? "none" : e.GetType().Name) + ":" + streamer.AudioStreamState);
                        strip.SelectedAudioFileChanged += (sender, e) => events.Add("SelectedAudioFileChanged");
                        form.Controls.Add(strip);
                        form.Show();

                        strip.SelectedAudioFile = other;
                        strip.SelectedAudioFile = path;
                        Assert.Equal(path, strip.SelectedAudioFile);
                        Assert.Empty(events);

                        strip.AudioStreamer = streamer;
                        TschPictureBoxButton play = (TschPictureBoxButton)strip.Items["toolStripButtonPlay"];
                        Assert.True(UiThread.Poll(() => play.Enabled));
                        play.PerformClick();
                        Assert.Equal(new[] { "PlayAudio:none:Stopped" }, events.ToArray());

                        ToolStripControlHostComboBox files = (ToolStripControlHostComboBox)strip.Items["comboBoxAudioFile"];
                        files.SelectedItem = other;
                        Assert.Equal("SelectedAudioFileChanged", events[events.Count - 1]);
                    });
                    Assert.True(waitFor(() => speaker.RtpPacketCount == 10 && streamer.AudioStreamState == AudioStateType.Stopped));
                }
                finally
                {
                    UiThread.Run(() => { if (form != null) form.Dispose(); });
                    streamer.Dispose();
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// Job J5: the Device toolbar's connect toggle. It is enabled for a selected device that
        /// is not connected (the Device toolbar connects single devices) and its click reaches the
        /// main window as the IDeviceMenuStripMain Device Connect item; the power toggle stays
        /// hidden and off until the program shows it for a connected device.
        /// </summary>
        [Fact]
        public void ConnectToggle_EnabledForADisconnectedDeviceAndRaisesDeviceConnect()
        {
            UiThread.Run(() =>
            {
                SnmpTrapDevice device = new SnmpTrapDevice("127.0.0.1", 162, NetworkProtocolType.UDP);
                using (Form form = new Form())
                {
                    TelvotecToolStripDevice strip = new TelvotecToolStripDevice();
                    form.Controls.Add(strip);
                    form.Show();
                    global::CommonControls.MenuStrips.IDeviceMenuStripMain menu = strip;
                    int connectClicks = 0;
                    menu.ToolStripItemDeviceConnectClick += (sender, e) => connectClicks++;

                    ToolStripControlHostPictureBoxBinaryState connect = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripItemDeviceConnect"];
                    ToolStripControlHostPictureBoxBinaryState power = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripItemPower"];
                    Assert.False(connect.Enabled);
                    Assert.False(strip.ToolStripItemPowerVisible);

                    strip.Device = device;
                    Assert.True(connect.Enabled);
                    Assert.False(connect.State);
                    Assert.False(power.Enabled);

                    connect.PerformClick();
                    Assert.Equal(1, connectClicks);

                    strip.Device = null;
                    Assert.False(connect.Enabled);
                    form.Close();
                }
            });
        }
    }
}
