using System;
using System.Reflection;
using global::GalteRex.Tests.CommonControls;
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

        private static Delegate[] joystickButtonHandlers(TelvotecGlobalEventManager manager)
        {
            FieldInfo field = typeof(TelvotecGlobalEventManager).GetField("JoystickButtonsChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            Delegate handlers = (Delegate)field.GetValue(manager);
            return handlers == null ? new Delegate[0] : handlers.GetInvocationList();
        }
    }
}
