using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AudioStreamerControls.UserControls.Presets;
using AudioStreamerLibrary.AudioIo;
using CommonLibrary.Utilities;
using GalteRex.Tests.CommonControls;
using Xunit;
using PresetDataManager = AudioStreamerControls.ApplicationDataManager;

namespace GalteRex.Tests.AudioStreamerControls
{
    [Collection("CommonControls UI")]
    public class PresetHotkeyTests
    {
        private static void key(int message, Keys keyCode, Control target)
        {
            // As the message loop hands a typed key to the program's input event manager.
            Message m = Message.Create(target.Handle, message, (IntPtr)(int)keyCode, IntPtr.Zero);
            ((IMessageFilter)InputEventManager.Instance).PreFilterMessage(ref m);
        }

        /// <summary>
        /// Job: the presets' hotkeys. The microphone preset panel opens with the saved preset, a key
        /// typed in its hotkey box reaches it through the input event manager as a HotkeyChanged
        /// event with the new and the last hotkey, and the edited preset reads as changed.
        /// </summary>
        [Fact]
        public void TypedKey_ReachesMicrophonePresetAsHotkey()
        {
            using (PresetSettings settings = new PresetSettings())
            {
                PresetDataManager manager = settings.Manager;
                AudioPresetType mic = new AudioPresetType("Talk", string.Empty, 55, true, true, -1, true, "M", true, string.Empty);
                manager.SaveAudioPresets(new List<AudioPresetType>(), manager.AlertPreset, mic);
                manager.LoadAudioPresets();

                UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (PresetConfigureToolStripButtonMicrophone preset = new PresetConfigureToolStripButtonMicrophone())
                    {
                        TextBox elsewhere = new TextBox();
                        form.Controls.Add(elsewhere);
                        form.Controls.Add(preset);
                        form.Show();
                        Assert.Equal("M", preset.Hotkey);
                        Assert.Equal(55m, preset.Volume);
                        Assert.False(preset.CheckForPresetChange());

                        List<HotkeyEventArgs> changes = new List<HotkeyEventArgs>();
                        preset.HotkeyChanged += (sender, e) => changes.Add((HotkeyEventArgs)e);
                        TextBox hotkeyBox = (TextBox)preset.Controls.Find("textBoxHotkey", true)[0];
                        hotkeyBox.Visible = true;
                        hotkeyBox.Focus();
                        Assert.True(UiThread.Poll(() => hotkeyBox.Focused));

                        key(0x0100, Keys.K, hotkeyBox);
                        key(0x0101, Keys.K, hotkeyBox);

                        HotkeyEventArgs change = Assert.Single(changes);
                        Assert.Equal("K", change.Hotkey);
                        Assert.Equal("M", change.LastHotkey);

                        // The subscriber takes the new key; the preset now differs from the saved one.
                        preset.Hotkey = change.Hotkey;
                        Assert.True(preset.CheckForPresetChange());
                        Assert.Equal("K", preset.ToPreset().Hotkey);

                        // Keys typed elsewhere are not taken as a hotkey.
                        elsewhere.Focus();
                        Assert.True(UiThread.Poll(() => !hotkeyBox.Focused));
                        key(0x0100, Keys.J, hotkeyBox);
                        key(0x0101, Keys.J, hotkeyBox);
                        Assert.Single(changes);
                    }
                });
            }
        }
    }
}
