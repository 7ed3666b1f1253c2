using System.Windows.Forms;
using CommonLibrary.BaseTypes;
using GalteRex.Tests.CommonControls;
using MeldeVo.UserControls;
using Xunit;

namespace GalteRex.Tests.MeldeVoUi
{
    [Collection("CommonControls UI")]
    public class MulticastStreamViewTreeGroupsTests
    {
        /// <summary>
        /// Job J17: the Groups tab shows the multicaster's groups, one check box a group (the
        /// group name, or address:port without one), checked while streaming to it is on;
        /// unchecking a group turns streaming to it off.
        /// </summary>
        [Fact]
        public void GroupsTree_ShowsTheGroupsAndSwitchesThem()
        {
            UiThread.Run(() =>
            {
                using (MemoryRouting routing = new MemoryRouting())
                using (Form form = new Form())
                {
                    routing.Multicaster.AddEndPoint(new MulticastEndPoint(true, "Harbour", "239.1.1.1", 5004));
                    routing.Multicaster.AddEndPoint(new MulticastEndPoint(false, string.Empty, "239.1.1.2", 5006));
                    MulticastStreamViewTreeGroups groups = new MulticastStreamViewTreeGroups();
                    groups.Dock = DockStyle.Fill;
                    form.Controls.Add(groups);
                    form.Show();
                    groups.DeviceManager = routing;

                    TreeView tree = (TreeView)groups.Controls.Find("TreeViewCheckBoxDeviceList", true)[0];
                    Assert.Equal(2, tree.Nodes.Count);
                    Assert.Equal("Harbour", tree.Nodes[0].Text);
                    Assert.True(tree.Nodes[0].Checked);
                    Assert.Equal("239.1.1.2:5006", tree.Nodes[1].Text);
                    Assert.False(tree.Nodes[1].Checked);

                    tree.Nodes[0].Checked = false;
                    Assert.False(routing.Multicaster.GetEndPointEnableState(0));
                    tree.Nodes[1].Checked = true;
                    Assert.True(routing.Multicaster.GetEndPointEnableState(1));
                    form.Close();
                }
            });
        }
    }
}
