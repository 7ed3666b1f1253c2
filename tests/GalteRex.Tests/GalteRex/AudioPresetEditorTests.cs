using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AudioStreamerControls.UserControls.Presets;
using global::GalteRex.Tests.AudioStreamerControls;
using global::GalteRex.Tests.AudioStreamerLibrary;
using global::GalteRex.Tests.CommonControls;
using global::MeldeVo.Forms;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    [Collection("CommonControls UI")]
    public class AudioPresetEditorTests
    {
        private static bool inside(Control outer, Control inner)
        {
            Rectangle shown = outer.RectangleToClient(inner.RectangleToScreen(inner.ClientRectangle));
            return outer.ClientRectangle.Contains(shown);
        }

        /// <summary>
        /// Job: the main window starts with two saved presets: the audio toolbar, which shows a
        /// button for each, keeps a place of its own in the tool strip rows (over no other strip).
        /// </summary>
        [Fact]
        public void AudioToolbarKeepsItsRowWithSavedPresets()
        {
            string wave = TestAudio.WriteTone(0.2);
            try
            {
                using (PresetSettings settings = new PresetSettings())
                {
                    settings.Manager.SaveAudioPresets(new System.Collections.Generic.List<global::AudioStreamerLibrary.AudioIo.AudioPresetType>
                    {
                        new global::AudioStreamerLibrary.AudioIo.AudioPresetType("Evacuate", wave, 70, false, true, 0, true, "E", true, string.Empty),
                        new global::AudioStreamerLibrary.AudioIo.AudioPresetType("Drill", wave, 70, false, true, 1, true, "D", true, string.Empty),
                    }, settings.Manager.AlertPreset, settings.Manager.MicrophonePreset);
                    // The toolbars unplaced (as the program resets them), so they take their default rows.
                    Point unplaced = global::CommonControls.Forms.FormBase.PointZero;
                    global::MeldeVo.Properties.Settings meldeVo = global::MeldeVo.Properties.Settings.Default;
                    meldeVo.SettingTelvotecPanTiltToolStripLocation = meldeVo.SettingTelvotecVideoToolStripLocation = meldeVo.SettingTelvotecSpotlightToolStripLocation = unplaced;
                    meldeVo.SettingTelvotecLaserToolStripLocation = meldeVo.SettingTelvotecAudioToolStripLocation = unplaced;
                    global::NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation = unplaced;
                    global::CommonControls.Properties.Settings.Default.SettingToolStripDeviceLocation = unplaced;
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            ToolStrip audio = (ToolStrip)form.Controls.Find("telvotecAudioToolStrip", true)[0];
                            Assert.Equal(2, audio.Items.Cast<ToolStripItem>().Count(item => item.Name.StartsWith("toolStripButtonPreset")));
                            // The window system reports the strip's place after it shows.
                            UiThread.Poll(() => false, 2);
                            foreach (ToolStrip other in audio.Parent.Controls.OfType<ToolStrip>().Where(strip => strip != audio && strip.Visible))
                            {
                                Assert.False(audio.Bounds.IntersectsWith(other.Bounds), "audio toolbar at " + audio.Bounds + " over " + other.Name + " at " + other.Bounds);
                            }

                            form.WarningOnFormClosingEnabled = false;
                            form.Close();
                        }
                    });
                }
            }
            finally
            {
                File.Delete(wave);
            }
        }

        /// <summary>
        /// Job: edit the preset list from the audio toolbar of the main window: the editor opens
        /// with OK and Cancel in sight, Add puts in two presets (an entry with no file keeps OK
        /// off), Remove takes the first out, and after OK the toolbar shows the one left, saved
        /// with its name, file and hotkey.
        /// </summary>
        [Fact]
        public void ToolbarEditorAddsAndRemovesPresets()
        {
            string wave = TestAudio.WriteTone(0.2);
            try
            {
                using (PresetSettings settings = new PresetSettings())
                {
                    settings.Manager.SaveAudioPresets(new System.Collections.Generic.List<global::AudioStreamerLibrary.AudioIo.AudioPresetType>(),
                        settings.Manager.AlertPreset, settings.Manager.MicrophonePreset);
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        using (Timer timer = new Timer())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            ToolStrip strip = (ToolStrip)form.Controls.Find("telvotecAudioToolStrip", true)[0];

                            Exception failure = null;
                            timer.Interval = 200;
                            timer.Tick += (sender, e) =>
                            {
                                timer.Stop();
                                FormAudioPresetListManager dialog = Application.OpenForms.OfType<FormAudioPresetListManager>().Single();
                                try
                                {
                                    PresetListManagerUserControl list = (PresetListManagerUserControl)dialog.Controls.Find("presetListManagerUserControl", true)[0];
                                    Assert.True(inside(dialog, list.ButtonOK) && inside(dialog, list.ButtonCancel), "OK/Cancel outside the dialog");

                                    list.ButtonAddPreset.PerformClick();
                                    list.ButtonAddPreset.PerformClick();
                                    Assert.Equal(2, list.PresetEntries.Count);
                                    Assert.False(list.ButtonOK.Enabled, "entries with no file taken");
                                    string[] names = { "Evacuate", "Drill" };
                                    for (int i = 0; i < 2; i++)
                                    {
                                        PresetConfigureToolStripButton preset = list.PresetEntries[i].PresetConfigure;
                                        preset.PresetName = names[i];
                                        preset.Hotkey = names[i].Substring(0, 1);
                                        preset.FilePath = wave;
                                        Assert.True(preset.ShowButton);
                                        Assert.True(inside(dialog, list.PresetEntries[i]), "entry " + i + " not shown");
                                    }
                                    Assert.True(list.ButtonOK.Enabled);

                                    list.PresetEntries[0].Selected = true;
                                    list.ButtonRemovePreset.PerformClick();
                                    Assert.Equal("Drill", list.PresetEntries.Single().PresetConfigure.PresetName);
                                    list.ButtonOK.PerformClick();
                                }
                                catch (Exception exception)
                                {
                                    failure = exception;
                                    dialog.Close();
                                }
                            };
                            timer.Start();
                            strip.Items["toolStripButtonModifyPresets"].PerformClick();
                            if (failure != null)
                            {
                                throw new Exception("editor", failure);
                            }

                            global::AudioStreamerLibrary.AudioIo.AudioPresetType saved = settings.Manager.AudioPresets.Single();
                            Assert.Equal("Drill", saved.Name);
                            Assert.Equal(wave, saved.FilePath);
                            Assert.Equal("D", saved.Hotkey);
                            ToolStripItem button = strip.Items.Cast<ToolStripItem>().Single(item => item.Name.StartsWith("toolStripButtonPreset"));
                            Assert.Equal("Drill", button.Text);

                            // In group routing its hotkey plays it on the group streamer (here to a speaker stand-in).
                            form.RoutingScheme = global::CommonLibrary.Devices.RoutingSchemeType.TelvotecGroup;
                            using (global::Stubs.AudioStreamerLibrary.BarixStreamerSimulator speaker = new global::Stubs.AudioStreamerLibrary.BarixStreamerSimulator())
                            {
                                global::ObneVex.Devices.TelvotecGroupManager group = (global::ObneVex.Devices.TelvotecGroupManager)form.DeviceManager;
                                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                                group.AudioUnicaster.RemotePort = speaker.ControlPort;
                                group.AudioUnicaster.AddEndPoint(new global::CommonLibrary.BaseTypes.NetworkDeviceEndPoint("127.0.0.1", speaker.RtpPort));
                                group.AudioUnicaster.Connect();
                                typeof(global::CommonControls.Forms.DeviceFormMain).GetMethod("HandleKeyUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                                    .Invoke(form, new object[] { new KeyEventArgs(Keys.D) });
                                Assert.True(UiThread.Poll(() => speaker.RtpPacketCount > 0, 10), "the hotkey played nothing");
                                group.AudioUnicaster.Stop();
                                group.AudioUnicaster.Close("test done");
                            }

                            form.WarningOnFormClosingEnabled = false;
                            form.Close();
                        }
                    });
                }
            }
            finally
            {
                File.Delete(wave);
            }
        }
    }
}
