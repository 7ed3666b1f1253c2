using System;
using System.Reflection;
using System.Windows.Forms;
using GalteRex.Tests.CommonControls;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using NAudioControls.UserControls.AudioIo;
using Xunit;

namespace GalteRex.Tests.NAudioControls
{
    [Collection("Audio input manager")]
    public class AudioInputSettingsTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Job: pick the audio input and set its recording level on the audio input settings page.
        /// With no sound card there is no input to pick and the page is off; its level meter shows
        /// the input manager's maximum (a recorded peak of -0.5 shows as 50).
        /// </summary>
        [Fact]
        public void AudioInputSettings_NoSoundCard_NoInputAndTheMeterFollowsTheManager()
        {
            UiThread.Run(() =>
            {
                AudioInputDeviceManager manager = AudioInputDeviceManager.Instance;
                using (Form form = new Form())
                {
                    UserControlAudioInputSettings settings = new UserControlAudioInputSettings();
                    form.Controls.Add(settings);
                    form.Show();
                    settings.LoadOptionSettings();

                    Assert.Empty(manager.AudioDeviceList);
                    Assert.Equal(-1, manager.AudioDeviceAcquiredIndex);
                    Assert.False(settings.Enabled);
                    Assert.Equal(0, Field<ComboBox>(settings, "comboBoxAudioInput").Items.Count);

                    UserControlAudioDeviceLevel level = Field<UserControlAudioDeviceLevel>(settings, "userControlAudioDeviceLevel");
                    byte[] buffer = new byte[2 * ((int)manager.SampleRate / 10)];
                    BitConverter.GetBytes((short)-16384).CopyTo(buffer, 200);
                    BitConverter.GetBytes((short)8192).CopyTo(buffer, 400);
                    typeof(AudioInputDeviceManager).GetMethod("waveIn_DataAvailable", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(manager, new object[] { null, new WaveInEventArgs(buffer, buffer.Length) });
                    Assert.Equal(50, Field<ProgressBar>(level, "progressBarLevel").Value);
                }
            });
        }
    }
}
