/*
 * Tests the main window's list manager, tools dialog and options dialog on the shared UI thread.
 * ShowDialog blocks until the dialog closes, so each modal dialog is driven from its Shown
 * handler, and the button clicks made there end it. Tests that write a device list use a temporary
 * file with a unique name and delete it in finally. Tests that change persisted settings keep the
 * prior values and write them back and save them in finally, even when an assertion fails.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using global::CommonControls.Forms;
using global::MeldeVo.Forms;
using global::ObneVex.Devices;
using Xunit;
using UiThread = global::GalteRex.Tests.CommonControls.UiThread;

namespace GalteRex.Tests.MeldeVo
{
    /// <summary>
    /// The dialogs the Telvotec main window opens from its menu: the device list manager, the
    /// tools and the options.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MainWindowDialogTests
    {
        private static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all descendants by Name. First throws when no control of type T has that
            // name.
            return root.Controls.Find(name, true).OfType<T>().First();
        }

        [Fact]
        public void ListManagerEditsTheMainWindowsSavedListAndSavesItOnOk()
        {
            // The "N" format gives 32 hex digits without dashes, so each run gets its own file
            // name.
            string file = Path.Combine(Path.GetTempPath(), "meldevo-list-" + Guid.NewGuid().ToString("N") + ".devices.json");
            try
            {
                UiThread.Run(() =>
                {
                    // A separate manager writes a two-device list first, so the main window's
                    // manager starts from a saved file.
                    using (TelvotecDeviceManager saved = new TelvotecDeviceManager())
                    {
                        saved.DeviceListFileName = file;
                        foreach (string name in new[] { "Alpha", "Bravo" })
                        {
                            TelvotecRxDevice device = new TelvotecRxDevice(TelvotecDeviceTypes.Custom);
                            device.DeviceName = name;
                            device.RemoteIpAddress = "127.0.0.1";
                            saved.AddDevice(device);
                        }
                        saved.SaveDeviceList();
                    }

                    using (TelvotecDeviceManager mainManager = new TelvotecDeviceManager())
                    using (DeviceFormMain main = new DeviceFormMain())
                    {
                        mainManager.DeviceListFileName = file;
                        main.DeviceManager = mainManager;
                        main.Show();

                        // As the main window opens it: created by type, shown modally.
                        using (TelvotecDeviceFormListManager dialog = (TelvotecDeviceFormListManager)Activator.CreateInstance(typeof(TelvotecDeviceFormListManager)))
                        {
                            // Shown fires once the modal loop is running, so clicks made here act
                            // on a live dialog. Clicking buttonOk ends ShowDialog.
                            dialog.Shown += (sender, e) =>
                            {
                                ListBox list = Find<ListBox>(dialog, "listBoxDeviceList");
                                Assert.Equal(2, list.Items.Count);
                                // Selecting index 0 picks "Alpha", so after the removal only
                                // "Bravo" should remain in the reloaded list.
                                list.SelectedIndex = 0;
                                Find<Button>(dialog, "buttonRemove").PerformClick();
                                Find<Button>(dialog, "buttonOk").PerformClick();
                            };
                            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                            // After the removal the dialog reports the list as changed.
                            Assert.True(dialog.DeviceListModified);
                        }
                        // As the main window does after OK: it reloads the list (it saves it on closing).
                        mainManager.LoadDeviceList();
                        main.Close();
                    }

                    // A fresh manager reads the file, so the check sees what was written to disk
                    // and not any list held in memory.
                    using (TelvotecDeviceManager reloaded = new TelvotecDeviceManager())
                    {
                        reloaded.DeviceListFileName = file;
                        reloaded.LoadDeviceList();
                        Assert.Equal(new[] { "Bravo" }, reloaded.DeviceList.Select(d => d.DeviceName).ToArray());
                    }
                });
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Job: add a unit by hand (list manager, Add New): the unit entered in the dialog joins
        /// the list and is saved with its name, address and port.
        /// </summary>
        [Fact]
        public void ListManagerAddsAUnitEnteredByHand()
        {
            string file = Path.Combine(Path.GetTempPath(), "meldevo-new-" + Guid.NewGuid().ToString("N") + ".devices.json");
            try
            {
                UiThread.Run(() =>
                {
                    using (TelvotecDeviceManager mainManager = new TelvotecDeviceManager { DeviceListFileName = file })
                    using (DeviceFormMain main = new DeviceFormMain())
                    {
                        main.DeviceManager = mainManager;
                        main.Show();
                        using (TelvotecDeviceFormListManager dialog = (TelvotecDeviceFormListManager)Activator.CreateInstance(typeof(TelvotecDeviceFormListManager)))
                        {
                            dialog.Shown += (sender, e) =>
                            {
                                // buttonAddNewDevice opens a nested modal dialog, and PerformClick
                                // does not return until that dialog closes. A WinForms Timer still
                                // ticks inside the nested modal loop, so it fills in and accepts
                                // the entry dialog from there.
                                Timer timer = new Timer { Interval = 50 };
                                timer.Tick += (s, a) =>
                                {
                                    DialogAddNewNetworkDevice entry = Application.OpenForms.OfType<DialogAddNewNetworkDevice>().FirstOrDefault();
                                    // Ticks that come before the entry dialog is open return early
                                    // and wait for the next tick, 50 ms later.
                                    if (entry == null) return;
                                    // The timer is disposed on the first tick that finds the
                                    // dialog, so the dialog is filled and accepted only once.
                                    timer.Dispose();
                                    entry.DeviceName = "Beta";
                                    entry.IpAddress = "127.0.0.1";
                                    entry.ControlPort = 4002;
                                    entry.AcceptButton.PerformClick();
                                };
                                timer.Start();
                                Find<Button>(dialog, "buttonAddNewDevice").PerformClick();
                                // This runs only after the nested dialog has closed and the click
                                // above has returned.
                                Find<Button>(dialog, "buttonOk").PerformClick();
                            };
                            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                        }
                        main.DeviceManager = null;
                        main.Close();
                    }

                    using (TelvotecDeviceManager reloaded = new TelvotecDeviceManager { DeviceListFileName = file })
                    {
                        reloaded.LoadDeviceList();
                        // Assert.Single fails unless the reloaded list holds exactly one device.
                        // IsType then requires exactly TelvotecRxDevice and returns it for the
                        // field checks.
                        TelvotecRxDevice unit = Assert.IsType<TelvotecRxDevice>(Assert.Single(reloaded.DeviceList));
                        Assert.Equal("Beta", unit.DeviceName);
                        Assert.Equal("127.0.0.1", unit.RemoteIpAddress);
                        Assert.Equal(4002, unit.RemotePort);
                    }
                });
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ToolsDialogRemovesAFileFromTheSavedAudioListAndTellsTheMainWindow()
        {
            // The setting lives on a shared singleton, so the previous collection is kept and
            // restored in finally. The test assigns a new collection, so the test's edits do not
            // touch the one held in before.
            global::AudioStreamerLibrary.DataManager data = global::AudioStreamerLibrary.DataManager.Instance;
            StringCollection before = data.SettingAudioFiles;
            try
            {
                StringCollection files = new StringCollection();
                files.AddRange(new[] { "/tmp/one.wav", "/tmp/two.wav" });
                data.SettingAudioFiles = files;

                UiThread.Run(() =>
                {
                    using (TelvotecDeviceDialogTools dialog = (TelvotecDeviceDialogTools)Activator.CreateInstance(typeof(TelvotecDeviceDialogTools)))
                    {
                        // Show, the events and SelectedAudioFile are used through the interface,
                        // as a caller that holds only the interface would use them.
                        ITelvotecDeviceDialogTools tools = dialog;
                        int selectedChanges = 0, listChanges = 0;
                        tools.SelectedAudioFileChanged += (s, e) => selectedChanges++;
                        tools.AudioFileListChanged += (s, e) => listChanges++;
                        tools.Show();

                        tools.SelectedAudioFile = "/tmp/one.wav";
                        // Setting the selected file raises SelectedAudioFileChanged exactly once.
                        Assert.Equal(1, selectedChanges);
                        // Remove acts on the selected file. After it, "/tmp/one.wav" is gone, the
                        // list event has fired once, and the saved setting holds only
                        // "/tmp/two.wav".
                        Find<Button>(dialog, "buttonRemove").PerformClick();

                        Assert.Equal(1, listChanges);
                        Assert.Equal(new[] { "/tmp/two.wav" }, data.SettingAudioFiles.Cast<string>().ToArray());
                        // Without a streamer there is nothing to play on.
                        tools.SelectedAudioFile = "/tmp/two.wav";
                        Assert.False(Find<Button>(dialog, "buttonPlay").Enabled);
                        dialog.Close();
                    }
                });
            }
            finally
            {
                data.SettingAudioFiles = before;
                data.Save();
            }
        }

        [Fact]
        public void OptionsDialogSavesTheOptionsOnOkOnly()
        {
            global::MeldeVo.Properties.Settings settings = global::MeldeVo.Properties.Settings.Default;
            // Both values are read before the test so that the expectations below and the cleanup
            // in finally can refer to them.
            bool connect = settings.SettingConnectOnStartup;
            int limit = global::AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit;
            try
            {
                UiThread.Run(() =>
                {
                    // Cancel runs first, so the OK pass starts from the stored values. If OK ran
                    // first, the Cancel pass would expect values that OK had already replaced.
                    foreach (string button in new[] { "buttonCancel", "buttonOk" })
                    {
                        using (FormTelvotecDeviceOptions dialog = new FormTelvotecDeviceOptions())
                        {
                            dialog.Shown += (sender, e) =>
                            {
                                // Each pass sets the opposite of the stored flag and a limit of 42
                                // on a new dialog instance, then clicks the given button.
                                Find<CheckBox>(dialog, "checkBoxConnectOnStartup").Checked = !connect;
                                Find<NumericUpDown>(dialog, "numericUpDownVolumePercentageLimit").Value = 42;
                                Find<Button>(dialog, button).PerformClick();
                            };
                            dialog.ShowDialog();
                            // Neither of these two changes sets RestartApplication.
                            Assert.False(dialog.RestartApplication);
                        }
                        bool ok = button == "buttonOk";
                        // Example: with connect stored as true, the Cancel pass expects true to
                        // remain and the OK pass expects false. The limit likewise stays at its
                        // stored value or becomes 42.
                        Assert.Equal(ok ? !connect : connect, settings.SettingConnectOnStartup);
                        Assert.Equal(ok ? 42 : limit, global::AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit);
                    }
                });
            }
            finally
            {
                settings.SettingConnectOnStartup = connect;
                settings.Save();
                global::AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = limit;
                global::AudioAmplifierLibrary.DataManager.Instance.Save();
            }
        }
    }
}
