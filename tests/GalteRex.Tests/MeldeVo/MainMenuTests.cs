/*
 * Tests that the main menu strip, placed in a stubbed main window, routes item clicks to the
 * window's overridable hooks, and that a registered toolbar gets a checkable item that toggles it.
 * The stub window logs every hook call as a string, so the test compares the logged sequence with
 * the expected one. The order matters: the test shows the window, registers the toolbar and clears
 * the log, then clicks, toggles, removes the toolbar and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using global::CommonControls.Forms;
using global::MeldeVo.MenuStrips;
using Xunit;
using UiThread = global::GalteRex.Tests.CommonControls.UiThread;

namespace GalteRex.Tests.MeldeVo
{
    /// <summary>
    /// The Telvotec main menu in a main window: its items reach the window's Show* methods, and
    /// View > Toolbars shows and hides the toolbars it was given.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MainMenuTests
    {
        /// <summary>
        /// Its overrides do not call the base methods, so each hook only appends a name to Calls
        /// and the test can compare the whole sequence.
        /// </summary>
        private sealed class FormMain : DeviceFormMain
        {
            public readonly List<string> Calls = new List<string>();
            public readonly TelvotecMenuStripMain Menu = new TelvotecMenuStripMain();
            public readonly ToolStrip Toolbar = new ToolStrip();

            public FormMain()
            {
                // The text "Audio" is also the text of the menu item that the toolbar gets, which
                // is how the test finds that item and checks later that it is gone.
                Toolbar.Text = "Audio";
                AddControl(Toolbar);
                AddControl(Menu);
                // With Manual, the form is placed at its Location property and not at a position
                // that Windows picks.
                StartPosition = FormStartPosition.Manual;
            }

            protected override void ShowAboutBox() { Calls.Add("About"); }
            protected override void ShowStatusDialog() { Calls.Add("Status"); }
            protected override void ShowSystemStatusDialog() { Calls.Add("SystemStatus"); }
            protected override void ShowToolsDialog() { Calls.Add("Tools"); }
            protected override void ShowAutomationDialog() { Calls.Add("Automation"); }
            /// <summary>
            /// The sender is the toolbar's menu item. Its Checked state is logged after the toggle,
            /// which gives the entries "Visible False" and "Visible True". The cast throws if any
            /// other kind of sender arrives.
            /// </summary>
            protected override void DeviceMenuStripMain_ToolStripItemVisibleChanged(object sender, EventArgs e) { Calls.Add("Visible " + ((ToolStripMenuItem)sender).Checked); }
        }

        private static ToolStripMenuItem Item(MenuStrip menu, string text)
        {
            // Matches on Name or on Text. First throws InvalidOperationException when no item
            // matches, which fails the test.
            return All(menu.Items).First(i => i.Name == text || i.Text == text);
        }

        private static IEnumerable<ToolStripMenuItem> All(ToolStripItemCollection items)
        {
            // Walks the items depth-first, each parent before its children. Items that are not
            // ToolStripMenuItem, such as separators, are skipped, and their drop-downs are not
            // searched.
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (ToolStripMenuItem child in All(item.DropDownItems))
                    yield return child;
            }
        }

        [Fact]
        public void ItemsReachTheWindowAndToggleToolbars()
        {
            UiThread.Run(() =>
            {
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    form.Menu.AddToolbar(form.Toolbar);
                    // Clears the log so that calls raised by Show or AddToolbar do not enter the
                    // sequence compared below.
                    form.Calls.Clear();

                    foreach (string name in new[] { "toolStripMenuItemAbout", "toolStripMenuItemStatus", "toolStripMenuItemSystemStatus", "toolStripMenuItemDeviceTools", "toolStripMenuItemAutomation" })
                        Item(form.Menu, name).PerformClick();
                    Assert.Equal(new[] { "About", "Status", "SystemStatus", "Tools", "Automation" }, form.Calls.ToArray());

                    // The program hides Power and Automation until they apply.
                    form.Menu.ToolStripMenuItemPowerVisible = false;
                    // Checks Available rather than Visible. A ToolStripItem reports Visible as
                    // false whenever its drop-down is closed, so only Available reflects the
                    // item's own setting.
                    Assert.False(Item(form.Menu, "toolStripMenuItemPower").Available);

                    form.Calls.Clear();
                    ToolStripMenuItem audio = Item(form.Menu, "Audio");
                    Assert.True(audio.Checked);
                    audio.PerformClick();
                    Assert.False(form.Toolbar.Visible);
                    Assert.False(audio.Checked);
                    audio.PerformClick();
                    Assert.True(form.Toolbar.Visible);
                    // Two clicks give two entries, each carrying the Checked state after its
                    // toggle: off, then on.
                    Assert.Equal(new[] { "Visible False", "Visible True" }, form.Calls.ToArray());

                    form.Menu.RemoveToolbar(form.Toolbar);
                    Assert.DoesNotContain(All(form.Menu.Items), i => i.Text == "Audio");
                    form.Restarting = true;
                    form.Close();
                }
            });
        }
    }
}
