/*
 * Drives the main window through its main menu. Each test creates the form on the UI thread and
 * waits until load has made its device manager. It then clicks menu items found by name and checks
 * the manager or the saved settings. Before closing, each test clears the form's closing-warning
 * flag. The two helpers walk the menu strip at any depth, and `item` is also used by other test
 * classes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using global::GalteRex.Tests.CommonControls;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    /// <summary>
    /// The program's main window (as Program.Main creates it) driven from its main menu.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MainWindowMenuTests
    {
        /// <summary>
        /// Yields menu items in pre-order: an item, then everything beneath it, recursing into each
        /// drop-down. Entries that are not menu items, such as separators, are skipped along with
        /// anything under them.
        /// </summary>
        private static IEnumerable<ToolStripMenuItem> all(ToolStripItemCollection items)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (ToolStripMenuItem child in all(item.DropDownItems))
                    yield return child;
            }
        }

        internal static ToolStripMenuItem item(Form form, string name)
        {
            // First throws InvalidOperationException when no item has this name, so a renamed item
            // fails here. With duplicate names, the first in pre-order wins.
            return all(form.MainMenuStrip.Items).First(i => i.Name == name);
        }

        /// <summary>
        /// File > System Connect with no units in the list does nothing.
        /// </summary>
        [Fact]
        public void SystemConnectWithAnEmptyListDoesNothing()
        {
            UiThread.Run(() =>
            {
                using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                {
                    form.Show();
                    // Waits until load has created the device manager, because every later step
                    // goes through it.
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                    Assert.Equal(0, form.DeviceManager.DeviceCount);
                    // With zero units listed, clicking System Connect must leave the manager
                    // unconnected.
                    item(form, "toolStripMenuItemSystemConnect").PerformClick();
                    Assert.False(form.DeviceManager.Connected);
                    form.WarningOnFormClosingEnabled = false;
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Job: show or hide a toolbar (View > Toolbars): the microphone and audio toolbars' items
        /// hide them and the choice is kept in their settings, so the window starts without them.
        /// </summary>
        [Fact]
        public void ToolbarsItemHidesTheToolbarAndKeepsTheChoice()
        {
            // Both settings objects are process-wide defaults. Their current values are kept so
            // that finally can restore and save them.
            global::NAudioControls.Properties.Settings mic = global::NAudioControls.Properties.Settings.Default;
            global::MeldeVo.Properties.Settings audio = global::MeldeVo.Properties.Settings.Default;
            bool micVisible = mic.SettingMicrophoneToolStripVisible;
            bool audioVisible = audio.SettingTelvotecAudioToolStripVisible;
            try
            {
                mic.SettingMicrophoneToolStripVisible = true;
                audio.SettingTelvotecAudioToolStripVisible = true;
                // The window is opened twice. The first pass starts with both toolbars shown and
                // clicks each one off. The second pass is a new form that must read the saved
                // false values and come up with both toolbars unchecked and hidden.
                foreach (bool restarted in new[] { false, true })
                {
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            // Each Toolbars item's Tag holds the toolbar it controls; filtering on
                            // it keeps only the microphone and audio toolbars, and exactly two
                            // must match.
                            ToolStripMenuItem[] items = item(form, "toolStripMenuItemToolbars").DropDownItems.OfType<ToolStripMenuItem>()
                                .Where(i => i.Tag is global::NAudioControls.ToolStrips.MicrophoneToolStrip || i.Tag is global::MeldeVo.ToolStrips.TelvotecAudioToolStrip).ToArray();
                            Assert.Equal(2, items.Length);
                            foreach (ToolStripMenuItem toolbar in items)
                            {
                                Assert.Equal(!restarted, toolbar.Checked);
                                Assert.Equal(!restarted, ((ToolStrip)toolbar.Tag).Visible);
                                if (!restarted)
                                    toolbar.PerformClick();
                                // Either way the item ends unchecked: after the click on the first
                                // pass, and as loaded on the second.
                                Assert.False(toolbar.Checked);
                            }
                            // Clicking must have written false into both settings objects,
                            // overwriting the true set above; the second pass checks they stay
                            // false.
                            Assert.False(mic.SettingMicrophoneToolStripVisible);
                            Assert.False(audio.SettingTelvotecAudioToolStripVisible);
                            form.WarningOnFormClosingEnabled = false;
                            form.Close();
                        }
                    });
                }
            }
            finally
            {
                mic.SettingMicrophoneToolStripVisible = micVisible;
                mic.Save();
                audio.SettingTelvotecAudioToolStripVisible = audioVisible;
                audio.Save();
            }
        }
    }
}
