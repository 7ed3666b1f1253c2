using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AudioStreamerControls.Components;
using GalteRex.Tests.CommonControls;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using NAudioControls.UserControls.AudioIo;
using Xunit;

namespace GalteRex.Tests.NAudioControls
{
    [Collection("CommonControls UI")]
    public class MicrophoneTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Job: pick the microphone and its input line and set the recording level. On this machine
        /// with no sound card the settings come up with no microphone to pick and the level slider off.
        /// </summary>
        [Fact]
        public void MicrophoneSettings_NoSoundCard_OfferNoMicrophone()
        {
            UiThread.Run(() =>
            {
                using (Form form = new Form())
                {
                    UserControlMicrophoneSettings settings = new UserControlMicrophoneSettings();
                    form.Controls.Add(settings);
                    form.Show();
                    settings.LoadOptionSettings();

                    Assert.Empty(MicrophoneDeviceManager.Instance.MicrophoneList);
                    Assert.Equal(-1, MicrophoneDeviceManager.Instance.MicrophoneAcquiredIndex);
                    ComboBox comboBoxMicrophone = Field<ComboBox>(settings, "comboBoxMicrophone");
                    Assert.Equal(0, comboBoxMicrophone.Items.Count);
                    Assert.Equal(-1, comboBoxMicrophone.SelectedIndex);
                    RecordingLevelUserControl level = Field<RecordingLevelUserControl>(settings, "recordingLevelUserControl");
                    Assert.False(Field<TrackBar>(level, "trackBarMicrophoneLevel").Enabled);
                }
            });
        }

        /// <summary>
        /// Job: the level meter is fed by the microphone manager's maximum: the acquired input's
        /// samples (peak -0.5) reach the meter as 50; without an acquired input it drops to 0.
        /// </summary>
        [Fact]
        public void LevelMeter_ShowsTheManagersMaximum()
        {
            UiThread.Run(() =>
            {
                MicrophoneDeviceManager manager = MicrophoneDeviceManager.Instance;
                using (Form form = new Form())
                {
                    ProgressBarAudioLevel meter = new ProgressBarAudioLevel();
                    meter.MonitorMicrophone = true;
                    form.Controls.Add(meter);
                    form.Show();
                    try
                    {
                        // No sound card: the open fails and is traced, the input stays acquired.
                        manager.AcquireMicrophone(new MicrophoneProperties(0, new WaveInCapabilities()));
                        Assert.Equal(0, manager.MicrophoneAcquired.DeviceNumber);

                        byte[] buffer = new byte[1600];
                        BitConverter.GetBytes((short)-16384).CopyTo(buffer, 200);
                        BitConverter.GetBytes((short)8192).CopyTo(buffer, 400);
                        typeof(MicrophoneDeviceManager).GetMethod("waveIn_DataAvailable", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(manager, new object[] { null, new WaveInEventArgs(buffer, buffer.Length) });
                        Assert.Equal(50, meter.Value);

                        manager.AcquireMicrophone(null);
                        Assert.Equal(0, meter.Value);
                    }
                    finally
                    {
                        manager.AcquireMicrophone(null);
                        meter.Dispose();
                    }
                }
            });
        }

        /// <summary>
        /// With no sound card the advanced settings stay disabled; the manager saves the acquired
        /// input's compression and sample rate and loads them into a newly acquired input.
        /// </summary>
        [Fact]
        public void MicrophoneSettings_SaveAndLoadTheAcquiredInput()
        {
            UiThread.Run(() =>
            {
                MicrophoneDeviceManager manager = MicrophoneDeviceManager.Instance;
                global::NAudio.DataManager.Instance.Reset();
                using (Form form = new Form())
                {
                    UserControlMicrophoneAdvanced advanced = new UserControlMicrophoneAdvanced();
                    form.Controls.Add(advanced);
                    form.Show();
                    try
                    {
                        Assert.False(advanced.Enabled);
                        manager.AcquireMicrophone(new MicrophoneProperties(0, new WaveInCapabilities()));
                        manager.MicrophoneAcquired.UpdateProperties(CompressionTypesSupportedType.a_law, SampleRatesSupportedType.eightK);
                        manager.SaveOptionSettings();

                        manager.AcquireMicrophone(new MicrophoneProperties(0, new WaveInCapabilities()));
                        Assert.Equal(CompressionTypesSupportedType.PCM, manager.MicrophoneAcquired.CompressionType);
                        manager.LoadOptionSettings();
                        Assert.Equal(CompressionTypesSupportedType.a_law, manager.MicrophoneAcquired.CompressionType);
                        Assert.Equal(SampleRatesSupportedType.eightK, manager.MicrophoneAcquired.SampleRate);
                    }
                    finally
                    {
                        manager.AcquireMicrophone(null);
                        global::NAudio.DataManager.Instance.Reset();
                    }
                }
            });
        }
    }
}
