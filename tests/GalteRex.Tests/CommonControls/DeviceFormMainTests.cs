/*
 * Tests the main device window base class through small subclasses that stand in for the program's
 * parts. MenuStripMain raises one menu event per item name. FormMain records which Show* overrides
 * and LoadSettings run, and answers every message dialog from its Answer field. OptionsDialog
 * closes itself with a fixed result. Each test runs on the shared UI thread through UiThread.Run,
 * shows a FormMain and drives it through menu clicks, device manager events or property changes.
 * It then checks the recorded calls and questions, the closing flags and the saved settings.
 * Before closing, a test sets Answer to Yes, because the FormMain constructor turns on the closing
 * warning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using global::CommonControls.Forms;
using global::CommonControls.MenuStrips;
using global::CommonLibrary.Devices;
using Xunit;
using Settings = global::CommonControls.Properties.Settings;

namespace GalteRex.Tests.CommonControls
{
    /// <summary>
    /// The main window's frame: the main menu's items reach the Show* methods, Exit asks before
    /// closing, and the window's position and size are saved on closing and restored on loading.
    /// </summary>
    [Collection("CommonControls UI")]
    public class DeviceFormMainTests
    {
        /// <summary>
        /// A main menu as the program's menu strip is: one event per item.
        /// </summary>
        private sealed class MenuStripMain : MenuStrip, IDeviceMenuStripMain
        {
            /// <summary>
            /// Each event is one the window can subscribe to through IDeviceMenuStripMain; nothing
            /// here raises them but Click.
            /// </summary>
            public event EventHandler ToolStripItemAboutClick;
            public event EventHandler ToolStripItemConfigureClick;
            public event EventHandler ToolStripItemPowerClick;
            public event EventHandler ToolStripItemSystemConnectClick;
            public event EventHandler ToolStripItemDeviceConnectClick;
            public event EventHandler ToolStripItemExitClick;
            public event EventHandler ToolStripItemManageDeviceListClick;
            public event EventHandler ToolStripItemOptionsAndSettingsClick;
            public event EventHandler ToolStripItemStatusClick;
            public event EventHandler ToolStripItemToolsClick;
            public event EventHandler ToolStripItemViewChangeLogClick;
            public event EventHandler ToolStripItemManageGroupsClick;
            public event EventHandler ToolStripItemAutomationClick;
            public event EventHandler ToolStripItemTelvotecDeviceWizardClick;
            public event EventHandler ToolStripItemVisibleChanged;
            public event EventHandler ToolStripItemModeClick;
            public event EventHandler ToolStripItemSystemStatusClick;
            public event EventHandler ToolStripItemCapAlertsClick;

            /// <summary>
            /// Maps an item name to its event and raises it, e.g. Click("Wizard") raises
            /// ToolStripItemTelvotecDeviceWizardClick; any name not listed, "CapAlerts" among them,
            /// falls to the CapAlerts event.
            /// </summary>
            public void Click(string item)
            {
                EventHandler handler;
                switch (item)
                {
                    case "About": handler = ToolStripItemAboutClick; break;
                    case "Configure": handler = ToolStripItemConfigureClick; break;
                    case "Power": handler = ToolStripItemPowerClick; break;
                    case "SystemConnect": handler = ToolStripItemSystemConnectClick; break;
                    case "DeviceConnect": handler = ToolStripItemDeviceConnectClick; break;
                    case "Exit": handler = ToolStripItemExitClick; break;
                    case "ManageDeviceList": handler = ToolStripItemManageDeviceListClick; break;
                    case "OptionsAndSettings": handler = ToolStripItemOptionsAndSettingsClick; break;
                    case "Status": handler = ToolStripItemStatusClick; break;
                    case "Tools": handler = ToolStripItemToolsClick; break;
                    case "ViewChangeLog": handler = ToolStripItemViewChangeLogClick; break;
                    case "ManageGroups": handler = ToolStripItemManageGroupsClick; break;
                    case "Automation": handler = ToolStripItemAutomationClick; break;
                    case "Wizard": handler = ToolStripItemTelvotecDeviceWizardClick; break;
                    case "Visible": handler = ToolStripItemVisibleChanged; break;
                    case "Mode": handler = ToolStripItemModeClick; break;
                    case "SystemStatus": handler = ToolStripItemSystemStatusClick; break;
                    default: handler = ToolStripItemCapAlertsClick; break;
                }
                // The event is invoked with no null check, so an item with no subscriber throws
                // NullReferenceException; the tests click only items whose clicks reach a recorded
                // override.
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A main window as the program's is: it overrides the Show* methods; the user's answers
        /// to message dialogs come from Answer.
        /// </summary>
        private sealed class FormMain : DeviceFormMain
        {
            /// <summary>
            /// Names of the Show* overrides, the power and visibility handlers and LoadSettings, in
            /// the order they ran; tests compare it with expected arrays.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// The text of each message dialog the window asked, so the count tells how many times
            /// it asked.
            /// </summary>
            public readonly List<string> Questions = new List<string>();
            /// <summary>
            /// Starts as No, so Exit keeps the window open until a test sets Yes, as
            /// ExitAsksBeforeClosingAndModeClosesToSwitch shows.
            /// </summary>
            public DialogResult Answer = DialogResult.No;
            public readonly MenuStripMain Menu = new MenuStripMain();

            public FormMain()
            {
                // Adding the menu through AddControl is what lets its clicks reach the overrides,
                // which MenuItemsReachTheirShowMethods checks.
                AddControl(Menu);
                // With the warning on, Exit asks through ShowMessageDialog before closing.
                WarningOnFormClosingEnabled = true;
                // Manual start position makes Windows Forms use Location as set, which the
                // position restore test relies on.
                StartPosition = FormStartPosition.Manual;
            }

            /// <summary>
            /// Records the question and returns Answer without showing a box, so no test blocks on
            /// a modal message.
            /// </summary>
            public override DialogResult ShowMessageDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Questions.Add(text);
                return Answer;
            }

            /// <summary>
            /// Each override records a name instead of opening a dialog; the names equal the menu
            /// item names, so the menu test compares the clicked items with Calls directly.
            /// </summary>
            protected override void ShowAboutBox() { Calls.Add("About"); }
            protected override void ShowConfigureDialog() { Calls.Add("Configure"); }
            protected override void ShowManageDeviceListDialog() { Calls.Add("ManageDeviceList"); }
            protected override void ShowManageGroupsDialog() { Calls.Add("ManageGroups"); }
            protected override void ShowAutomationDialog() { Calls.Add("Automation"); }
            protected override void ShowStatusDialog() { Calls.Add("Status"); }
            protected override void ShowToolsDialog() { Calls.Add("Tools"); }
            protected override void ShowSystemStatusDialog() { Calls.Add("SystemStatus"); }
            protected override void ShowCapAlertsDialog() { Calls.Add("CapAlerts"); }
            protected override void ShowOptionsAndSettingsDialog() { Calls.Add("OptionsAndSettings"); }
            protected override void HandleDevicePowerToggle(ICommunicationsDevice device, bool suppressWarnings = false) { Calls.Add("Power"); }
            protected override void DeviceMenuStripMain_ToolStripItemVisibleChanged(object sender, EventArgs e) { Calls.Add("Visible"); }
            /// <summary>
            /// Records the call, then runs the base loading, so restoring position and size still
            /// happens on Show.
            /// </summary>
            protected override void LoadSettings() { Calls.Add("LoadSettings"); base.LoadSettings(); }

            /// <summary>
            /// Exposes the protected overload with a caller-made dialog and true; the first test
            /// shows that the dialog is then a child form and that OK reloads the settings.
            /// </summary>
            public DialogResult ShowOptions(Form dialog) { return ShowOptionsAndSettingsDialog(dialog, true); }
        }

        /// <summary>
        /// An options dialog that the user closes at once with the given answer.
        /// </summary>
        private sealed class OptionsDialog : DialogBase
        {
            /// <summary>
            /// The result this dialog ends with once shown.
            /// </summary>
            private readonly DialogResult answer;

            public OptionsDialog(DialogResult answer)
            {
                this.answer = answer;
            }

            protected override void OnShown(EventArgs e)
            {
                base.OnShown(e);
                // The result is posted with BeginInvoke, so it is set only after OnShown returns
                // and the dialog's modal loop handles messages; setting DialogResult on a modal
                // form ends ShowDialog with that value.
                BeginInvoke(new Action(() => { DialogResult = answer; }));
            }
        }

        /// <summary>
        /// Cancel leaves Calls at the one LoadSettings from Show, OK adds a second one, and both
        /// dialogs are gone from ChildFormList once closed.
        /// </summary>
        [Fact]
        public void OptionsDialogIsAChildAndOkReloadsTheSettings()
        {
            UiThread.Run(() =>
            {
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    // Showing the window loads the settings exactly once.
                    Assert.Equal(new[] { "LoadSettings" }, form.Calls.ToArray());

                    using (OptionsDialog cancelled = new OptionsDialog(DialogResult.Cancel))
                    {
                        Assert.Equal(DialogResult.Cancel, form.ShowOptions(cancelled));
                        // Checked while the dialog is still alive: showing it through the window
                        // marked it as a child form.
                        Assert.True(cancelled.ChildForm);
                    }
                    // Cancel did not reload the settings.
                    Assert.Single(form.Calls);
                    using (OptionsDialog accepted = new OptionsDialog(DialogResult.OK))
                        Assert.Equal(DialogResult.OK, form.ShowOptions(accepted));
                    Assert.Equal(new[] { "LoadSettings", "LoadSettings" }, form.Calls.ToArray());
                    Assert.Empty(form.ChildFormList);

                    // An option that needs a restart closes the window without asking.
                    form.Restarting = true;
                    // With Restarting set, Close runs with no question and leaves IsFormClosing
                    // true.
                    form.Close();
                    Assert.Empty(form.Questions);
                    Assert.True(form.IsFormClosing);
                }
            });
        }

        /// <summary>
        /// Twelve items are clicked in order, and each must add exactly one entry, in the same
        /// order.
        /// </summary>
        [Fact]
        public void MenuItemsReachTheirShowMethods()
        {
            UiThread.Run(() =>
            {
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    // Drops the LoadSettings entry from Show, so only menu calls are compared.
                    form.Calls.Clear();
                    string[] items = { "About", "Configure", "ManageDeviceList", "ManageGroups", "Automation", "Status", "Tools", "SystemStatus", "CapAlerts", "OptionsAndSettings", "Power", "Visible" };
                    foreach (string item in items)
                        form.Menu.Click(item);
                    Assert.Equal(items, form.Calls.ToArray());
                    // Yes answers the closing question, so Close goes through.
                    form.Answer = DialogResult.Yes;
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Exit answered No asks once and leaves the window shown and not closing; answered Yes it
        /// asks again and closes. A second window checks that Mode, answered Yes, sets SwitchMode
        /// and closes.
        /// </summary>
        [Fact]
        public void ExitAsksBeforeClosingAndModeClosesToSwitch()
        {
            UiThread.Run(() =>
            {
                using (FormMain form = new FormMain())
                {
                    form.Show();
                    form.Menu.Click("Exit");
                    Assert.Single(form.Questions);
                    Assert.True(form.Visible);
                    Assert.False(form.IsFormClosing);

                    form.Answer = DialogResult.Yes;
                    form.Menu.Click("Exit");
                    Assert.Equal(2, form.Questions.Count);
                    Assert.True(form.IsFormClosing);
                }

                using (FormMain form = new FormMain())
                {
                    form.Show();
                    form.Answer = DialogResult.Yes;
                    form.Menu.Click("Mode");
                    Assert.True(form.SwitchMode);
                    Assert.True(form.IsFormClosing);
                }
            });
        }

        /// <summary>
        /// A device manager whose devices report communication timeouts.
        /// </summary>
        private sealed class TimingOutManager : DeviceManager
        {
            // A list file of its own (none saved), so the window, which loads the saved list of
            // the manager it is given and saves it on closing, keeps the test's devices.
            public TimingOutManager()
            {
                // A fresh file name in the temp folder, unique per manager through a GUID; the
                // test deletes it after closing.
                DeviceListFileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".devices.json");
            }

            /// <summary>
            /// Raises the manager's communication timeout event for the device, as a response
            /// timeout with null as the last argument.
            /// </summary>
            public void Timeout(ICommunicationsDevice device)
            {
                OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(
                    DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Response_Timeout, device, null));
            }
        }

        /// <summary>
        /// Two timeouts for the first device and one for the second must give two notices, one per
        /// device. After the first notice's OK removes it, another timeout for that device adds a
        /// notice again.
        /// </summary>
        [Fact]
        public void CommunicationTimeoutShowsOneNoticePerDevice()
        {
            UiThread.Run(() =>
            {
                using (TimingOutManager manager = new TimingOutManager())
                using (FormMain form = new FormMain())
                {
                    // The two devices differ only in name and port (16200 and 16201), so each
                    // notice can be matched to its device by reference.
                    SnmpTrapDevice first = new SnmpTrapDevice("127.0.0.1", 16200, global::CommonLibrary.IO.NetworkProtocolType.UDP) { DeviceName = "first" };
                    SnmpTrapDevice second = new SnmpTrapDevice("127.0.0.1", 16201, global::CommonLibrary.IO.NetworkProtocolType.UDP) { DeviceName = "second" };
                    manager.AddDevice(first);
                    manager.AddDevice(second);
                    // The manager is set before Show, so the window loads its list and selects a
                    // device when shown.
                    form.DeviceManager = manager;
                    form.Show();
                    // The first device added is the one selected.
                    Assert.Same(first, form.SelectedDevice);

                    manager.Timeout(first);
                    manager.Timeout(first);
                    manager.Timeout(second);
                    // Three timeouts, two notices: a second timeout for a device that already has
                    // a notice in the list adds none.
                    Assert.Equal(2, form.DeviceCommunicationTimeoutDialogList.Count);
                    DeviceDialogCommunicationTimeout notice = form.DeviceCommunicationTimeoutDialogList[0];
                    Assert.Same(first, notice.CommunicationsDevice);
                    Assert.True(notice.Visible);

                    // The notice is shown modeless; its OK closes it.
                    ((Button)notice.Controls.Find("buttonOK", true)[0]).PerformClick();
                    Assert.False(notice.Visible);
                    // Clicking OK both hides the notice and removes it from the list.
                    Assert.Single(form.DeviceCommunicationTimeoutDialogList);
                    manager.Timeout(first);
                    // With its notice gone, the first device gets a new notice on its next
                    // timeout.
                    Assert.Equal(2, form.DeviceCommunicationTimeoutDialogList.Count);

                    form.Answer = DialogResult.Yes;
                    form.Close();
                    // Deleted after Close, since the window saves the manager's list on closing.
                    System.IO.File.Delete(manager.DeviceListFileName);
                }
            });
        }

        /// <summary>
        /// The user's saved position and size are read first and written back and saved in finally,
        /// so running the test leaves the settings as they were, even when it fails.
        /// </summary>
        [Fact]
        public void WindowPositionAndSizeAreSavedAndRestored()
        {
            Point position = Settings.Default.SettingFormMainPosition;
            Size size = Settings.Default.SettingFormMainSize;
            try
            {
                UiThread.Run(() =>
                {
                    using (FormMain form = new FormMain())
                    {
                        form.Show();
                        // Values a default layout is unlikely to produce, so a match shows that
                        // they were restored.
                        form.Location = new Point(37, 41);
                        form.Size = new Size(420, 310);
                        form.Answer = DialogResult.Yes;
                        form.Close();
                    }
                    // Closing the first window wrote its location and size into Settings.Default.
                    Assert.Equal(new Point(37, 41), Settings.Default.SettingFormMainPosition);
                    Assert.Equal(new Size(420, 310), Settings.Default.SettingFormMainSize);

                    using (FormMain form = new FormMain())
                    {
                        form.Show();
                        // The size is checked at once after Show; the location is polled while
                        // messages are pumped, for up to the five seconds Poll allows.
                        Assert.Equal(new Size(420, 310), form.Size);
                        Assert.True(UiThread.Poll(() => form.Location == new Point(37, 41)), "restored at " + form.Location);
                        form.Answer = DialogResult.Yes;
                        form.Close();
                    }
                });
            }
            finally
            {
                Settings.Default.SettingFormMainPosition = position;
                Settings.Default.SettingFormMainSize = size;
                Settings.Default.Save();
            }
        }
    }
}
