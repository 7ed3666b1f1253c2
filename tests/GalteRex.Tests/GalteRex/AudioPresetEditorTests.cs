/*
 * UI tests for the main window's audio toolbar, run on a shared UI thread. Each test writes a
 * temporary tone WAV and saves presets through a disposable PresetSettings scope. It then opens
 * the main window, waits for its device manager and works the toolbar, checking toolbar layout,
 * preset buttons, saved presets or RTP packet counts on Barix streamer simulators. The preset
 * editor opens from a toolbar click that does not return until the editor closes, so that test
 * drives the editor from a WinForms timer tick. Every test deletes its WAV in a finally block. The
 * last test also puts back the shared audio file list it changes.
 */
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
    /// <summary>
    /// Being in the same xUnit collection as the other UI tests keeps these tests from running in
    /// parallel with them.
    /// </summary>
    [Collection("CommonControls UI")]
    public class AudioPresetEditorTests
    {
        /// <summary>
        /// Maps the inner control's client rectangle through screen coordinates into the outer
        /// control's client coordinates. It is true only when the rectangle fits whole: a 75×23
        /// button at x 280 in a 300-wide client area reaches 355 and gives false.
        /// </summary>
        private static bool inside(Control outer, Control inner)
        {
            Rectangle shown = outer.RectangleToClient(inner.RectangleToScreen(inner.ClientRectangle));
            return outer.ClientRectangle.Contains(shown);
        }

        /// <summary>
        /// The toolbars unplaced (as the program resets them), so they take their default rows.
        /// </summary>
        internal static void UnplaceToolbars()
        {
            // PointZero is the location meaning "not placed". The chained assignments give it to
            // every saved toolbar location.
            Point unplaced = global::CommonControls.Forms.FormBase.PointZero;
            global::MeldeVo.Properties.Settings meldeVo = global::MeldeVo.Properties.Settings.Default;
            meldeVo.SettingTelvotecPanTiltToolStripLocation = meldeVo.SettingTelvotecVideoToolStripLocation = meldeVo.SettingTelvotecSpotlightToolStripLocation = unplaced;
            meldeVo.SettingTelvotecLaserToolStripLocation = meldeVo.SettingTelvotecAudioToolStripLocation = unplaced;
            global::NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation = unplaced;
            global::CommonControls.Properties.Settings.Default.SettingToolStripDeviceLocation = unplaced;
        }

        /// <summary>
        /// Job: the main window starts with two saved presets: the audio toolbar, which shows a
        /// button for each, keeps a place of its own in the tool strip rows (over no other strip).
        /// </summary>
        [Fact]
        public void AudioToolbarKeepsItsRowWithSavedPresets()
        {
            // A 0.2-second tone is enough here, because the file only has to exist for the
            // presets.
            string wave = TestAudio.WriteTone(0.2);
            try
            {
                using (PresetSettings settings = new PresetSettings())
                {
                    // The two presets differ only in name, the sixth argument (0 and 1) and
                    // hotkey. The alert and microphone presets are saved back unchanged.
                    settings.Manager.SaveAudioPresets(new System.Collections.Generic.List<global::AudioStreamerLibrary.AudioIo.AudioPresetType>
                    {
                        new global::AudioStreamerLibrary.AudioIo.AudioPresetType("Evacuate", wave, 70, false, true, 0, true, "E", true, string.Empty),
                        new global::AudioStreamerLibrary.AudioIo.AudioPresetType("Drill", wave, 70, false, true, 1, true, "D", true, string.Empty),
                    }, settings.Manager.AlertPreset, settings.Manager.MicrophonePreset);
                    // This has to run before the window is created, so the window reads unplaced
                    // locations and puts each toolbar in its default row.
                    UnplaceToolbars();
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            ToolStrip audio = (ToolStrip)form.Controls.Find("telvotecAudioToolStrip", true)[0];
                            // Preset buttons are found by name prefix, and there should be one for
                            // each saved preset.
                            Assert.Equal(2, audio.Items.Cast<ToolStripItem>().Count(item => item.Name.StartsWith("toolStripButtonPreset")));
                            // The window system reports the strip's place after it shows.
                            UiThread.Poll(() => false, 2);
                            // Only visible strips in the same parent are compared, because hidden
                            // strips take no room in the rows.
                            foreach (ToolStrip other in audio.Parent.Controls.OfType<ToolStrip>().Where(strip => strip != audio && strip.Visible))
                            {
                                Assert.False(audio.Bounds.IntersectsWith(other.Bounds), "audio toolbar at " + audio.Bounds + " over " + other.Name + " at " + other.Bounds);
                            }

                            // Turning the closing warning off lets Close finish without asking
                            // anything.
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
                    // An empty list means the editor starts with no entries.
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
                            // The WinForms timer ticks on the UI thread while the toolbar click is
                            // still inside the editor's message loop. That is how this handler
                            // reaches the open editor.
                            timer.Tick += (sender, e) =>
                            {
                                // Stopping the timer first makes the handler run only once.
                                timer.Stop();
                                // Single throws unless exactly one editor is open.
                                FormAudioPresetListManager dialog = Application.OpenForms.OfType<FormAudioPresetListManager>().Single();
                                try
                                {
                                    PresetListManagerUserControl list = (PresetListManagerUserControl)dialog.Controls.Find("presetListManagerUserControl", true)[0];
                                    Assert.True(inside(dialog, list.ButtonOK) && inside(dialog, list.ButtonCancel), "OK/Cancel outside the dialog");

                                    list.ButtonAddPreset.PerformClick();
                                    list.ButtonAddPreset.PerformClick();
                                    Assert.Equal(2, list.PresetEntries.Count);
                                    // New entries have no file yet, so OK has to stay disabled.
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

                                    // With the first entry selected, Remove must leave only
                                    // "Drill".
                                    list.PresetEntries[0].Selected = true;
                                    list.ButtonRemovePreset.PerformClick();
                                    Assert.Equal("Drill", list.PresetEntries.Single().PresetConfigure.PresetName);
                                    // OK closes the editor and saves the list, which lets the
                                    // toolbar click return.
                                    list.ButtonOK.PerformClick();
                                }
                                catch (Exception exception)
                                {
                                    // The failure is kept and the editor closed, so the click
                                    // returns and the failure can be rethrown on the test's own
                                    // path.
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

                            // Single also proves that exactly one preset was saved.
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
                                // In group routing the window's device manager is a group manager,
                                // and its unicaster is pointed at the speaker simulator's control
                                // and RTP ports.
                                global::ObneVex.Devices.TelvotecGroupManager group = (global::ObneVex.Devices.TelvotecGroupManager)form.DeviceManager;
                                group.AudioUnicaster.RemoteIpAddress = "127.0.0.1";
                                group.AudioUnicaster.RemotePort = speaker.ControlPort;
                                group.AudioUnicaster.AddEndPoint(new global::CommonLibrary.BaseTypes.NetworkDeviceEndPoint("127.0.0.1", speaker.RtpPort));
                                group.AudioUnicaster.Connect();
                                // HandleKeyUp is non-public on the base form, so it is called
                                // through reflection. Keys.D matches the hotkey "D" saved for
                                // Drill.
                                typeof(global::CommonControls.Forms.DeviceFormMain).GetMethod("HandleKeyUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                                    .Invoke(form, new object[] { new KeyEventArgs(Keys.D) });
                                Assert.True(UiThread.Poll(() => speaker.RtpPacketCount > 0, 10), "the hotkey played nothing");
                                // The unicaster is stopped before it is closed.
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

        /// <summary>
        /// Job: in individual routing the audio toolbar plays on the selected unit's speaker
        /// alone: with two Barix units in the list, a preset button and Play on a listed WAV file
        /// each send RTP to the selected unit's speaker (none to the other), and Stop ends it.
        /// </summary>
        [Fact]
        public void ToolbarPlaysOnTheSelectedSpeakerOnly()
        {
            // A 10-second tone keeps playing long enough for packets to be counted, so Stop is
            // what ends it, not the end of the file.
            string wave = TestAudio.WriteTone(10);
            // The shared, persisted file list is captured here so the finally block can put it
            // back.
            System.Collections.Specialized.StringCollection savedFiles = global::AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles;
            try
            {
                using (PresetSettings settings = new PresetSettings())
                using (global::Stubs.AudioStreamerLibrary.BarixStreamerSimulator speakerA = new global::Stubs.AudioStreamerLibrary.BarixStreamerSimulator())
                using (global::Stubs.AudioStreamerLibrary.BarixStreamerSimulator speakerB = new global::Stubs.AudioStreamerLibrary.BarixStreamerSimulator())
                {
                    settings.Manager.SaveAudioPresets(new System.Collections.Generic.List<global::AudioStreamerLibrary.AudioIo.AudioPresetType>
                    {
                        new global::AudioStreamerLibrary.AudioIo.AudioPresetType("Evacuate", wave, 70, false, true, 0, true, "E", true, string.Empty),
                    }, settings.Manager.AlertPreset, settings.Manager.MicrophonePreset);
                    // As the toolbar's browse entry saves a chosen file.
                    global::AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles = new System.Collections.Specialized.StringCollection { wave };
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            global::ObneVex.Devices.TelvotecDevice[] units = new global::ObneVex.Devices.TelvotecDevice[2];
                            global::Stubs.AudioStreamerLibrary.BarixStreamerSimulator[] speakers = { speakerA, speakerB };
                            for (int i = 0; i < 2; i++)
                            {
                                units[i] = new global::ObneVex.Devices.TelvotecDevice(global::ObneVex.Devices.TelvotecDeviceTypes.Custom) { DeviceName = "unit" + i, RemoteIpAddress = "127.0.0.1" };
                                units[i].AddDevice(global::ObneVex.Devices.DeviceTypes.Barix_Exstreamer_Audio_Streamer);
                                global::AudioStreamerLibrary.Devices.BarixStreamingDevice streamer = (global::AudioStreamerLibrary.Devices.BarixStreamingDevice)units[i].AudioStreamer;
                                streamer.RemotePort = speakers[i].RtpPort;
                                streamer.ControlPort = speakers[i].ControlPort;
                                form.DeviceManager.AddDevice(units[i]);
                                units[i].Connect();
                            }
                            try
                            {
                                Assert.True(UiThread.Poll(() => units[0].AudioStreamerConnected && units[1].AudioStreamerConnected, 10), "streamers not connected");
                                // Selecting a unit is expected to switch the window to Unicast
                                // routing.
                                form.SelectedDevice = units[0];
                                Assert.Equal(global::CommonLibrary.Devices.RoutingSchemeType.Unicast, form.RoutingScheme);
                                ToolStrip strip = (ToolStrip)form.Controls.Find("telvotecAudioToolStrip", true)[0];
                                ToolStripItem preset = strip.Items.Cast<ToolStripItem>().Single(item => item.Name.StartsWith("toolStripButtonPreset"));
                                Assert.True(UiThread.Poll(() => preset.Enabled), "preset button disabled");
                                preset.PerformClick();
                                // More than 5 packets counts as real playback. The count at Stop
                                // becomes the baseline for the next check.
                                Assert.True(UiThread.Poll(() => speakerA.RtpPacketCount > 5, 10), "the preset played nothing");
                                strip.Items["toolStripButtonStop"].PerformClick();
                                Assert.True(UiThread.Poll(() => units[0].AudioStreamer.AudioStreamState == global::AudioStreamerLibrary.AudioIo.AudioStateType.Stopped, 2), "the preset did not stop");
                                int stopped = speakerA.RtpPacketCount;

                                // The combo box picks up the file from the audio file list set
                                // above.
                                Assert.Equal(wave, ((global::CommonControls.Components.ToolStripControlHosts.ToolStripControlHostComboBox)strip.Items["comboBoxAudioFile"]).SelectedItem);
                                strip.Items["toolStripButtonPlay"].PerformClick();
                                Assert.True(UiThread.Poll(() => speakerA.RtpPacketCount > stopped + 5, 10), "the file played nothing");
                                strip.Items["toolStripButtonStop"].PerformClick();
                                Assert.True(UiThread.Poll(() => units[0].AudioStreamer.AudioStreamState == global::AudioStreamerLibrary.AudioIo.AudioStateType.Stopped, 2), "the file did not stop");
                                stopped = speakerA.RtpPacketCount;
                                // After one more wait, at most 2 more packets may arrive, allowing
                                // for packets already in flight at Stop.
                                UiThread.Poll(() => false, 1);
                                Assert.True(speakerA.RtpPacketCount < stopped + 3, "the stream went on after Stop");
                                // The other unit's speaker must not have received a single packet
                                // over the whole test.
                                Assert.Equal(0, speakerB.RtpPacketCount);
                            }
                            finally
                            {
                                // The selection is cleared before both units are removed, closed
                                // and disposed.
                                form.SelectedDevice = null;
                                form.DeviceManager.RemoveDevice(new System.Collections.Generic.List<int> { 0, 1 });
                                foreach (global::ObneVex.Devices.TelvotecDevice unit in units)
                                {
                                    unit.Close("test done");
                                    unit.Dispose();
                                }
                                form.WarningOnFormClosingEnabled = false;
                                form.Close();
                            }
                        }
                    });
                }
            }
            finally
            {
                // The original list is put back and saved, so later runs see the persisted
                // settings as they were.
                global::AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles = savedFiles;
                global::AudioStreamerLibrary.DataManager.Instance.Save();
                File.Delete(wave);
            }
        }
    }
}
