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
        private static IEnumerable<ToolStripMenuItem> all(ToolStripItemCollection items)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (ToolStripMenuItem child in all(item.DropDownItems))
                    yield return child;
            }
        }

        private static ToolStripMenuItem item(Form form, string name)
        {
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
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                    Assert.Equal(0, form.DeviceManager.DeviceCount);
                    item(form, "toolStripMenuItemSystemConnect").PerformClick();
                    Assert.False(form.DeviceManager.Connected);
                    form.WarningOnFormClosingEnabled = false;
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Job: show or hide a toolbar (View > Toolbars): the microphone toolbar's item hides it
        /// and the choice is kept in its setting.
        /// </summary>
        [Fact]
        public void ToolbarsItemHidesTheToolbarAndKeepsTheChoice()
        {
            global::NAudioControls.Properties.Settings settings = global::NAudioControls.Properties.Settings.Default;
            bool visible = settings.SettingMicrophoneToolStripVisible;
            try
            {
                settings.SettingMicrophoneToolStripVisible = true;
                UiThread.Run(() =>
                {
                    using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                    {
                        form.Show();
                        Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                        ToolStripMenuItem mic = item(form, "toolStripMenuItemToolbars").DropDownItems.OfType<ToolStripMenuItem>()
                            .First(i => i.Text == global::CommonControls.StringResourceManager.Instance.Mic);
                        Assert.True(mic.Checked);
                        mic.PerformClick();
                        Assert.False(mic.Checked);
                        Assert.False(settings.SettingMicrophoneToolStripVisible);
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                    }
                });
            }
            finally
            {
                settings.SettingMicrophoneToolStripVisible = visible;
                settings.Save();
            }
        }
    }
}
