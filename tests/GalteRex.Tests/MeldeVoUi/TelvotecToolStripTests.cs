using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using GalteRex.Tests.AudioStreamerLibrary;
using GalteRex.Tests.CommonControls;
using GalteRex.Tests.IoDeviceLibrary;
using MeldeVo.ToolStrips;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.MeldeVoUi
{
    [Collection("CommonControls UI")]
    public class TelvotecToolStripTests
    {
        /// <summary>
        /// Job J14: the audio toolbar, created as the main window creates it, with a streamer
        /// connected to the Barix stand-in: Play raises PlayAudio (no arguments: no preset volume)
        /// before the selected file goes out over RTP; a user pick in the file list raises
        /// SelectedAudioFileChanged, a pick made from outside does not.
        /// </summary>
        [Fact]
        public void Play_RaisesPlayAudioThenPlaysTheSelectedFile()
        {
            string path = TestAudio.WriteTone(0.2);
            string other = Path.Combine(Path.GetTempPath(), "galterex_" + Guid.NewGuid().ToString("N") + ".wav");
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                Form form = null;
                try
                {
                    TestAudio.Connect(streamer, speaker);
                    Assert.True(streamer.StartupComplete);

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
                    Assert.True(TestWait.Until(() => speaker.RtpPacketCount == 10 && streamer.AudioStreamState == AudioStateType.Stopped, 8000));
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
