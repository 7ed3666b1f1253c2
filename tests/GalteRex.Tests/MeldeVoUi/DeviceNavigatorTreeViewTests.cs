/*
 * Tests that the device navigator tree builds one node per device of its manager and that the
 * node's check mark follows the manager's selected device.
 */
using System.Windows.Forms;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using SpotlightLibrary.Devices;
using GalteRex.Tests.CommonControls;
using Xunit;

namespace GalteRex.Tests.MeldeVoUi
{
    [Collection("CommonControls UI")]
    public class DeviceNavigatorTreeViewTests
    {
        /// <summary>
        /// Builds a spotlight device that has only a name and an address, which is all the tree
        /// needs to name its node.
        /// </summary>
        private static MaxaBeamNetworkDevice device(string name, string address)
        {
            MaxaBeamNetworkDevice spotlight = new MaxaBeamNetworkDevice();
            spotlight.DeviceName = name;
            spotlight.RemoteIpAddress = address;
            return spotlight;
        }

        /// <summary>
        /// Job J9: the Devices tab, created as the main window creates it: one node a device of
        /// the device manager, named after it; the selected device's node is checked and the check
        /// follows the selection.
        /// </summary>
        [Fact]
        public void DevicesTree_ShowsTheDeviceListAndChecksTheSelectedDevice()
        {
            UiThread.Run(() =>
            {
                using (DeviceManager manager = new DeviceManager())
                using (Form form = new Form())
                {
                    manager.AddDevice(device("north", "127.0.0.1"));
                    manager.AddDevice(device("south", "127.0.0.2"));
                    global::MeldeVo.UserControls.DeviceNavigatorTreeView tree = new global::MeldeVo.UserControls.DeviceNavigatorTreeView();
                    tree.Dock = DockStyle.Fill;
                    form.Controls.Add(tree);
                    form.Show();
                    // The manager is assigned after the form is shown, and the nodes are built
                    // from the devices already in it.
                    tree.DeviceManager = manager;

                    // Finds the inner tree by its Name. Indexing with [0] throws if no such
                    // control exists.
                    TreeView nodes = (TreeView)tree.Controls.Find("TreeViewCheckBoxDeviceList", true)[0];
                    Assert.Equal(2, nodes.Nodes.Count);
                    Assert.Equal("north", nodes.Nodes[0].Text);
                    Assert.Equal("south", nodes.Nodes[1].Text);
                    // Before any selection is made, the first node is the checked one.
                    Assert.True(nodes.Nodes[0].Checked);
                    Assert.False(nodes.Nodes[1].Checked);

                    // Only the manager's index changes here. The tree's check marks move on their
                    // own, which shows that the tree follows the manager's selection.
                    manager.SelectedDeviceIndex = 1;
                    Assert.False(nodes.Nodes[0].Checked);
                    Assert.True(nodes.Nodes[1].Checked);
                    form.Close();
                }
            });
        }
    }
}
