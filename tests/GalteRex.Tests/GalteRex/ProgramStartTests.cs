using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using global::GalteRex.Tests.CommonControls;
using CommonLibrary.Logging;
using MeldeVo.Utilities;
using ObneVex.Devices;
using Xunit;

namespace GalteRex.Tests.GalteRex
{
    [Collection("CommonControls UI")]
    public class ProgramStartTests
    {
        /// <summary>
        /// Job: start the program: the main window, created as Program.Main creates it, comes up
        /// after its splash screen with the menu and tool bars and a TELVOTEC group manager holding
        /// the saved device list (none here).
        /// </summary>
        [Fact]
        public void MainWindowComesUpWithItsGroupManager()
        {
            UiThread.Run(() =>
            {
                using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                {
                    form.Show();
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                    TelvotecGroupManager manager = Assert.IsType<TelvotecGroupManager>(form.DeviceManager);
                    Assert.Equal(0, manager.DeviceCount);
                    Assert.IsType<global::MeldeVo.MenuStrips.TelvotecMenuStripMain>(form.MainMenuStrip);

                    form.WarningOnFormClosingEnabled = false;
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Job: the toolbars keep their places over a restart: started with unplaced toolbars (as
        /// the program resets them) and an empty list, the main window saves its Device toolbar in
        /// the first row, where it showed it, not where the hidden window's unfinished layout had it.
        /// </summary>
        [Fact]
        public void MainWindowSavesTheDeviceToolbarWhereItShowsIt()
        {
            AudioPresetEditorTests.UnplaceToolbars();
            UiThread.Run(() =>
            {
                using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                {
                    form.Show();
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                    UiThread.Poll(() => false, 2);
                    ToolStrip device = (ToolStrip)form.Controls.Find("telvotecToolStripDevice", true)[0];
                    Assert.Equal(0, device.Top);
                    form.WarningOnFormClosingEnabled = false;
                    form.Close();
                }
            });
            Assert.Equal(0, global::CommonControls.Properties.Settings.Default.SettingToolStripDeviceLocation.Y);
        }

        /// <summary>
        /// Job: the saved device list comes back at start: the main window's group manager holds
        /// the unit the list was saved with (so connect-on-startup has units to connect).
        /// </summary>
        [Fact]
        public void MainWindowLoadsTheSavedDeviceList()
        {
            string file;
            using (TelvotecGroupManager saving = new TelvotecGroupManager())
            {
                file = saving.DeviceListFileName;
                TelvotecRxDevice unit = new TelvotecRxDevice(TelvotecDeviceTypes.Custom);
                unit.DeviceName = "mast";
                unit.RemoteIpAddress = "127.0.0.1";
                saving.AddDevice(unit);
                saving.SaveDeviceList();
            }
            try
            {
                UiThread.Run(() =>
                {
                    using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                    {
                        form.Show();
                        Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                        Assert.Equal("mast", Assert.Single(form.DeviceManager.DeviceList).DeviceName);
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                    }
                });
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Job: a unit's place set on the map is there after a restart (the list is saved on exit).
        /// </summary>
        [Fact]
        public void MainWindowKeepsAPlacedLocationAfterARestart()
        {
            string file;
            using (TelvotecGroupManager saving = new TelvotecGroupManager())
            {
                file = saving.DeviceListFileName;
                saving.AddDevice(new TelvotecRxDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mast", RemoteIpAddress = "127.0.0.1" });
                saving.SaveDeviceList();
            }
            try
            {
                foreach (double latitude in new[] { 40.5, 0.0 })
                {
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            TelvotecRxDevice unit = Assert.IsType<TelvotecRxDevice>(Assert.Single(form.DeviceManager.DeviceList));
                            if (latitude != 0.0)
                                unit.Latitude = latitude;
                            else
                                Assert.Equal(40.5, unit.Latitude);
                            form.WarningOnFormClosingEnabled = false;
                            form.Close();
                        }
                    });
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Job: the laser toolbar comes up at start when the unit selected from the saved list
        /// has a laser, with the toolbar's own setting off.
        /// </summary>
        [Fact]
        public void MainWindowShowsTheSelectedUnitsLaserToolbarAtStart()
        {
            global::MeldeVo.Properties.Settings settings = global::MeldeVo.Properties.Settings.Default;
            bool laserVisible = settings.SettingTelvotecLaserToolStripVisible;
            string file = saveUnitWithALaser();
            try
            {
                settings.SettingTelvotecLaserToolStripVisible = false;
                UiThread.Run(() =>
                {
                    using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                    {
                        form.Show();
                        Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                        Assert.True(Assert.IsType<TelvotecDevice>(form.SelectedDevice).HasLaser);
                        ToolStrip laser = (ToolStrip)typeof(global::GalteRex.GalteRexFormMain).GetField("telvotecLaserToolStrip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                        Assert.True(laser.Visible && laser.Parent != null, "laser toolbar not on screen");
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                    }
                });
            }
            finally
            {
                settings.SettingTelvotecLaserToolStripVisible = laserVisible;
                settings.Save();
                File.Delete(file);
            }
        }

        /// <summary>
        /// Saves a device list whose one unit has a laser; returns the list's file.
        /// </summary>
        private static string saveUnitWithALaser()
        {
            using (TelvotecGroupManager saving = new TelvotecGroupManager())
            {
                TelvotecDevice unit = new TelvotecDevice(TelvotecDeviceTypes.Custom) { DeviceName = "mast", RemoteIpAddress = "127.0.0.1" };
                unit.AddDevice(DeviceTypes.Priletra_Systems_Laser);
                saving.AddDevice(unit);
                saving.SaveDeviceList();
                return saving.DeviceListFileName;
            }
        }

        /// <summary>
        /// Job: hide a toolbar with View > Toolbars and start again: with the saved list's unit
        /// selected (it has a laser), the Laser toolbar is hidden on the second start; on the
        /// third every other toolbar stands where it was, and the unit's Laser toolbar stands
        /// inside the toolbar area (the hidden toolbar's place is not saved over the Audio toolbar's).
        /// </summary>
        [Fact]
        public void MainWindowKeepsTheOtherToolbarsWhereTheyWereAfterOneIsHidden()
        {
            global::MeldeVo.Properties.Settings settings = global::MeldeVo.Properties.Settings.Default;
            bool laserVisible = settings.SettingTelvotecLaserToolStripVisible;
            string file = saveUnitWithALaser();
            string places = null;
            try
            {
                settings.SettingTelvotecLaserToolStripVisible = false;
                settings.Save();
                AudioPresetEditorTests.UnplaceToolbars();
                foreach (int start in new[] { 1, 2, 3 })
                {
                    UiThread.Run(() =>
                    {
                        using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                        {
                            form.Show();
                            Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                            ToolStripPanel top = UnitPartsTests.field<ToolStripContainer>(form, "toolStripContainerMain").TopToolStripPanel;
                            ToolStrip laser = UnitPartsTests.field<ToolStrip>(form, "telvotecLaserToolStrip");
                            Func<string> shown = () => string.Join(" ", top.Controls.OfType<ToolStrip>().Where(strip => strip.Visible && strip != laser).OrderBy(strip => strip.Name).Select(strip => strip.Name + strip.Location));
                            if (start == 2)
                            {
                                MainWindowMenuTests.item(form, "toolStripMenuItemToolbars").DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Tag == laser).PerformClick();
                                UiThread.Poll(() => false, 1);
                                places = shown();
                            }
                            else if (start == 3)
                            {
                                UiThread.Poll(() => false, 1);
                                Assert.Equal(places, shown());
                                Assert.True(laser.Visible && laser.Parent == top && top.ClientRectangle.Contains(laser.Bounds), "laser toolbar at " + laser.Bounds + " outside " + top.ClientRectangle);
                            }
                            form.WarningOnFormClosingEnabled = false;
                            MainWindowMenuTests.item(form, "toolStripMenuItemExit").PerformClick();
                        }
                    });
                }
            }
            finally
            {
                settings.SettingTelvotecLaserToolStripVisible = laserVisible;
                settings.Save();
                File.Delete(file);
            }
        }

        /// <summary>
        /// The manager's option settings are read at start: the web information server takes the
        /// port its settings file names.
        /// </summary>
        [Fact]
        public void MainWindowReadsTheWebServersOptionSettings()
        {
            string port = global::GalteRex.Tests.IoDeviceLibrary.TestWait.FreePort().ToString();
            global::CommonLibrary.Servers.WebInformationServer saved = new WebInformationServer(null);
            saved.WebListenerPort = port;
            saved.SaveOptionSettings();
            try
            {
                UiThread.Run(() =>
                {
                    using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                    {
                        form.Show();
                        Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                        Assert.Equal(port, ((WebInformationServer)((TelvotecGroupManager)form.DeviceManager).WebInformationServer).WebListenerPort);
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                    }
                });
            }
            finally
            {
                File.Delete(saved.OptionSettingsFileName);
            }
        }

        /// <summary>
        /// Job: select a unit in the Devices tree: with two units in the list, the first click,
        /// on the first unit, makes it the main window's selected device.
        /// </summary>
        [Fact]
        public void DevicesTreeFirstClickSelectsTheUnit()
        {
            UiThread.Run(() =>
            {
                using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                {
                    form.Show();
                    Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                    TelvotecMnsDevice[] units = new TelvotecMnsDevice[2];
                    for (int i = 0; i < units.Length; i++)
                    {
                        units[i] = new TelvotecMnsDevice(TelvotecDeviceTypes.Custom);
                        units[i].DeviceName = "unit" + i;
                        form.DeviceManager.AddDevice(units[i]);
                    }
                    try
                    {
                        System.Windows.Forms.TreeView tree = (System.Windows.Forms.TreeView)form.Controls.Find("TreeViewCheckBoxDeviceList", true)[0];
                        Assert.True(UiThread.Poll(() => tree.Nodes.Count == 2), "no unit nodes");
                        System.Windows.Forms.TreeNode node = tree.Nodes[0];
                        typeof(System.Windows.Forms.TreeView).GetMethod("OnNodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree,
                            new object[] { new System.Windows.Forms.TreeNodeMouseClickEventArgs(node, System.Windows.Forms.MouseButtons.Left, 1, node.Bounds.X + 2, node.Bounds.Y + 2) });
                        Assert.True(UiThread.Poll(() => form.SelectedDevice == units[0]), "first unit not selected");
                    }
                    finally
                    {
                        form.DeviceManager.RemoveDevice(new System.Collections.Generic.List<int> { 0, 1 });
                        foreach (TelvotecMnsDevice unit in units)
                        {
                            unit.Dispose();
                        }
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                    }
                }
            });
        }

        /// <summary>
        /// The main window, created as Program.Main creates it, hands its joystick button handler
        /// to the global input manager (which raises one change per joystick button) and takes it
        /// back when it is disposed.
        /// </summary>
        [Fact]
        public void MainWindowTakesJoystickButtonChanges()
        {
            UiThread.Run(() =>
            {
                global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain();
                TelvotecGlobalEventManager manager;
                using (form)
                {
                    manager = Assert.IsType<TelvotecGlobalEventManager>(form.InputEventManager);
                    Assert.Contains(joystickButtonHandlers(manager), handler => handler.Target == form);
                }
                Assert.DoesNotContain(joystickButtonHandlers(manager), handler => handler.Target == form);
            });
        }

        /// <summary>
        /// Job: the event log: with the main window up, a change of a listed unit is written to
        /// the log's table and to the day's file in the log's folder.
        /// </summary>
        [Fact]
        public void MainWindowWritesTheEventLog()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            TelvotecEventLogger.Instance.Path = folder;
            try
            {
                UiThread.Run(() =>
                {
                    using (global::GalteRex.GalteRexFormMain form = new global::GalteRex.GalteRexFormMain())
                    {
                        form.Show();
                        Assert.True(UiThread.Poll(() => form.DeviceManager != null), "no device manager after load");
                        TelvotecEventLogger logger = Assert.IsType<TelvotecEventLogger>(form.DeviceEventLogger);
                        TelvotecRxDevice unit = new TelvotecRxDevice(TelvotecDeviceTypes.Custom) { RemoteIpAddress = "127.0.0.1" };
                        form.DeviceManager.AddDevice(unit);
                        unit.DeviceName = "mast";
                        Assert.Contains(logger.TableVerbose.Rows.Cast<System.Data.DataRow>(), row => "mast".Equals(row[EventField.VALUE.ToString()]));
                        Assert.Contains("mast", File.ReadAllText(Assert.Single(Directory.GetFiles(folder))));
                        form.DeviceManager.RemoveDevice(0);
                        unit.Dispose();
                        form.WarningOnFormClosingEnabled = false;
                        form.Close();
                    }
                });
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        private static Delegate[] joystickButtonHandlers(TelvotecGlobalEventManager manager)
        {
            FieldInfo field = typeof(TelvotecGlobalEventManager).GetField("JoystickButtonsChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            Delegate handlers = (Delegate)field.GetValue(manager);
            return handlers == null ? new Delegate[0] : handlers.GetInvocationList();
        }
    }
}
