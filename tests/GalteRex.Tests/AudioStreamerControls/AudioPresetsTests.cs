using System;
using System.Collections.Generic;
using System.IO;
using AudioStreamerLibrary.AudioIo;
using Xunit;
using PresetDataManager = AudioStreamerControls.ApplicationDataManager;

namespace GalteRex.Tests.AudioStreamerControls
{
    [Collection("CommonControls UI")]
    public class AudioPresetsTests
    {
        /// <summary>
        /// Job: audio presets are saved, loaded and edited through the presets' ApplicationDataManager
        /// (the program's preferences store): the preset list, the alert and the microphone preset come
        /// back as saved (every setting of a preset survives its JSON form), an edit is seen as a change
        /// and saved over the old one, and a preset whose file is gone loads without its button.
        /// </summary>
        [Fact]
        public void Presets_SaveLoadEdit_ThroughApplicationDataManager()
        {
            string wave = Path.Combine(Path.GetTempPath(), "galterex_" + Guid.NewGuid().ToString("N") + ".wav");
            File.WriteAllBytes(wave, new byte[44]);
            try
            {
                using (PresetSettings settings = new PresetSettings())
                {
                    PresetDataManager manager = settings.Manager;
                    Assert.NotNull(manager);

                    List<AudioPresetType> presets = new List<AudioPresetType>
                    {
                        new AudioPresetType("Evacuate", wave, 80, true, true, 0, true, "F5", false, "siren"),
                        new AudioPresetType("Gone", wave + ".missing", 40, false, true, 1, false, "F6", true, string.Empty),
                    };
                    AudioPresetType alert = new AudioPresetType("Alarm", wave, 65, true, true, -1, false, "F9", true, string.Empty);
                    AudioPresetType mic = new AudioPresetType("Talk", string.Empty, 55, true, false, -1, true, "F10", false, string.Empty);

                    manager.SaveAudioPresets(presets, alert, mic);
                    manager.LoadAudioPresets();

                    Assert.Equal(2, manager.AudioPresets.Count);
                    // Every setting survives the preset's JSON form, the hotkey included.
                    Assert.Equal(presets[0], manager.AudioPresets[0]);
                    Assert.Equal("Evacuate", manager.AudioPresets[0].Name);
                    Assert.Equal(80, manager.AudioPresets[0].Volume);
                    Assert.Equal("F5", manager.AudioPresets[0].Hotkey);
                    Assert.True(manager.AudioPresets[0].ShowButton);
                    Assert.False(manager.AudioPresets[1].ShowButton);
                    Assert.Equal("Alarm", manager.AlertPreset.Name);
                    Assert.Equal(wave, manager.AlertPreset.FilePath);
                    Assert.Equal(65, manager.AlertPreset.Volume);
                    Assert.Equal("F9", manager.AlertPreset.Hotkey);
                    Assert.Equal("Talk", manager.MicrophonePreset.Name);
                    Assert.Equal(55, manager.MicrophonePreset.Volume);
                    Assert.Equal("F10", manager.MicrophonePreset.Hotkey);

                    List<AudioPresetType> edited = new List<AudioPresetType>(manager.AudioPresets);
                    Assert.False(manager.CheckForAudioPresetsChange(edited, manager.AlertPreset, manager.MicrophonePreset));
                    edited[0] = new AudioPresetType("Evacuate now", wave, 30, true, true, 0, true, "F5", false, string.Empty);
                    Assert.True(manager.CheckForAudioPresetsChange(edited, manager.AlertPreset, manager.MicrophonePreset));

                    manager.SaveAudioPresets(edited, manager.AlertPreset, manager.MicrophonePreset);
                    manager.LoadAudioPresets();
                    Assert.Equal("Evacuate now", manager.AudioPresets[0].Name);
                    Assert.Equal(30, manager.AudioPresets[0].Volume);
                    Assert.Equal(65, manager.AlertPreset.Volume);
                }
            }
            finally
            {
                File.Delete(wave);
            }
        }

        /// <summary>
        /// A preset without a file: the first one is kept with the "Enter Text" placeholder, a later
        /// one is dropped on save.
        /// </summary>
        [Fact]
        public void Presets_WithoutFile_FirstKeptAsPlaceholderLaterDropped()
        {
            using (PresetSettings settings = new PresetSettings())
            {
                PresetDataManager manager = settings.Manager;

                List<AudioPresetType> presets = new List<AudioPresetType>
                {
                    new AudioPresetType("First", string.Empty, 50, false, false, 0),
                    new AudioPresetType("Second", string.Empty, 60, false, false, 1),
                };
                manager.SaveAudioPresets(presets, manager.AlertPreset, manager.MicrophonePreset);
                manager.LoadAudioPresets();

                Assert.Equal(1, manager.AudioPresets.Count);
                Assert.Equal("First", manager.AudioPresets[0].Name);
                Assert.Equal(AudioPresetType.DEFAULT_AUDIO_PRESET_FILE_PATH, manager.AudioPresets[0].FilePath);
            }
        }
    }
}
