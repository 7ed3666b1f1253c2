using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IEvent = global::CommonLibrary.Automation.IEvent;
using IAutomationManager = global::CommonLibrary.Automation.IAutomationManager;
using global::MeldeVo.Forms;
using global::MeldeVo.UserControls;
using global::ObneVex.Devices;
using Xunit;
using UiThread = global::GalteRex.Tests.CommonControls.UiThread;

namespace GalteRex.Tests.MeldeVo
{
    /// <summary>
    /// The automation editor (menu "Automation"): the manager form as the main window opens it,
    /// over the group manager's automation manager.
    /// </summary>
    [Collection("CommonControls UI")]
    public class AutomationEditorTests
    {
        /// <summary>
        /// Job: edit automation events: add an event through the event form, see it listed, export
        /// the list to a text file, clear it and import the file back.
        /// </summary>
        [Fact]
        public void AddedEventIsListedExportedAndImportedBack()
        {
            // A folder of its own: the file dialogs read it while they are up.
            string folder = Path.Combine(Path.GetTempPath(), "automation-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(folder, "events.txt");
            Directory.CreateDirectory(folder);
            try
            {
                UiThread.Run(() =>
                {
                    TelvotecGroupManager group = new TelvotecGroupManager();
                    IAutomationManager automation = group.AutomationManager;
                    try
                    {
                        using (TelvotecAutomationManagerForm form = (TelvotecAutomationManagerForm)Activator.CreateInstance(typeof(TelvotecAutomationManagerForm)))
                        {
                            form.TelvotecGroupManager = group;
                            form.Show();
                            TelvotecAutomationManagerUserControl control = find<TelvotecAutomationManagerUserControl>(form, "telvotecAutomationManagerUserControl");
                            DataGridView grid = find<DataGridView>(control, "dataGridViewEvents");
                            ToolStripItemCollection tools = find<BindingNavigator>(control, "bindingNavigatorAutomationEvents").Items;

                            // Add: fill in the event form once it is up and accept it.
                            string offeredName = null;
                            answer<TelvotecAutomationEventForm>(dialog =>
                            {
                                offeredName = dialog.EventName;
                                find<TextBox>(dialog, "textBoxTrigger").Text = "Schedule one time at 2027-01-05 10:30:00 ";
                                find<TextBox>(dialog, "textBoxAction").Text = "Stop all audio playback";
                            }, () => tools["bindingNavigatorAddNewItem"].PerformClick());
                            Assert.Equal("Event 1", offeredName);
                            IEvent added = Assert.Single(automation.Events);
                            Assert.Equal("Event 1", added.Name);
                            Assert.True(added.Enabled);
                            Assert.Equal(1, grid.Rows.Count);
                            Assert.Equal("Event 1", grid.Rows[0].Cells["Name"].Value);
                            Assert.Equal(added.Trigger.ToString(), grid.Rows[0].Cells["Trigger"].Value);
                            Assert.Equal(added.Action.ToString(), grid.Rows[0].Cells["Action"].Value);

                            // Export to a text file, one event a line.
                            fileDialog(control, "saveFileDialog", file);
                            answer<Form>(null, () => tools["toolStripButtonExport"].PerformClick());
                            Assert.Equal(new[] { added.Stringify() }, File.ReadAllLines(file));

                            // Clear (answered Yes), then import the file back.
                            answer<global::CommonControls.Forms.MessageDialog>(null, () => tools["toolStripButtonClear"].PerformClick());
                            Assert.Equal(0, automation.EventCount);
                            Assert.Equal(0, grid.Rows.Count);
                            fileDialog(control, "openFileDialog", file);
                            answer<Form>(null, () => tools["toolStripButtonImport"].PerformClick());
                            IEvent imported = Assert.Single(automation.Events);
                            Assert.Equal(added.GetType(), imported.GetType());
                            Assert.Equal(added.ToString(), imported.ToString());
                            Assert.Equal(1, grid.Rows.Count);

                            form.Close();
                        }
                    }
                    finally
                    {
                        group.Dispose();
                    }
                });
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Runs start (which opens a modal dialog) and, once a dialog of type T other than the
        /// starting form is up, fills it (fill may be null) and presses its accept button; it waits
        /// a few ticks first, so a file dialog has read its folder before it closes.
        /// </summary>
        private static void answer<T>(Action<T> fill, Action start) where T : Form
        {
            bool answered = false;
            int seen = 0;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += (sender, e) =>
                {
                    T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal && f.AcceptButton != null && !(f is TelvotecAutomationManagerForm));
                    if (dialog == null || ++seen < 4) return;
                    timer.Stop();
                    if (fill != null) fill(dialog);
                    answered = true;
                    dialog.AcceptButton.PerformClick();
                };
                timer.Start();
                start();
            }
            Assert.True(answered, "no " + typeof(T).Name + " came up");
        }

        private static void fileDialog(Control control, string name, string file)
        {
            FileDialog dialog = (FileDialog)control.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            dialog.InitialDirectory = Path.GetDirectoryName(file);
            dialog.FileName = file;
        }

        private static T find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}
