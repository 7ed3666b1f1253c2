using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AudioStreamerControls.Components;
using AudioStreamerControls.ToolStrips;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonControls.Components.ToolStripControlHosts;
using GalteRex.Tests.AudioStreamerLibrary;
using GalteRex.Tests.CommonControls;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using Stubs.AudioStreamerLibrary;
using Xunit;
using PresetDataManager = AudioStreamerControls.ApplicationDataManager;

namespace GalteRex.Tests.AudioStreamerControls
{
    [Collection("CommonControls UI")]
    public class MicrophoneToolStripTests
    {
        private static Form findForm(string text)
        {
            foreach (Form open in Application.OpenForms)
            {
                if (open.Text == text)
                {
                    return open;
                }
            }
            return null;
        }

        /// <summary>
        /// Job: the microphone tool strip. With a streamer connected to the Barix stand-in and a
        /// microphone acquired, its button asks for the microphone (PlayAudio, with the preset's
        /// SetVolume), sets the preset's volume on the streamer and starts the microphone stream.
        /// With no sound card the streamer asks whether to go on; a second click sends the
        /// streamer's stop and the button shows off, and Cancel stops the stream.
        /// </summary>
        [Fact]
        public void MicrophoneButton_SetsPresetVolumeStartsAndStops()
        {
            MicrophoneDeviceManager microphones = MicrophoneDeviceManager.Instance;
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                Form form = null;
                PresetSettings settings = null;
                try
                {
                    settings = new PresetSettings();
                    PresetDataManager manager = settings.Manager;
                    manager.SaveAudioPresets(new List<AudioPresetType>(), manager.AlertPreset,
                        new AudioPresetType("Talk", string.Empty, 40, true, true, -1, true, "M", true, string.Empty));
                    manager.LoadAudioPresets();

                    TestAudio.Connect(streamer, speaker);
                    Assert.True(streamer.StartupComplete);

                    UiThread.Run(() =>
                    {
                        form = new Form();
                        AudioStreamerToolStripMic strip = new AudioStreamerToolStripMic();
                        form.Controls.Add(strip);
                        form.Show();
                        // No sound card here: the microphone is picked once the strip is up (the
                        // strip finds no mixer volume control for it and goes on without one).
                        microphones.AcquireMicrophone(new MicrophoneProperties(0, new WaveInCapabilities()));
                        strip.AudioStreamer = streamer;
                        List<EventArgs> plays = new List<EventArgs>();
                        strip.PlayAudio += (sender, e) => plays.Add(e);
                        ToolStripControlHostPictureBoxBinaryState button = (ToolStripControlHostPictureBoxBinaryState)strip.Items["toolStripButtonMicrophone"];
                        Assert.True(UiThread.Poll(() => button.Enabled));
                        Assert.False(button.State);

                        button.PerformClick();

                        PlayAudioEventArgs play = Assert.IsType<PlayAudioEventArgs>(Assert.Single(plays));
                        Assert.True(play.SetVolume);
                        Assert.True(UiThread.Poll(() => streamer.VolumePercentage == 40));
                        Assert.True(UiThread.Poll(() => button.State && streamer.AudioStreamState == AudioStateType.Mic_On));

                        // No sound card: the microphone does not open and the streamer asks the user
                        // (from its stream thread), before a second click can stop the stream that
                        // asks; Cancel then ends the stream.
                        Form question = null;
                        Assert.True(UiThread.Poll(() => (question = findForm("Compression type not supported")) != null));

                        button.PerformClick();
                        Assert.True(UiThread.Poll(() => !button.State && speaker.Commands.Contains("stop file=now")));
                        Assert.Single(plays);

                        question.Invoke(new Action(() => question.Close()));
                        Assert.True(UiThread.Poll(() => streamer.AudioStreamState == AudioStateType.Stopped));
                    });
                }
                finally
                {
                    UiThread.Run(() => { if (form != null) form.Dispose(); });
                    microphones.AcquireMicrophone(null);
                    streamer.Dispose();
                    if (settings != null) settings.Dispose();
                }
            }
        }
    }
}
